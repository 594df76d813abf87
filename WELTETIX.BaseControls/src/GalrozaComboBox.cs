/*
 * Builds a combo box out of three child controls: a text box for typing, a button that draws the
 * closed box, and a list box that sits either inside the control or in a borderless pop-up form.
 * Most properties and methods pass straight through to one of these children, and the list box's
 * events are raised again as this control's events. DropDownStyle decides which children are shown
 * and where they sit, through AdjustParentChildHierarchy and OnLayout. SetDroppedDown opens the
 * pop-up under the control and installs a message filter that sends keys, wheel and clicks to the
 * list. Closing removes the filter and either commits the choice or restores the index saved on
 * opening.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;

using WELTETIX.Misc.Drawing;
using WELTETIX.Misc.Windows;
using WELTETIX.Misc.Windows.Forms;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// The six public events are raised again from the list box's own events by the ListBox_On...
	/// handlers further down.
	/// </summary>
	[DefaultEvent("SelectedIndexChanged")]
	[Designer(typeof(GalrozaDesigner))]
	public class GalrozaComboBox : WELTETIX.BaseControls.GalrozaControlBase, IAutoSize
	{
		public GalrozaComboBox()
		{
			// DropDownWidth never returns less than this stored minimum, which starts at the
			// default width of 100.
			this.m_minDropDownWidth = this.DefaultSize.Width;

			m_TextBox.AutoSize = false;
			// DropDown style needs opacity 0 here, and AdjustParentChildHierarchy sets it again;
			// only Simple style gives the text box the control's own Opacity.
			m_TextBox.Opacity = 0;
			m_TextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			m_TextBox.Bounds = ClientRectangle;
			m_TextBox.Click += new System.EventHandler(this.TextBox_OnClick);
			m_TextBox.DoubleClick += new System.EventHandler(this.OnChildDoubleClick);
			m_TextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			m_TextBox.KeyDown += new KeyEventHandler(this.TextBox_OnKeyDown);
			m_TextBox.MouseWheel += new System.Windows.Forms.MouseEventHandler(OnChildMouseWheel);
			m_TextBox.MouseMove += new System.Windows.Forms.MouseEventHandler(OnChildMouseMove);
			m_TextBox.GotFocus += new EventHandler(TextBox_OnGotFocus);
			m_TextBox.LostFocus += new EventHandler(TextBox_OnLostFocus);
			m_TextBox.LineAlignment = StringAlignment.Center;
			// Neither child is a tab stop, so Tab lands on the combo box itself and OnGotFocus
			// then hands focus to the right child.
			m_TextBox.TabStop = false;

			m_Button.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			m_Button.Size = new Size(DefaultSize.Height, DefaultSize.Height);
			// This first position is only a start: OnLayout later stretches the button over the
			// whole display rectangle in DropDown and DropDownList styles.
			m_Button.Location = new Point(Width - m_Button.Width, 0);
			m_Button.KeyDown += new KeyEventHandler(this.Button_OnKeyDown);
			m_Button.KeyPress += new KeyPressEventHandler(this.Button_OnKeyPress);
			m_Button.MouseWheel += new MouseEventHandler(OnChildMouseWheel);
			m_Button.MouseMove += new System.Windows.Forms.MouseEventHandler(OnChildMouseMove);
			m_Button.Click += new EventHandler(Button_OnClick);
			m_Button.MouseDown += new MouseEventHandler(Button_OnMouseDown);
			m_Button.TabStop = false;

			// The list box keeps a reference back to this combo box.
			m_ListBox.m_ComboBox = this;
			m_ListBox.Click += new System.EventHandler(this.ListBox_OnClick);
			m_ListBox.SelectedIndexChanged += new System.EventHandler(this.ListBox_OnSelectedIndexChanged);
			m_ListBox.DataSourceChanged += new System.EventHandler(this.ListBox_OnDataSourceChanged);
			m_ListBox.BindingContextChanged += new System.EventHandler(this.ListBox_OnBindingContextChanged);
			m_ListBox.DisplayMemberChanged += new System.EventHandler(this.ListBox_OnDisplayMemberChanged);
			m_ListBox.SelectedValueChanged += new System.EventHandler(this.ListBox_OnSelectedValueChanged);
			m_ListBox.ValueMemberChanged += new System.EventHandler(this.ListBox_OnValueMemberChanged);

			this.m_Form.ShowInTaskbar = false;
			this.m_Form.FormBorderStyle = FormBorderStyle.None;
			this.m_Form.StartPosition = FormStartPosition.Manual;
			// When the pop-up loses activation, setting DroppedDown to false closes it and commits
			// the current choice.
			this.m_Form.Deactivate += new EventHandler(OnFormDeactivated);
			this.m_Form.MinimumSize = Size.Empty;
			this.m_Form.Controls.Add(m_ListBox);
			
			// Reading m_Form.Handle creates the pop-up's window now, and the call uses the
			// no-activate flag with zero position and size.
			User32.SetWindowPos(m_Form.Handle, (IntPtr)0, 0, 0, 0, 0, User32.SWP_NOACTIVATE);

			this.SetStyle(ControlStyles.Selectable, true);

			// Runs with the default DropDown style, putting the text box inside the button and the
			// list in the pop-up form.
			AdjustParentChildHierarchy();
		}

		public event EventHandler SelectedIndexChanged;
		public event EventHandler SelectionChangeCommitted;
		public event EventHandler DataSourceChanged;
		public event EventHandler DisplayMemberChanged;
		public event EventHandler SelectedValueChanged;
		public event EventHandler ValueMemberChanged;

		[DefaultValue(false)]
		public override bool AutoSize
		{
			get { return m_bAutoSize; }
			// Turning AutoSize on resizes the control at once; turning it off keeps the current
			// size. While it is on, SetBoundsCore adjusts every later resize.
			set
			{
				m_bAutoSize = value;
				if (m_bAutoSize)
				{
					AutoSizeHelper.AdjustSize(this);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public AutoSizeHelper AutoSizeHelper { get { return m_Button.AutoSizeHelper; } }
		
		[DefaultValue(null)]
		public object DataSource { get { return m_ListBox.DataSource; } set { m_ListBox.DataSource = value; } }
		
		[DefaultValue("")]
		public string DisplayMember { get { return m_ListBox.DisplayMember; } set { m_ListBox.DisplayMember = value; } }
		
		[DefaultValue("")]
		public string ValueMember { get { return m_ListBox.ValueMember; } set { m_ListBox.ValueMember = value; } }

		[DefaultValue(DrawMode.OwnerDrawFixed), RefreshProperties(RefreshProperties.Repaint)]
		public DrawMode DrawMode { get { return m_ListBox.DrawMode; } set { m_ListBox.DrawMode = value; } }

		/// <summary>
		/// Text is held in the text box and copied to the button, which draws it in DropDownList
		/// style.
		/// </summary>
		public override string Text
		{
			get { return m_TextBox.Text; }
			set
			{
				// TextChanged is raised only on a real change, so when
				// ListBox_OnSelectedIndexChanged writes the same item text again, nothing is
				// raised.
				if (m_TextBox.Text != value)
				{
					m_TextBox.Text = value;
					m_Button.Text = value;
					OnTextChanged(EventArgs.Empty);
					Invalidate();
				}
			}
		}

		public TextBox TextBox { get { return m_TextBox; } }
		public GalrozaButton Button { get { return m_Button; } }
		public GalrozaListBox ListBox { get { return m_ListBox; } }

		public override Color BackColor
		{
			get { return m_ListBox.BackColor; }
			// The color goes to the list and the button but not to the text box.
			set { m_ListBox.BackColor = value; m_Button.BackColor = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public override Image BackgroundImage
		{
			get { return m_ListBox.BackgroundImage; }
			set { m_ListBox.BackgroundImage = value; }
		}

		[Category("Contoso"), TypeConverter(typeof(OpacityConverter)), DefaultValue(1.0d)]
		public override double Opacity
		{
			get { return base.Opacity; }
			set
			{
				// The text box is left out here, because its opacity is set only in
				// AdjustParentChildHierarchy.
				base.Opacity = value;
				m_Button.Opacity = value;
				m_ListBox.Opacity = value;
				m_Form.Opacity = value;
			}
		}

		[Category("Contoso"), TypeConverter(typeof(OpacityConverter)), DefaultValue(1.0d)]
		public override double OpacityForeground
		{
			get { return base.OpacityForeground; }
			set
			{
				base.OpacityForeground = value;
				m_Button.OpacityForeground = value;
				m_TextBox.OpacityForeground = value;
				m_ListBox.OpacityForeground = value;
			}
		}

		[DefaultValue(100)]
		public int DropDownWidth
		{
			// The getter returns the larger of Width and the stored minimum. Example: a 150-wide
			// control with the default 100 gives 150; setting 80 on a 100-wide control still gives
			// 100.
			get { return Math.Max(Width, m_minDropDownWidth); }
			set { m_minDropDownWidth = value; }
		}

		[DefaultValue(ComboBoxStyle.DropDown), RefreshProperties(RefreshProperties.Repaint)]
		public ComboBoxStyle DropDownStyle
		{
			get { return m_DropDownStyle; }
			set
			{
				// Setting the same style again does nothing; a new style rebuilds the child layout
				// and resets the button's renderer.
				if (value != m_DropDownStyle)
				{
					m_DropDownStyle = value;
					AdjustParentChildHierarchy();
					m_Button.ResetRenderer();
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DroppedDown
		{
			// Whether the list is shown is the only drop-down state kept. In Simple style the list
			// sits in the control itself, so this can read true there.
			get { return m_ListBox.Visible; }
			// Setting DroppedDown always commits the choice on close; only Escape closes through
			// SetDroppedDown with bCommit false.
			set { SetDroppedDown(value, true); }
		}

		/// <summary>
		/// Only the text box's focus counts, not the button's.
		/// </summary>
		public override bool Focused { get { return m_TextBox.Focused; } }

		public override Color ForeColor
		{
			get { return m_TextBox.ForeColor; } 
			set { m_TextBox.ForeColor = value; m_Button.ForeColor = value; m_ListBox.ForeColor = value; }
		}
		
		[Localizable(true), DefaultValue(true)]
		public bool IntegralHeight { get { return m_ListBox.IntegralHeight; } set { m_ListBox.IntegralHeight = value; } }
		
		[DefaultValue(13), Localizable(true)]
		public int ItemHeight { get { return m_ListBox.ItemHeight; } set { m_ListBox.ItemHeight = value; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Localizable(true), Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public GalrozaListBox.ObjectCollection Items { get { return m_ListBox.Items; } }

		[DefaultValue(8), Localizable(true)]
		public int MaxDropDownItems { get { return m_MaxDropDownItems; } set { m_MaxDropDownItems = value; } }
		[Localizable(true), DefaultValue(0)]
		public int MaxLength { get { return m_TextBox.MaxLength; } set { m_TextBox.MaxLength = value; } }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PreferredHeight { get { return m_ListBox.PreferredHeight; } }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int SelectedIndex { get { return m_ListBox.SelectedIndex; } set { m_ListBox.SelectedIndex = value; } }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Bindable(true)]
		public object SelectedItem { get { return m_ListBox.SelectedItem; } set { SelectedIndex = Items.IndexOf(value); } }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SelectedValue { get { return m_ListBox.SelectedValue; } set { m_ListBox.SelectedValue = value; } }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string SelectedText { get { return m_TextBox.SelectedText; } set { m_TextBox.SelectedText = value; } }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectionLength { get { return m_TextBox.SelectionLength; } set { m_TextBox.SelectionLength = value; } }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectionStart { get { return m_TextBox.SelectionStart; } set { m_TextBox.SelectionStart = value; } }
		[DefaultValue(false)]
		public bool Sorted { get { return m_ListBox.Sorted; } set { m_ListBox.Sorted = value; } }
		public void BeginUpdate() { m_ListBox.BeginUpdate(); }
		public void EndUpdate() { m_ListBox.EndUpdate(); }
		public int FindString(string s) { return m_ListBox.FindString(s); }
		public int FindString(string s, int nIndexBeforeStart) { return m_ListBox.FindString(s, nIndexBeforeStart); }
		public int FindStringExact(string s) { return m_ListBox.FindStringExact(s); }
		public int FindStringExact(string s, int nIndexBeforeStart) { return m_ListBox.FindStringExact(s, nIndexBeforeStart); }
		public int GetItemHeight(int index) { return m_ListBox.GetItemHeight(index); }
		public void Select(int start, int length) { m_TextBox.Select(start, length); }
		public void SelectAll() { m_TextBox.SelectAll(); }
		
		protected override void OnGotFocus(EventArgs e)
		{
			// Moves focus to the child that takes input in the current style: the text box when
			// typing is allowed, otherwise the button.
			switch (DropDownStyle)
			{
				case ComboBoxStyle.Simple:
				case ComboBoxStyle.DropDown:		m_TextBox.Focus(); break;
				case ComboBoxStyle.DropDownList:	m_Button.Focus(); break;
			}
			base.OnGotFocus(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// A click on any part of the control not covered by a child opens or closes the list.
			DroppedDown = !DroppedDown;			
		}

		internal static bool IsNavigationKey(Keys keyData)
		{
			// Shift and Control are masked off but Alt is kept. Example: Shift+Tab reduces to Tab
			// and returns true, while Alt+Up keeps Alt and returns false.
			switch (keyData & (Keys.KeyCode | Keys.Alt))
			{
				case Keys.Tab:
				case Keys.Prior:
				case Keys.Next:
				case Keys.End:
				case Keys.Home:
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:			return true;
				default:				return false;
			}
		}

		/// <summary>
		/// The children draw everything, so the base painting is skipped.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Nothing to do here
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (AutoSize)
			{
				// The helper may change width and height before the base call applies them.
				AutoSizeHelper.AdjustSize(ref width, ref height);
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// A new size forces OnLayout, so the children follow it.
			PerformLayout();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			Rectangle displayRect = DisplayRectangle;
			switch (m_DropDownStyle)
			{
				default:
				{
					break;
				}

				case ComboBoxStyle.DropDown:
				{
					// In DropDown style the button covers the whole control. The text box is inset
					// by the button's text margins, so typed text falls where the button draws its
					// text. Example: a 100×22 control with margins 3, 3, 20, 3 gives a text box at
					// (3,3) sized 77×16.
					m_Button.Bounds = displayRect;
					Margins margins = m_Button.TextMargins;
					m_TextBox.Bounds = new Rectangle(margins.Left, margins.Top, Width-margins.Left-margins.Right, Height-margins.Top-margins.Bottom);
					break;
				}

				case ComboBoxStyle.Simple:
				{
					// Simple style keeps the text box at the default height of 22 on top and gives
					// all the remaining height to the list below it.
					m_TextBox.Bounds = new Rectangle(displayRect.Left, displayRect.Top, displayRect.Right, DefaultSize.Height);
					m_ListBox.Bounds = new Rectangle(displayRect.Left, m_TextBox.Bottom, displayRect.Right, displayRect.Height - m_TextBox.Height);
					break;
				}

				case ComboBoxStyle.DropDownList:
				{
					m_Button.Bounds = displayRect;
					break;
				}
			}
		}

		/// <summary>
		/// Each On... method raises its event only when a handler is attached.
		/// </summary>
		protected virtual void OnSelectedIndexChanged(EventArgs e){ if (SelectedIndexChanged != null) SelectedIndexChanged(this, e); }
		protected virtual void OnSelectionChangeCommitted(EventArgs e){ if (SelectionChangeCommitted != null) SelectionChangeCommitted(this, e); }
		
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			Font font = Font;
			// The font reaches the text box and the list; the button is not set here.
			m_TextBox.Font = font;
			m_ListBox.Font = font;
		}

		protected virtual void OnDataSourceChanged(EventArgs e){ if (DataSourceChanged != null) DataSourceChanged(this, e); }

		protected override void OnBindingContextChanged(EventArgs e)
		{
			// Setting the list's BindingContext raises the list's event, which
			// ListBox_OnBindingContextChanged sends back here. The flag stops that loop after one
			// pass.
			if (m_bInBindingContextChanged)
				return;

			m_bInBindingContextChanged = true;
			base.OnBindingContextChanged(e);
			if (m_ListBox.BindingContext != BindingContext)
			{
				m_ListBox.BindingContext = BindingContext;
			}
			m_bInBindingContextChanged = false;
		}
		
		protected virtual void OnDisplayMemberChanged(EventArgs e){ if (DisplayMemberChanged != null) DisplayMemberChanged(this, e); }
		protected virtual void OnSelectedValueChanged(EventArgs e){ if (SelectedValueChanged != null) SelectedValueChanged(this, e); }
		protected virtual void OnValueMemberChanged(EventArgs e){ if (ValueMemberChanged != null) ValueMemberChanged(this, e); }
	
		protected override Size DefaultSize { get { return new Size(100, 22); } }

		private void OnChildDoubleClick(object sender, EventArgs e)
		{
			// The child handlers below raise the combo box's own Click, DoubleClick and MouseMove,
			// so users of the control see one control.
			OnDoubleClick(e);
		}

		private void TextBox_OnClick(object sender, EventArgs e)
		{
			OnClick(e);
		}

		private void Button_OnClick(object sender, EventArgs e)
		{
			// The drop-down is toggled before Click is raised, so Click handlers see the new
			// DroppedDown state.
			DroppedDown = !DroppedDown;
			OnClick(e);
		}
		
		private void Button_OnMouseDown(object sender, MouseEventArgs e)
		{
		}

		private void OnFormDeactivated(object sender, EventArgs e)
		{
			DroppedDown = false;
		}

		private void OnChildMouseMove(object sender, MouseEventArgs e)
		{
			Control ctrl = sender as Control;
			if (ctrl != null)
			{
				// Child coordinates are turned into the combo box's client coordinates by way of
				// the screen before MouseMove is raised again.
				Point pt = PointToClient(ctrl.PointToScreen(new Point(e.X, e.Y)));
				OnMouseMove(new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta));
			}
		}

		private void OnChildMouseWheel(object sender, MouseEventArgs e)
		{
			// A positive delta moves up and stops at 0; zero or negative moves down and stops at
			// the last item. Example: at -1, wheel up gives max(0, -2) = 0; with no items, wheel
			// down gives min(0, -1) = -1.
			if (e.Delta > 0)
				this.SelectedIndex = Math.Max(0, SelectedIndex - 1);
			else
				this.SelectedIndex = Math.Min(SelectedIndex + 1, Items.Count - 1);

			// The text is reselected after each step.
			AsyncSelectAll();
		}

		private void TextBox_OnKeyDown(object sender, KeyEventArgs e)
		{
			// KeyData must match exactly, so keys pressed with a modifier fall through. Escape
			// closes without committing and restores the index saved on opening.
			switch (e.KeyData)
			{
				case Keys.Escape:		{ SetDroppedDown(false, false); break; }
				case Keys.Prior:
				case Keys.Next:
				case Keys.Up:
				case Keys.Down:			{ m_ListBox.HandleKeyDown(sender, e); AsyncSelectAll(); break; }
				case Keys.F4:			{ DroppedDown = !DroppedDown; break; } 
			}
		}

		private void Button_OnKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyData)
			{
				case Keys.Escape:		{ SetDroppedDown(false, false); break; }
				case Keys.F4:			{ DroppedDown = !DroppedDown; break; } 
				// The children are not tab stops, so Tab and Shift+Tab move focus to the next or
				// previous control by hand.
				case Keys.Tab:			{ TopLevelControl.SelectNextControl(this, true, true, true, true); break; }
				case Keys.Shift|Keys.Tab:	{ TopLevelControl.SelectNextControl(this, false, true, true, true); break; }
				// Any other key goes to the list, so arrow keys and typing change the selection in
				// DropDownList style.
				default:				{ m_ListBox.HandleKeyDown(sender, e); break; }
			}
		}

		private void Button_OnKeyPress(object sender, KeyPressEventArgs e)
		{
			m_ListBox.HandleKeyPress(sender, e);
		}

		private void TextBox_OnGotFocus(object sender, EventArgs e)
		{
			// base.OnGotFocus is the base class method, not the override above, so focus is not
			// forwarded again.
			AsyncSelectAll();
			base.OnGotFocus(e);
		}

		private void TextBox_OnLostFocus(object sender, EventArgs e)
		{
			base.OnLostFocus(e);
		}

		/// <summary>
		/// A click in the list closes the pop-up and commits the choice.
		/// </summary>
		private void ListBox_OnClick(object sender, EventArgs e){ DroppedDown = false; }

		private void ListBox_OnBindingContextChanged(object sender, EventArgs e)
		{
			OnBindingContextChanged(e);
		}

		private void ListBox_OnSelectedIndexChanged(object sender, EventArgs e)
		{
			int nIndex = m_ListBox.SelectedIndex;
			// The text follows the selected item's display text, and is cleared when nothing is
			// selected.
			Text = ((nIndex >= 0) ? m_ListBox.GetItemText(nIndex) : string.Empty);
			OnSelectedIndexChanged(e);
			// SelectionChangeCommitted fires at once when the pop-up is closed, or in Simple
			// style. While the pop-up is open it waits until SetDroppedDown closes with bCommit
			// true.
			if (!DroppedDown || DropDownStyle == ComboBoxStyle.Simple)
				OnSelectionChangeCommitted(e);
		}

		private void ListBox_OnDataSourceChanged(object sender, EventArgs e) { OnDataSourceChanged(e); }
		private void ListBox_OnDisplayMemberChanged(object sender, EventArgs e) { OnDisplayMemberChanged(e); }
		private void ListBox_OnSelectedValueChanged(object sender, EventArgs e) { OnSelectedValueChanged(e); }
		private void ListBox_OnValueMemberChanged(object sender, EventArgs e) { OnValueMemberChanged(e); }
	
		private void AsyncSelectAll()
		{
			// EM_SETSEL from 0 to -1 selects all text. It is posted, not sent, so it runs after
			// the focus, key or wheel handling in progress.
			Messages.PostMessage(m_TextBox.Handle, EM.SETSEL, IntPtr.Zero, (IntPtr)(-1));
		}

		private void AdjustParentChildHierarchy()
		{
			// Button is always present (not part of TextBox)
			Controls.Add(m_Button);
			switch(m_DropDownStyle)
			{
				case ComboBoxStyle.DropDown:
				{
					// When the list leaves the control it goes back into the pop-up form at the
					// form's origin.
					if (Controls.Contains(m_ListBox)) { Controls.Remove(m_ListBox); m_ListBox.Location = Point.Empty; m_Form.Controls.Add(m_ListBox); }
					// The text box becomes a child of the button and is brought to the front, so
					// it lies over the area where the button draws its text.
					m_Button.Controls.Add(m_TextBox);
					m_Button.Visible = true;
					m_TextBox.Visible = true;
					m_TextBox.Opacity = 0;
					m_TextBox.BringToFront();
					break;
				}

				case ComboBoxStyle.Simple:
				{
					if (!Controls.Contains(m_ListBox)) { Controls.Add(m_ListBox); }
					// Adding the text box to this control moves it out of the button, since a
					// control has only one parent.
					Controls.Add(m_TextBox);
					m_Button.Visible = false;
					m_TextBox.Visible = true;
					m_TextBox.Opacity = Opacity;
					break;
				}

				case ComboBoxStyle.DropDownList:
				{
					if (Controls.Contains(m_ListBox)) { Controls.Remove(m_ListBox); m_ListBox.Location = Point.Empty; m_Form.Controls.Add(m_ListBox); }
					// In DropDownList style the text box stays where it is but is hidden, so only
					// the button shows the text.
					m_TextBox.Visible = false;
					m_Button.Visible = true;
					break;
				}
			}
		}

		private void SetDroppedDown(bool value, bool bCommit)
		{
			// Asking for the state the list is already in does nothing, so a close never removes a
			// filter twice.
			if (m_ListBox.Visible == value) return;

			if (value)
			{
				// The highlight goes to an exact match of the current text, or to the first prefix
				// match if there is none.
				m_ListBox.m_nHighlightedIndex = FindStringExact(Text);
				if (m_ListBox.m_nHighlightedIndex < 0)
				{
					m_ListBox.m_nHighlightedIndex = FindString(Text);
				}
				// Escape restores this index when it closes the list.
				m_SelectedIndexBeforeDropDown = m_ListBox.SelectedIndex;

				int nItemHeight = GetItemHeight(0);
				// The height is at least one item, otherwise the smaller of the list's preferred
				// height and MaxDropDownItems items. Example: 13-pixel items with a limit of 8
				// give 104, but a preferred height of 60 gives 60.
				nItemHeight = Math.Max(nItemHeight, Math.Min(m_ListBox.PreferredHeight, MaxDropDownItems * nItemHeight));
				Margins margins = m_ListBox.Margins;
				m_Form.ClientSize = m_ListBox.Size = new Size(DropDownWidth + margins.Left + margins.Right, nItemHeight + margins.Top + margins.Bottom);

				// Parent must be set: the control's top-left corner is turned into screen
				// coordinates and moved down by Height, so the pop-up opens just under the
				// control.
				Point pt = Parent.PointToScreen(Location);
				pt = new Point(pt.X, pt.Y + Height);
				Rectangle rc = new Rectangle(pt, m_ListBox.Size);
				// The rectangle is moved so the pop-up stays inside the screen bounds.
				m_Form.Location = WELTETIX.Misc.Drawing.ObjectAlign.MoveToScreenBounds(rc);

				m_ListBox.Capture = true;
				m_TextBox.Focus();

				m_MessageFilter = new ComboListBoxMessageFilter(this, m_ListBox);
				// From here until close, the filter sees every message the application thread
				// queues.
				Application.AddMessageFilter(m_MessageFilter);

				m_Form.TopMost = true;
				// SW_SHOWNA shows the window without activating it, so the form holding the combo
				// box stays active.
				User32.ShowWindow(m_Form.Handle, SW_SHOWNA);
				m_ListBox.EnsureVisible(m_ListBox.m_nHighlightedIndex);
			}
			else
			{
				// Closing undoes the opening steps: filter, mouse capture, topmost and visibility.
				Application.RemoveMessageFilter(m_MessageFilter);
				m_MessageFilter = null;
				m_ListBox.Capture = false;
				m_Form.TopMost = false;
				m_Form.Hide();
				// A click in the list focused it; the focus goes back to the combo box, as it does on
				// Windows when the pop-up hides (not so on Mono without a window manager).
				if (m_ListBox.Focused)
					Focus();
				// A commit raises SelectionChangeCommitted. Otherwise the saved index is set
				// again, which restores Text through ListBox_OnSelectedIndexChanged.
				if (bCommit) OnSelectionChangeCommitted(EventArgs.Empty);
				else m_ListBox.SelectedIndex = m_SelectedIndexBeforeDropDown;
			}
		}

		private const int SW_SHOWNA = 8;

		/// <summary>
		/// This control owns the three children; the pop-up form holds the list in DropDown and
		/// DropDownList styles.
		/// </summary>
		private GalrozaTextBox m_TextBox = new GalrozaTextBox();
		private GalrozaComboBoxButton m_Button = new GalrozaComboBoxButton();
		private GalrozaComboListBox m_ListBox = new GalrozaComboListBox();
		
		private Form m_Form = new Form();
		private ComboBoxStyle m_DropDownStyle = ComboBoxStyle.DropDown;
		private int m_MaxDropDownItems = 8;

		bool m_bAutoSize;
		int m_minDropDownWidth;
		ComboListBoxMessageFilter m_MessageFilter;
		/// <summary>
		/// Saved in SetDroppedDown when the list opens.
		/// </summary>
		int m_SelectedIndexBeforeDropDown;
		/// <summary>
		/// Guards OnBindingContextChanged against running inside itself.
		/// </summary>
		bool m_bInBindingContextChanged;



		/// <summary>
		/// Installed only while the pop-up is open. PreFilterMessage runs before each message is
		/// sent on, and returning true drops the message.
		/// </summary>
		private class ComboListBoxMessageFilter : IMessageFilter
		{
			public ComboListBoxMessageFilter(GalrozaComboBox cb, Control lc)
			{
				m_ComboBox = cb;
				m_ListCtrl = lc;
			}

			public bool PreFilterMessage(ref Message m)
			{

				// Only DropDownList style handles Escape, F4 and Enter here: Escape closes without
				// commit, F4 and Enter close with commit. In other styles these keys return false
				// at once and the switch below never sees them.
				if (m.Msg == WM.KEYFIRST)
				{
					IntPtr wparam = m.WParam;
					switch ((Keys)wparam.ToInt32())
					{

						case Keys.Escape:	{ if (m_ComboBox.DropDownStyle != ComboBoxStyle.DropDownList) return false; m_ComboBox.SetDroppedDown(false, false); return true; }
						case Keys.F4:
						case Keys.Enter:	{ if (m_ComboBox.DropDownStyle != ComboBoxStyle.DropDownList) return false; m_ComboBox.SetDroppedDown(false, true); return true; }
					}
				}

				// Paging and arrow keys, both down and up, go to the list and are dropped in every
				// style.
				switch (m.Msg)
				{
					case WM.KEYDOWN:
					case WM.KEYUP:
					{
						IntPtr wparam = m.WParam;
						switch ((Keys)wparam.ToInt32())
						{
							case Keys.PageDown:
							case Keys.PageUp:		
							case Keys.Up:
							case Keys.Down:
							{
								Messages.SendMessage(m_ListCtrl.Handle, m.Msg, m.WParam, m.LParam);
								return true;
							}

							default:
							{
								// In DropDownList style other keys are copied to the list but
								// still reach their target. In other styles they pass untouched,
								// so the text box keeps typing.
								if (m_ComboBox.DropDownStyle != ComboBoxStyle.DropDownList) return false;
								Messages.SendMessage(m_ListCtrl.Handle, m.Msg, m.WParam, m.LParam);
								return false;
							}
						}
					}

					case WM.CHAR:
					{
						// Characters go only to the list in DropDownList style; in other styles
						// they reach the text box.
						if (m_ComboBox.DropDownStyle != ComboBoxStyle.DropDownList) return false;
						Messages.SendMessage(m_ListCtrl.Handle, m.Msg, m.WParam, m.LParam);
						return true;
					}
					
					case WM.MOUSEWHEEL:
					{
						// The wheel always scrolls the list, wherever the pointer is.
						Messages.SendMessage(m_ListCtrl.Handle, m.Msg, m.WParam, m.LParam);
						return true;
					}
					
					case WM.LBUTTONDOWN:
					{
						// Any left press on this thread goes to the deepest control of the list
						// under the cursor, or to the list itself. The original coordinates are
						// passed on unchanged.
						Control ctrlUnderCursor = ControlHelper.FindControlByPoint(m_ListCtrl, m_ListCtrl.PointToClient(Cursor.Position));
						if (ctrlUnderCursor == null) ctrlUnderCursor = m_ListCtrl;
						Messages.SendMessage(ctrlUnderCursor.Handle, m.Msg, m.WParam, m.LParam);
						return true;
					}
				}
				// All other messages go through as normal.
				return false;
			}

			private GalrozaComboBox m_ComboBox;
			private Control m_ListCtrl;
		}
	}
}
