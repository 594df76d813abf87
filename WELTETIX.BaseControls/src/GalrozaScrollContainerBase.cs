/*
 * Implements a scrollable container control that hands scroll state, scroll bars and the display
 * area to a ScrollManager, and adds mouse-driven auto-scrolling on top of it. The allowed modes
 * are kept as a flag set. Margin and drag-drop scrolling move the content while the cursor sits
 * near an edge. Middle-button fast scrolling moves it by the cursor's distance from the press
 * point. Both are driven by a 50 ms timer, while grab-drag panning happens directly in mouse-move.
 * Mouse handlers registered through AddAutoScrollControl, plus the drag events, start and stop the
 * current mode. The renderer is fetched from the global theme by RendererType and ThemeItemID and
 * refreshed on theme changes.
 */
namespace WELTETIX.BaseControls
{
    using WELTETIX.BaseControls.Themes;
    using WELTETIX.BaseControls.Themes.DesignerSupport;
    using WELTETIX.Misc.Windows.Forms;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Printing;
    using System.Windows.Forms;

    [Designer(typeof(ScrollContainerDesigner)), ToolboxItem(true)]
    public class GalrozaScrollContainerBase : Control, IGalrozaControl, IRendererClient, IMouseMessageFilterControl
    {
        /// <summary>
        /// Holds the ControlID, Opacity and OpacityForeground values that the matching properties
        /// read and write.
        /// </summary>
        private WELTETIX.BaseControls.ControlsHelper m_ControlsHelper;
        /// <summary>
        /// Owns the scroll position, scroll bars and display area. Most public scrolling members of
        /// this class forward to it.
        /// </summary>
        private WELTETIX.BaseControls.ScrollManager m_ScrollManager;
        /// <summary>
        /// Set of modes the user may trigger. It starts as DragDrop only, matching the
        /// DefaultValue(true) on EnableDragDropScroll and false on the other Enable*Scroll
        /// properties.
        /// </summary>
        private AutoScrollModes m_AllowedAutoScrollModes = AutoScrollModes.DragDrop;
        /// <summary>
        /// Mode currently running, or None when idle. Only StartAutoScrollMode sets it to a mode
        /// and only StopAutoScrollMode clears it.
        /// </summary>
        private AutoScrollModes m_CurrentAutoScrollMode;
        /// <summary>
        /// Set by AutoScrollTick when a tick actually changed the position. OnAutoScrollMouseUp
        /// uses it to tell a middle click that should leave fast scrolling running from a middle
        /// drag that should end it.
        /// </summary>
        private bool m_bAutoScrollOccurred;
        private bool m_bRedraw = true;
        /// <summary>
        /// Fires AutoScrollTick every 50 ms while Margins, DragDrop or FastScrolling is active.
        /// GrabDrag never starts it.
        /// </summary>
        private Timer m_AutoScrollTimer;
        /// <summary>
        /// Last press point in this container's client coordinates, or Point.Empty after a release.
        /// Grab-drag treats Empty as "no button held" and updates it on every move.
        /// </summary>
        private Point m_MouseDownPoint;
        /// <summary>
        /// Stays null when RendererType is null, as it is in this base class.
        /// </summary>
        private IRenderer m_Renderer;

        public GalrozaScrollContainerBase()
        {
            // UserPaint with double buffering and all painting in WM_PAINT, plus support for a
            // transparent BackColor, which the Transparent assignment below relies on.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            // Clearing Opaque lets the parent's background show through. Clearing Selectable makes
            // CanSelect false, which ClientToNonClientRedirection reads.
            this.SetStyle(ControlStyles.Selectable | ControlStyles.Opaque, false);
            this.m_ControlsHelper = new ControlsHelper(this);
            // Layout stays suspended while the scroll manager and timer are set up. It is resumed
            // below without forcing an immediate layout pass.
            this.SuspendLayout();
            this.m_ScrollManager = new ScrollManager(this);
            this.m_ScrollManager.ScrollPositionChanged += new ScrollPositionChangedEventHandler(this.ScrollManagerOnScrollPositionChanged);
            this.m_AutoScrollTimer = new Timer();
            this.m_AutoScrollTimer.Interval = 50;
            this.m_AutoScrollTimer.Tick += new EventHandler(this.AutoScrollTick);
            // Registers the container itself, so presses on its own surface drive auto-scroll.
            // Child controls need their own AddAutoScrollControl call for presses on them to
            // count.
            this.AddAutoScrollControl(this);
            this.BackColor = Color.Transparent;
            this.ResumeLayout(false);
            this.Text = "GalrozaScrollContainer";
            // Subscribes to a global event. Dispose unsubscribes it, otherwise the global theme
            // would keep this control alive.
            Theme.GlobalInstance.ThemeChanged += new ThemeChangedHandler(this.OnThemeChanged);
            // InitializeDefaultRenderer, RendererType and OnCreateDefaultRenderer are virtual and
            // run here before any derived constructor body, so overrides must not depend on fields
            // that derived constructors set.
            this.InitializeDefaultRenderer();
        }

        /// <summary>
        /// Hooks the three auto-scroll mouse handlers to the given control. The handlers read
        /// Control.MousePosition rather than the event's location, so events from any registered
        /// control are measured in this container's client space. Calling it twice for one control
        /// subscribes twice.
        /// </summary>
        public void AddAutoScrollControl(Control c)
        {
            c.MouseDown += new MouseEventHandler(this.OnAutoScrollMouseDown);
            c.MouseMove += new MouseEventHandler(this.OnAutoScrollMouseMove);
            c.MouseUp += new MouseEventHandler(this.OnAutoScrollMouseUp);
        }

        /// <summary>
        /// Timer callback that moves the content once per tick. In fast mode the step is based on
        /// the cursor's offset from the press point beyond a dead zone, and the pan cursor is
        /// updated to show the direction. Otherwise the step is based on how deep the cursor is
        /// inside a 30-pixel edge band.
        /// </summary>
        private void AutoScrollTick(object sender, EventArgs e)
        {
            int scrollableAxes;
            int direction;
            int deadZone;
            int deltaX;
            int deltaY;
            int margin;
            // The timer supplies no mouse arguments, so the cursor is read globally and converted
            // to client coordinates.
            Point point = base.PointToClient(Control.MousePosition);
            Point scrollPosition = this.ScrollPosition;
            if (this.IsFastMouseScroll)
            {
                // Direction is a bit set picked to match the pan cursors: 2 north, 8 south, 4
                // west, 1 east. An axis inside the dead zone sets both of its bits (10 vertical, 5
                // horizontal).
                scrollableAxes = 0;
                direction = 0;
                deadZone = 20;
                deltaX = 0;
                deltaY = 0;
                if (this.CanVScroll)
                {
                    scrollableAxes++;
                    // Positive when the cursor is above the press point. Press at Y=100 with
                    // cursor at Y=70 gives 30, past the 20-pixel dead zone, so bit 2 (PanNorth) is
                    // set.
                    deltaY = this.m_MouseDownPoint.Y - point.Y;
                    if (deltaY > deadZone)
                    {
                        direction |= 2;
                    }
                    else
                    {
                        if (deltaY < -deadZone)
                        {
                            direction |= 8;
                        }
                        else
                        {
                            // Within ±20 pixels vertically both vertical bits are set, marking the
                            // axis as still.
                            direction |= 10;
                        }
                    }
                    // Strips the dead zone and keeps the sign: 30 becomes 10, -35 becomes -15, and
                    // 12 becomes 0, so no movement happens inside the zone.
                    deltaY = Math.Sign(deltaY) * Math.Max(0, Math.Abs(deltaY) - deadZone);
                }
                if (this.CanHScroll)
                {
                    scrollableAxes++;
                    // Positive when the cursor is left of the press point. Press at X=100 with
                    // cursor at X=130 gives -30, so bit 1 (PanEast) is set.
                    deltaX = this.m_MouseDownPoint.X - point.X;
                    if (deltaX > deadZone)
                    {
                        direction |= 4;
                    }
                    else
                    {
                        if (deltaX < -deadZone)
                        {
                            direction |= 1;
                        }
                        else
                        {
                            direction |= 5;
                        }
                    }
                    deltaX = Math.Sign(deltaX) * Math.Max(0, Math.Abs(deltaX) - deadZone);
                }
                // When both axes can scroll and they are not both still (15), the still axis's bit
                // pair is removed so the cursor shows only the moving direction. Vertical still
                // plus east is 10|1=11, and clearing 10 leaves 1 (PanEast). North plus horizontal
                // still is 2|5=7, where (7&10)≠10 but (7&5)=5, so clearing 5 leaves 2 (PanNorth).
                if ((scrollableAxes == 2) && (direction != 15))
                {
                    if ((direction & 10) == 10)
                    {
                        direction &= -11;
                    }
                    else
                    {
                        if ((direction & 5) == 5)
                        {
                            direction &= -6;
                        }
                    }
                }
                // Every value the steps above can produce with at least one scrollable axis is
                // listed here. 5 or 10 remain only when a single axis scrolls and it is still. A
                // value of 0, meaning neither axis can scroll, leaves the cursor unchanged.
                switch (direction)
                {
                    case 1:
                        this.Cursor = Cursors.PanEast;
                        break;

                    case 3:
                        this.Cursor = Cursors.PanNE;
                        break;

                    case 2:
                        this.Cursor = Cursors.PanNorth;
                        break;

                    case 6:
                        this.Cursor = Cursors.PanNW;
                        break;

                    case 4:
                        this.Cursor = Cursors.PanWest;
                        break;

                    case 12:
                        this.Cursor = Cursors.PanSW;
                        break;

                    case 8:
                        this.Cursor = Cursors.PanSouth;
                        break;

                    case 9:
                        this.Cursor = Cursors.PanSE;
                        break;

                    case 5:
                        this.Cursor = Cursors.NoMoveHoriz;
                        break;

                    case 10:
                        this.Cursor = Cursors.NoMoveVert;
                        break;

                    case 15:
                        this.Cursor = Cursors.NoMove2D;
                        break;
                }
                // The trimmed deltas are added on every tick, so speed grows with distance. A
                // cursor 10 pixels past the dead zone moves the position by 10 every 50 ms.
                scrollPosition = new Point(this.ScrollPosition.X + deltaX, this.ScrollPosition.Y + deltaY);
            }
            else
            {
                // Used for Margins and DragDrop, which both start the timer. The step is twice the
                // cursor's depth into the 30-pixel band. Height 200 with Y=190 is 20 past 170,
                // giving Y−40, and Y=10 gives Y+40. A cursor outside the control has a greater
                // depth and so a larger step.
                margin = 30;
                if (point.Y < margin)
                {
                    scrollPosition = new Point(this.ScrollPosition.X, this.ScrollPosition.Y + (2 * Math.Abs(margin - point.Y)));
                }
                else
                {
                    if (point.Y > (base.Height - margin))
                    {
                        scrollPosition = new Point(this.ScrollPosition.X, this.ScrollPosition.Y - (2 * Math.Abs((base.Height - margin) - point.Y)));
                    }
                }
                // The horizontal result is built from the current ScrollPosition.Y, not from the
                // vertical result above. With the cursor in a corner band, only X changes on that
                // tick.
                if (point.X < margin)
                {
                    scrollPosition = new Point(this.ScrollPosition.X + (2 * Math.Abs(margin - point.X)), this.ScrollPosition.Y);
                }
                else
                {
                    if (point.X > (base.Width - margin))
                    {
                        scrollPosition = new Point(this.ScrollPosition.X - (2 * Math.Abs((base.Width - margin) - point.X)), this.ScrollPosition.Y);
                    }
                }
            }
            // Writes back only on a real change, and records that scrolling happened for the
            // mouse-up logic.
            if (scrollPosition != this.ScrollPosition)
            {
                this.ScrollPosition = scrollPosition;
                this.m_bAutoScrollOccurred = true;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public virtual bool ClientToNonClientRedirection
        {
            get
            {
                // True only while no auto-scroll mode runs and the control is either not
                // selectable or disabled. The constructor clears Selectable, so unless a derived
                // class sets it, this is true whenever the container is idle.
                return ((this.m_CurrentAutoScrollMode == AutoScrollModes.None) && (!this.CanSelect || !this.Enabled));
            }
        }

        [DefaultValue(""), Category("Contoso")]
        public string ControlID
        {
            get
            {
                return this.m_ControlsHelper.ControlID;
            }
            set
            {
                this.m_ControlsHelper.ControlID = value;
            }
        }

        [TypeConverter(typeof(OpacityConverter)), Category("Contoso"), DefaultValue(1.0)]
        public virtual double Opacity
        {
            get
            {
                return this.m_ControlsHelper.Opacity;
            }
            set
            {
                // The value goes to both the helper and the scroll manager. The getter reads only
                // the helper.
                this.m_ControlsHelper.Opacity = value;
                this.m_ScrollManager.SetOpacity(value);
            }
        }

        [TypeConverter(typeof(OpacityConverter)), Category("Contoso"), DefaultValue(1.0)]
        public double OpacityForeground
        {
            get
            {
                return this.m_ControlsHelper.OpacityForeground;
            }
            set
            {
                this.m_ControlsHelper.OpacityForeground = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool Redraw
        {
            get
            {
                return this.m_bRedraw;
            }
            set
            {
                this.m_bRedraw = value;
                // Propagates only to direct children that implement IGalrozaControl. Deeper
                // descendants are reached only if those children forward the value themselves.
                foreach (Control control in this.Controls)
                {
                    IGalrozaControl galrozaControl = control as IGalrozaControl;
                    if (galrozaControl != null)
                    {
                        galrozaControl.Redraw = value;
                    }
                }
            }
        }

        [Category("Appearance"), Description("Identifies the theme of the control."), Editor(typeof(ThemeItemIDEditor), typeof(UITypeEditor)), DefaultValue("Default")]
        public virtual string ThemeItemID
        {
            get
            {
                return this.m_ScrollManager.ThemeItemID;
            }
            set
            {
                // The ID must be stored before ResetRenderer, which reads ThemeItemID to look up
                // the renderer.
                this.m_ScrollManager.ThemeItemID = value;
                this.ResetRenderer();
            }
        }

        [Category("Behavior"), Description("Determines if the control enables scrolling if child control don't fit into client area."), DefaultValue(false)]
        public virtual bool AutoScroll
        {
            get
            {
                return this.m_ScrollManager.AutoScroll;
            }
            set
            {
                this.m_ScrollManager.AutoScroll = value;
            }
        }

        [Description("Determines if the LargeChange property of the scroll bars is calculated automatically."), DefaultValue(true), Category("Behavior")]
        public virtual bool AutoCalcLargeChange
        {
            get
            {
                return this.m_ScrollManager.AutoCalcLargeChange;
            }
            set
            {
                this.m_ScrollManager.AutoCalcLargeChange = value;
            }
        }

        [Category("Behavior"), Description("Determines if the SmallChange property of the scroll bars is calculated automatically."), DefaultValue(true)]
        public virtual bool AutoCalcSmallChange
        {
            get
            {
                return this.m_ScrollManager.AutoCalcSmallChange;
            }
            set
            {
                this.m_ScrollManager.AutoCalcSmallChange = value;
            }
        }

        [Description("Gets or sets the auto scroll behaviour of the scroll bars."), DefaultValue(false)]
        public bool AutoSizeScrollBars
        {
            get
            {
                return this.m_ScrollManager.AutoSizeScrollBars;
            }
            set
            {
                this.m_ScrollManager.AutoSizeScrollBars = value;
            }
        }

        [Browsable(false), Description("Gets the horizontal scroll ability."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool CanHScroll
        {
            get
            {
                return this.m_ScrollManager.CanHScroll;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("Gets the vertical scroll ability.")]
        public bool CanVScroll
        {
            get
            {
                return this.m_ScrollManager.CanVScroll;
            }
        }

        [Category("Behavior"), DefaultValue(ScrollContainerCornermode.NoFill), Description("Determines how the bottom right corner is filled.")]
        public ScrollContainerCornermode CornerMode
        {
            get
            {
                return this.m_ScrollManager.CornerMode;
            }
            set
            {
                this.m_ScrollManager.CornerMode = value;
            }
        }

        [Description("Enable scrolling when mouse is near scroll margins while doing a drag'n'drop operation."), Category("Behavior"), DefaultValue(true)]
        public bool EnableDragDropScroll
        {
            get
            {
                // The Enable*Scroll properties each read or set one bit in the allowed-mode set.
                // They do not touch a mode that is already running.
                return this.IsScrollModeEnabled(AutoScrollModes.DragDrop);
            }
            set
            {
                this.EnableScrollMode(AutoScrollModes.DragDrop, value);
            }
        }

        [Category("Behavior"), Description("Enable scrolling by click and hold middle mouse key and moving mouse up or down."), DefaultValue(false)]
        public bool EnableFastMouseScroll
        {
            get
            {
                return this.IsScrollModeEnabled(AutoScrollModes.FastScrolling);
            }
            set
            {
                this.EnableScrollMode(AutoScrollModes.FastScrolling, value);
            }
        }

        [Category("Behavior"), Description("Enable scrolling by moving mouse near the border with left button pressed."), DefaultValue(false)]
        public bool EnableGrabScroll
        {
            get
            {
                return this.IsScrollModeEnabled(AutoScrollModes.GrabDrag);
            }
            set
            {
                // GrabDrag and Margins both react to left-button moves, so enabling one clears the
                // other. Disabling one leaves the other as it was.
                this.EnableScrollMode(AutoScrollModes.GrabDrag, value);
                if (value)
                {
                    this.EnableScrollMode(AutoScrollModes.Margins, false);
                }
            }
        }

        [Description("Enable scrolling by moving mouse near the border with left button pressed."), Category("Behavior"), DefaultValue(false)]
        public bool EnableSelectionScroll
        {
            get
            {
                return this.IsScrollModeEnabled(AutoScrollModes.Margins);
            }
            set
            {
                // Mirrors EnableGrabScroll: turning selection scrolling on clears grab-drag.
                // Margins is also checked first in OnAutoScrollMouseMove.
                this.EnableScrollMode(AutoScrollModes.Margins, value);
                if (value)
                {
                    this.EnableScrollMode(AutoScrollModes.GrabDrag, false);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets the visibility state of the horizontal scroll bar."), Browsable(false)]
        public bool HasHScrollBar
        {
            get
            {
                return this.m_ScrollManager.HasHScrollBar;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets the visibility state of the vertical scroll bar.")]
        public bool HasVScrollBar
        {
            get
            {
                return this.m_ScrollManager.HasVScrollBar;
            }
        }

        [Category("Behavior"), DefaultValue(ScrollBarMode.Automatic), Description("Determines if the HScrollBar is hidden if not needed or always hidden/visible.")]
        public virtual ScrollBarMode HScrollBarMode
        {
            get
            {
                return this.m_ScrollManager.HScrollBarMode;
            }
            set
            {
                this.m_ScrollManager.HScrollBarMode = value;
            }
        }

        protected bool IsFastMouseScroll
        {
            get
            {
                // Checks the running mode, not the allowed set that EnableFastMouseScroll reports.
                return ((this.m_CurrentAutoScrollMode & AutoScrollModes.FastScrolling) > AutoScrollModes.None);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int MaximumHScroll
        {
            get
            {
                return this.m_ScrollManager.MaximumHScroll;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int MaximumVScroll
        {
            get
            {
                return this.m_ScrollManager.MaximumVScroll;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public virtual int MinimumHScroll
        {
            get
            {
                return this.m_ScrollManager.MinimumHScroll;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public virtual int MinimumVScroll
        {
            get
            {
                return this.m_ScrollManager.MinimumVScroll;
            }
        }

        [Category("Behavior"), Description("Determines if the control scrolls horizontally when the is no vertical scroll bar but a horizontal one."), DefaultValue(false)]
        public bool MouseWheelScrollHorizontal
        {
            get
            {
                return this.m_ScrollManager.MouseWheelScrollHorizontal;
            }
            set
            {
                this.m_ScrollManager.MouseWheelScrollHorizontal = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool MouseWheelRedirection
        {
            get
            {
                // Always true here. Derived classes may override it.
                return true;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Margins DisplayMargin
        {
            get
            {
                return this.m_ScrollManager.DisplayMargin;
            }
            set
            {
                this.m_ScrollManager.DisplayMargin = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderer Renderer
        {
            get
            {
                return this.m_Renderer;
            }
        }

        public virtual Type RendererType
        {
            get
            {
                // Null in this class, which makes ResetRenderer, InitializeDefaultRenderer and
                // OnThemeChanged do nothing. Derived classes supply the renderer type.
                return null;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ScrollManager ScrollManager
        {
            get
            {
                return this.m_ScrollManager;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Point ScrollPosition
        {
            get
            {
                return this.m_ScrollManager.ScrollPosition;
            }
            set
            {
                this.m_ScrollManager.ScrollPosition = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Size ScrollAreaSize
        {
            get
            {
                return this.m_ScrollManager.ScrollAreaSize;
            }
            set
            {
                this.m_ScrollManager.ScrollAreaSize = value;
            }
        }

        [Description("Returns a list of controls which will not be scrolled."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList StationaryControls
        {
            get
            {
                return this.m_ScrollManager.StationaryControls;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public override Rectangle DisplayRectangle
        {
            get
            {
                // WinForms docking and anchoring place children inside DisplayRectangle, so child
                // layout follows the area the scroll manager reports.
                return this.m_ScrollManager.DisplayRectangle;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Panel BottomRightPanel
        {
            get
            {
                return this.m_ScrollManager.BottomRightPanel;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GalrozaHScrollBar HScrollBar
        {
            get
            {
                return this.m_ScrollManager.HScrollBar;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public int HScrollBarHeight
        {
            get
            {
                return this.m_ScrollManager.HScrollBarHeight;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public GalrozaVScrollBar VScrollBar
        {
            get
            {
                return this.m_ScrollManager.VScrollBar;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public int VScrollBarWidth
        {
            get
            {
                return this.m_ScrollManager.VScrollBarWidth;
            }
        }

        [Category("Behavior"), DefaultValue(ScrollBarMode.Automatic), Description("Determines if the VScrollBar is hidden if not needed or always hidden/visible.")]
        public virtual ScrollBarMode VScrollBarMode
        {
            get
            {
                return this.m_ScrollManager.VScrollBarMode;
            }
            set
            {
                this.m_ScrollManager.VScrollBarMode = value;
            }
        }

        /// <summary>
        /// Undoes AddAutoScrollControl. Removing handlers from a control that never had them has no
        /// effect.
        /// </summary>
        public void RemoveAutoScrollControl(Control c)
        {
            c.MouseDown -= new MouseEventHandler(this.OnAutoScrollMouseDown);
            c.MouseMove -= new MouseEventHandler(this.OnAutoScrollMouseMove);
            c.MouseUp -= new MouseEventHandler(this.OnAutoScrollMouseUp);
        }

        /// <summary>
        /// Reloads the renderer for the current ThemeItemID and repaints. If the theme has nothing
        /// stored for that type and ID, m_Renderer becomes null. The direct cast throws if the
        /// stored object is not an IRenderer.
        /// </summary>
        public virtual void ResetRenderer()
        {
            Type rendererType = this.RendererType;
            if (rendererType != null)
            {
                this.m_Renderer = (IRenderer) Theme.GlobalInstance.GetObject(rendererType, this.ThemeItemID);
                base.Invalidate();
            }
        }

        /// <summary>
        /// Called only when the global theme holds no renderer under "Default". The returned
        /// renderer is stored back into the global theme, so all later instances share it.
        /// </summary>
        protected virtual WELTETIX.BaseControls.Themes.IRenderer OnCreateDefaultRenderer()
        {
            return null;
        }

        /// <summary>
        /// Raised from the scroll manager's ScrollPositionChanged event through
        /// ScrollManagerOnScrollPositionChanged. Empty here so derived classes can react.
        /// </summary>
        protected virtual void OnScrollPositionChanged(ScrollPositionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Accepts exactly one mode flag, and None or a combination throws. The mode is recorded as
        /// current, but the scrolled flag is reset and the timer started only if the mode is
        /// allowed. GrabDrag never starts the timer. In Margins mode this runs on every left-button
        /// move, so the scrolled flag is reset each time.
        /// </summary>
        private void StartAutoScrollMode(AutoScrollModes mode)
        {
            switch (mode)
            {
                case AutoScrollModes.Margins:
                case AutoScrollModes.FastScrolling:
                case AutoScrollModes.DragDrop:
                case AutoScrollModes.GrabDrag:
                    this.m_CurrentAutoScrollMode = mode;
                    if ((mode & this.m_AllowedAutoScrollModes) != AutoScrollModes.None)
                    {
                        this.m_bAutoScrollOccurred = false;
                        if (mode != AutoScrollModes.GrabDrag)
                        {
                            this.m_AutoScrollTimer.Start();
                        }
                    }
                    return;
            }
            throw new ArgumentException("Internal error in GalrozaScrollContainerBase.StartAutoScrollMode - 0 or more than one bit ars set in Parameter.");
        }

        /// <summary>
        /// Does nothing when already idle, so the drag, mouse-down and mouse-up paths can call it
        /// freely.
        /// </summary>
        private void StopAutoScrollMode()
        {
            if (this.m_CurrentAutoScrollMode != AutoScrollModes.None)
            {
                this.m_AutoScrollTimer.Stop();
                this.m_CurrentAutoScrollMode = AutoScrollModes.None;
                this.m_bAutoScrollOccurred = false;
            }
        }

        /// <summary>
        /// Looks up the renderer under the fixed "Default" ID rather than ThemeItemID. If none
        /// exists, it asks the derived class for one and registers it globally so later lookups
        /// find it.
        /// </summary>
        protected virtual void InitializeDefaultRenderer()
        {
            Type rendererType = this.RendererType;
            if (rendererType != null)
            {
                string themeItemID = "Default";
                ITheme globalInstance = Theme.GlobalInstance;
                this.m_Renderer = globalInstance.GetObject(rendererType, themeItemID) as IRenderer;
                if (this.m_Renderer == null)
                {
                    this.m_Renderer = this.OnCreateDefaultRenderer();
                    if (this.m_Renderer != null)
                    {
                        globalInstance.SetObject(rendererType, themeItemID, this.m_Renderer);
                    }
                }
            }
        }

        /// <summary>
        /// Stops and releases the timer and detaches from the global theme event. The scroll
        /// manager is not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.m_AutoScrollTimer.Dispose();
                Theme.GlobalInstance.ThemeChanged -= new ThemeChangedHandler(this.OnThemeChanged);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Repaints only the scrollable display area, not the scroll bars or the corner.
        /// </summary>
        protected virtual void InvalidateDisplayArea()
        {
            base.Invalidate(this.DisplayRectangle);
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            // Dropping ends any running mode, the same as leaving the control.
            base.OnDragDrop(e);
            this.StopAutoScrollMode();
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            // The base call raises DragEnter, so subscribers must set e.Effect there. Scrolling
            // starts only if they accepted the drag with an effect other than None.
            base.OnDragEnter(e);
            if ((e.Effect != DragDropEffects.None) && this.EnableDragDropScroll)
            {
                this.StartAutoScrollMode(AutoScrollModes.DragDrop);
            }
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            this.StopAutoScrollMode();
        }

        /// <summary>
        /// Sets or clears the given bits in the allowed-mode set.
        /// </summary>
        private void EnableScrollMode(AutoScrollModes mode, bool b)
        {
            if (b)
            {
                this.m_AllowedAutoScrollModes |= mode;
            }
            else
            {
                this.m_AllowedAutoScrollModes &= ~mode;
            }
        }

        private bool IsScrollModeEnabled(AutoScrollModes mode)
        {
            return ((this.m_AllowedAutoScrollModes & mode) > AutoScrollModes.None);
        }

        /// <summary>
        /// Records the press point for every button. A middle press with fast scrolling enabled
        /// toggles the mode: it starts fast scrolling when idle and something can scroll, and
        /// otherwise stops it and restores the cursor. Any other button stops whatever runs, so a
        /// left click ends fast scrolling.
        /// </summary>
        private void OnAutoScrollMouseDown(object sender, MouseEventArgs e)
        {
            this.m_MouseDownPoint = base.PointToClient(Control.MousePosition);
            if ((e.Button & MouseButtons.Middle) != MouseButtons.None)
            {
                if (this.EnableFastMouseScroll)
                {
                    if (!this.IsFastMouseScroll && (this.ScrollManager.CanHScroll || this.ScrollManager.CanVScroll))
                    {
                        this.StartAutoScrollMode(AutoScrollModes.FastScrolling);
                    }
                    else
                    {
                        base.Cursor = Cursors.Default;
                        this.StopAutoScrollMode();
                    }
                }
            }
            else
            {
                base.Cursor = Cursors.Default;
                this.StopAutoScrollMode();
            }
        }

        /// <summary>
        /// Reacts only while the left button is held. Margins takes precedence, and otherwise
        /// GrabDrag pans directly without the timer.
        /// </summary>
        private void OnAutoScrollMouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) != MouseButtons.None)
            {
                if (this.IsScrollModeEnabled(AutoScrollModes.Margins))
                {
                    this.StartAutoScrollMode(AutoScrollModes.Margins);
                }
                else
                {
                    if (this.IsScrollModeEnabled(AutoScrollModes.GrabDrag) && !this.m_MouseDownPoint.IsEmpty)
                    {
                        // The position moves by the cursor's change since the last point, and then
                        // the last point is updated so each move adds only its own delta.
                        // ScrollPosition (0,0), last point (50,50) and cursor (60,45) give
                        // (10,−5).
                        Point point = base.PointToClient(Control.MousePosition);
                        this.ScrollPosition = new Point((this.ScrollPosition.X - this.m_MouseDownPoint.X) + point.X, (this.ScrollPosition.Y - this.m_MouseDownPoint.Y) + point.Y);
                        this.m_MouseDownPoint = point;
                    }
                }
            }
        }

        /// <summary>
        /// Fast scrolling ends on release only if a tick has already scrolled. A plain middle click
        /// with no scrolling yet leaves it running until the next press. Every other mode stops on
        /// release, and the press point is cleared so grab-drag stops panning.
        /// </summary>
        private void OnAutoScrollMouseUp(object sender, MouseEventArgs e)
        {
            if (this.IsFastMouseScroll)
            {
                if (this.m_bAutoScrollOccurred)
                {
                    base.Cursor = Cursors.Default;
                    this.StopAutoScrollMode();
                    this.m_MouseDownPoint = Point.Empty;
                }
            }
            else
            {
                this.StopAutoScrollMode();
                this.m_MouseDownPoint = Point.Empty;
            }
        }

        private void OnThemeChanged(object sender, ThemeChangedEventArgs e)
        {
            Type rendererType = this.RendererType;
            // A null e.Type means all renderer types changed. If the current ThemeItemID yields no
            // renderer, the shared "Default" renderer is used instead.
            if ((rendererType != null) && ((e.Type == null) || (e.Type == rendererType)))
            {
                this.ResetRenderer();
                if ((this.m_Renderer == null) && (this.ThemeItemID != null))
                {
                    this.InitializeDefaultRenderer();
                }
            }
        }

        private void ScrollManagerOnScrollPositionChanged(object sender, ScrollPositionChangedEventArgs e)
        {
            this.OnScrollPositionChanged(e);
        }

        /// <summary>
        /// The Scroll* methods forward directly to the scroll manager. All of them except
        /// ScrollControlIntoView are virtual, so derived classes can add behaviour around them.
        /// </summary>
        public virtual void ScrollBottom()
        {
            this.m_ScrollManager.ScrollBottom();
        }

        public void ScrollControlIntoView(Control c)
        {
            this.m_ScrollManager.ScrollControlIntoView(c);
        }

        public virtual void ScrollLeft()
        {
            this.m_ScrollManager.ScrollLeft();
        }

        public virtual void ScrollLineDown()
        {
            this.m_ScrollManager.ScrollLineDown();
        }

        public virtual void ScrollLineLeft()
        {
            this.m_ScrollManager.ScrollLineLeft();
        }

        public virtual void ScrollLineRight()
        {
            this.m_ScrollManager.ScrollLineRight();
        }

        public virtual void ScrollLineUp()
        {
            this.m_ScrollManager.ScrollLineUp();
        }

        public virtual void ScrollPageDown()
        {
            this.m_ScrollManager.ScrollPageDown();
        }

        public virtual void ScrollPageLeft()
        {
            this.m_ScrollManager.ScrollPageLeft();
        }

        public virtual void ScrollPageRight()
        {
            this.m_ScrollManager.ScrollPageRight();
        }

        public virtual void ScrollPageUp()
        {
            this.m_ScrollManager.ScrollPageUp();
        }

        public virtual void ScrollRight()
        {
            this.m_ScrollManager.ScrollRight();
        }

        public virtual void ScrollTop()
        {
            this.m_ScrollManager.ScrollTop();
        }

        /// <summary>
        /// One bit per mode. The allowed set may combine bits, but the current mode holds at most
        /// one bit, because StartAutoScrollMode rejects anything else.
        /// </summary>
        [Flags]
        private enum AutoScrollModes
        {
            None = 0,
            Margins = 1,
            FastScrolling = 2,
            DragDrop = 4,
            GrabDrag = 8
        }
    }
}
