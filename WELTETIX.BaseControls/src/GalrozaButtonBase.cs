using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using WELTETIX.Misc.Drawing;
using WELTETIX.Misc.Windows;
using WELTETIX.BaseControls.Themes;
using WELTETIX.BaseControls.Themes.DesignerSupport;

namespace WELTETIX.BaseControls {

	/// <summary>
	/// Base for themed push buttons: subclasses pick the renderer interface through RendererType,
	/// and this class tracks hover, press and keyboard activation for drawing.
	/// </summary>
	[Designer(typeof(GalrozaDesigner))]
	public abstract class GalrozaButtonBase : System.Windows.Forms.ButtonBase,IGalrozaControl,IAutoSize,IRendererClient {
		private bool m_bMouseDown = false, m_bMouseOver = false;

		private bool ignoreArrows = false;

		private bool ignoreSpaceKey=true;

		private bool selectViaEnter=true;

		private WELTETIX.BaseControls.Themes.IButtonRenderer m_Renderer = null;
        private WELTETIX.BaseControls.Themes.IImageRenderer m_ForegroundRenderer = null;

		private bool m_bRedraw = true;

		public GalrozaButtonBase()
			: base() {
			SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor |
				ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.Opaque, false);

			this.BackColor = Color.Transparent;
			this.Size = new Size(100, 30);
			this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;

			m_ControlsHelper = new ControlsHelper(this);
			Theme.GlobalInstance.ThemeChanged += new ThemeChangedHandler(OnThemeChanged);
			// This calls the abstract RendererType from the constructor, so a subclass must return
			// it without relying on its own constructor having run.
			InitializeDefaultRenderer();
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				Theme.GlobalInstance.ThemeChanged -= new ThemeChangedHandler(OnThemeChanged);
			}
			base.Dispose(disposing);
		}



        private string m_ThemeItemId = "Default";

        [
		Description("The button's theme item."),
		Category("Appearance"),
		Editor(typeof (ThemeItemIDEditor), typeof (UITypeEditor)),
		DefaultValue("Default")
		]
		public string ThemeItemID {
			get { return this.m_ThemeItemId; }
			set {
				this.m_ThemeItemId = value;
				this.ResetRenderer();
			}
        }

        /// <summary>
        /// Null means no themed foreground; the button's own Image is then drawn instead.
        /// </summary>
        private string m_ForegroundThemeItemId = null;

        [
		Description("The button's foreground image."),
        Category("Appearance"),
        Editor(typeof(ThemeItemIDEditor), typeof(UITypeEditor)),
        DefaultValue(null)
        ]
        public string ForegroundThemeItemID
        {
            get { return this.m_ForegroundThemeItemId; }
            set
            {
                this.m_ForegroundThemeItemId = value;
                this.ResetForegroundRenderer();
            }
        }

		public abstract Type RendererType { get; }

		public virtual void ResetRenderer() {
			// A missing item for this ID falls back to the "Default" entry, or to a newly built
			// renderer.
			this.m_Renderer = (WELTETIX.BaseControls.Themes.IButtonRenderer)Theme.GlobalInstance.GetObject(RendererType, ThemeItemID);
			if (this.m_Renderer == null) {
				InitializeDefaultRenderer();
			}
            // Automagically adjust the new control's size if required
            if (this.AutoSize)
            {
                // AutoSizeHelper reads OriginalSize from the renderer, so resizing has to wait
                // until a renderer has been set.
                this.AutoSizeHelper.AdjustSize(this);
            }
			this.Invalidate();
		}

        private void ResetForegroundRenderer()
        {
            // The "as" cast leaves this null for a missing or mismatched entry, which makes
            // ForegroundRenderer use the default image path.
            this.m_ForegroundRenderer = WELTETIX.BaseControls.Themes.Theme.GlobalInstance.GetObject(typeof(WELTETIX.BaseControls.Themes.IImageRenderer), this.ForegroundThemeItemID) as WELTETIX.BaseControls.Themes.IImageRenderer;
			this.Invalidate();
		}


		private bool m_bAutoSize = false;
		[DefaultValue(false)]
		public override bool AutoSize {
			get {
				// AutoSize reports false while there is no renderer, so SetBoundsCore and
				// ResetRenderer never ask a null renderer for its size.
				return m_bAutoSize && (m_Renderer != null);
			}
			set {
				m_bAutoSize = value;
				ResetRenderer();
			}
		}

		public virtual ControlState State {
			get {
				ControlState s = ControlsHelper.GetState(this);

				// Down takes precedence over MouseOver; the two flags are never combined in the
				// state returned.
				if (m_bMouseDown) {
					return s | ControlState.Down;
				} else if (m_bMouseOver) {
					return s | ControlState.MouseOver;
				} else {
					return s;
				}
			}
		}


		// IGalrozaControl

		private ControlsHelper m_ControlsHelper;

		[DefaultValue("")]
		public string ControlID {
			get { return this.m_ControlsHelper.ControlID; }
			set {
				this.m_ControlsHelper.ControlID = value;
			}
		}

		[DefaultValue(1.0)]
		[Category("Brightfield")]
		[TypeConverter(typeof(System.Windows.Forms.OpacityConverter))]
		public virtual double Opacity {
			get { return this.m_ControlsHelper.Opacity; }
			set {
				this.m_ControlsHelper.Opacity = value;
			}
		}

		[TypeConverter(typeof(System.Windows.Forms.OpacityConverter))]
		[Category("Brightfield")]
		[DefaultValue(1.0)]
		public double OpacityForeground {
			get { return this.m_ControlsHelper.OpacityForeground; }
			set {
				this.m_ControlsHelper.OpacityForeground = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Redraw {
			get {
				return m_bRedraw;
			}
			set {
				m_bRedraw = value;
			}
		}

		[System.ComponentModel.Browsable(true)]
		public override string Text 
		{ get { return base.Text; }
			set 
			{ base.Text = value; 
				this.Refresh(); 
			}
		}
		#region "For the Keyboard User"

		/// <summary>
		/// Gets and sets a value that determines if the control should ignore input of the up,
		/// down, left, and right arrow keys.  Used mainly by hidden controls that do not
		/// wish to take up those keys during input processing.
		/// </summary>
		[
		Category("Brightfield"),
		DefaultValue(false)
		]
		public bool IgnoreArrowKeys
		{
			get { return ignoreArrows; }
			set 
			{ 
				ignoreArrows = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Gets and sets a value that determines if the control should ignore input of the space key.
		/// If set to "false" then the space key is used to toggle the button (just as if the mouse
		/// button was pressed.  
		/// </summary>
		[
		Category("Brightfield"),
		DefaultValue(true)
		]
		public bool IgnoreSpaceKey
		{
			get { return ignoreSpaceKey; }
			set { ignoreSpaceKey = value; }
		}


		/// <summary>
		/// Gets and sets a value that determines if the Enter key can be used to toggle the button state while
		/// the control has input focus.
		/// </summary>
		[
		Category("Brightfield"),
		DefaultValue(true)
		]
		public bool SelectViaEnter
		{
			get { return selectViaEnter; }
			set { selectViaEnter = value; }
		}

		#endregion


		public virtual AutoSizeHelper AutoSizeHelper {
			get {
				// A new helper is built on each access from the current renderer's original size.
				return new AutoSizeHelper(m_Renderer.OriginalSize, true, true);
			}
		}

		protected virtual WELTETIX.BaseControls.Themes.IButtonRenderer Renderer {
			get {
				return this.m_Renderer;
			}
			set {
				this.m_Renderer = value;
			}
		}

        private class DefaultFgd : WELTETIX.BaseControls.Themes.AreaRenderer, WELTETIX.BaseControls.Themes.IImageRenderer
        {
            public void Draw(System.Windows.Forms.PaintEventArgs e, System.Drawing.Rectangle rcDest, WELTETIX.BaseControls.Themes.ControlState state, double opacity)
            {
                // State is ignored; the default foreground always draws the same image.
                this.Draw(e, rcDest, opacity);                
            }

            public System.Drawing.Image GetImage(WELTETIX.BaseControls.Themes.ControlState state)
            {
                return this.Image;
            }
        }

        private DefaultFgd m_DefaultFgd = new DefaultFgd();

        protected virtual WELTETIX.BaseControls.Themes.IImageRenderer ForegroundRenderer
        {
            get
            {
                if (m_ForegroundRenderer != null)
                {
                    return m_ForegroundRenderer;
                }
                else
                {
                    // Use the .NET's foreground image.
                    this.m_DefaultFgd.Image = this.Image;
                    return this.m_DefaultFgd;
                }
            }
        }

		protected bool IsDown {
			get { return m_bMouseDown; }
		}

		protected bool IsOver {
			get { return m_bMouseOver; }
		}


		protected override void OnPaint(PaintEventArgs e) {
			// While Redraw is false nothing is painted, and with AllPaintingInWmPaint and
			// UserPaint set the background is not erased either.
			if (m_bRedraw) {
				this.Renderer.Draw(e, this.ClientRectangle, this.State, Opacity, this.Text, ForegroundRenderer);
			}
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
			if (AutoSize) {
				// Every bounds change is snapped through the renderer's size while AutoSize is on.
				AutoSizeHelper.AdjustSize(ref width, ref height);
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}

		protected override void OnKeyUp(KeyEventArgs e) {
			// If we have mouse capture and the right key is pressed, result this as a button click.
			if (m_bMouseDown) {
				// All keys need to match up
				if (((e.KeyData == Keys.Space) && (ignoreSpaceKey == false))
					|| ((e.KeyData == Keys.Return) && (selectViaEnter == true))) {
					m_bMouseDown = false;
					this.OnClick(e);
					Invalidate();
				}
			}
			base.OnKeyUp(e);
		}

		protected virtual bool IsMouseOverHitRegion() {
			// Return whether the mouse is over the control's hit region.
			return (this.ClientRectangle.Contains(this.PointToClient(Cursor.Position)));
		}

		protected override void OnGotFocus(EventArgs e) {
			// If there is no image renderer, display the mouseOver image
			if (m_Renderer == null) {
				this.m_bMouseOver = true;
			}
			this.Invalidate();
			base.OnGotFocus(e);
		}

		protected override bool IsInputKey(Keys keyData) {
			// Instruct the Microsoft control on how to handle some keys.
			switch (keyData) {
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
					// Returning true keeps arrow keys with this control rather than letting them
					// move focus to the next control.
					return ignoreArrows;
			}
			// On to the base functionality
			return base.IsInputKey(keyData);
		}

		protected virtual WELTETIX.BaseControls.Themes.IButtonRenderer OnCreateDefaultRenderer() {
			WELTETIX.BaseControls.Themes.ButtonRenderer renderer = new WELTETIX.BaseControls.Themes.ButtonRenderer();
			renderer.Image = ControlsHelper.LoadBitmap("buttonNormal.png");
			renderer.ImageMouseOver = ControlsHelper.LoadBitmap("buttonMouseOver.png");
			renderer.ImageDown = ControlsHelper.LoadBitmap("buttonDown.png");
			renderer.ImageDisabled = ControlsHelper.LoadBitmap("buttonDisabled.png");
			renderer.ImageChecked = ControlsHelper.LoadBitmap("buttonChecked.png");
			renderer.ImageCheckedMouseOver = ControlsHelper.LoadBitmap("buttonCheckedOver.png");
			renderer.Text.Color = Color.Black;
			renderer.Margins = new Margins(14, 15, 8, 8);

			AreaRenderer focus = renderer.Focus;
			focus.Style = AreaRendererStyle.Rectangle;
			focus.Color = Color.Empty;
			focus.ShapeBorder.Color = Color.Black;
			focus.ShapeBorder.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			focus.Margins = new Margins(8, 10, 6, 8);

			return renderer;
		}

		protected virtual void InitializeDefaultRenderer() {
			string sThemeItemID = "Default";
			ITheme theme = Theme.GlobalInstance;
			Type type = this.RendererType;
			this.m_Renderer = (WELTETIX.BaseControls.Themes.IButtonRenderer)theme.GetObject(type, sThemeItemID);
			// The built default is stored under "Default" so that other buttons of the same
			// renderer type share it.
			if (this.m_Renderer == null) {
				this.m_Renderer = OnCreateDefaultRenderer();
				theme.SetObject(this.RendererType, sThemeItemID, this.m_Renderer);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			if ((e.Button & MouseButtons.Left) != 0) {
				// Check to see if the mouse is over our bounding box.
				if (IsMouseOverHitRegion() == true) {
					m_bMouseDown = true;
					Invalidate();
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			if ((e.Button & MouseButtons.Left) != 0) {
				m_bMouseDown = false;
			}
			base.OnMouseUp(e);
			// This runs after the base handler, so the Click raised there sees the pressed state
			// already cleared.
			ResetFlagsandPaint();
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			if (IsMouseOverHitRegion()) {
				// If we are hit-testing, setup a MouseOver state and show it.
				if (!m_bMouseOver) {
					m_bMouseOver = true;
					Invalidate();
				}
				// If we hit-test and the Capture is set with the Left button down, go to MouseDown
				if ((!m_bMouseDown) && (Capture) && ((e.Button & MouseButtons.Left) != 0)) {
					m_bMouseDown = true;
					Invalidate();
				}
			} else {
				// If we aren't hit-testing, put back to normal.
				if (m_bMouseOver) {
					m_bMouseOver = false;
					Invalidate();
				}
				// Leaving the hit region while pressed cancels the pressed state, so releasing
				// outside the button does not show as pressed.
				if (m_bMouseDown) {
					m_bMouseDown = false;
					Invalidate();
				}
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseEnter(EventArgs e) {
			// If we have hit-testing, go to MouseOver state and draw it.
			if (IsMouseOverHitRegion()) {
				m_bMouseOver = true;
				Invalidate();
			}
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e) {
			// No hit testing, it is time to go back to Normal.
			if (m_bMouseOver) {
				m_bMouseOver = false;
				Invalidate();
			}
			base.OnMouseLeave(e);
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			// If the right key was pressed, show that we are capturing the mouse.
			if (((e.KeyData == Keys.Space) && (ignoreSpaceKey == false))
				|| ((e.KeyData == Keys.Return) && (selectViaEnter == true))) {
				m_bMouseDown = true;
				Invalidate();
			}
			base.OnKeyDown(e);
		}

		protected override void OnLostFocus(EventArgs e) {
			// On loss of focus, leave the mouse-over state
			m_bMouseOver = false;
			// Refresh repaints immediately instead of queueing an invalidate, so the hover look is
			// gone before focus moves on.
			Refresh();
			base.OnLostFocus(e);
		}

		private void OnThemeChanged(object sender, ThemeChangedEventArgs e) {
			if (e.Type != null && e.Type != RendererType) {
				return;
			}
			ResetRenderer();
            // The foreground is reloaded on every change that passes the type check, including
            // changes aimed at this control's button renderer type.
            ResetForegroundRenderer();
        }
	}
}
