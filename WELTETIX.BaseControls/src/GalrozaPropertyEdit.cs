/*
 * Shows and edits one property of an object as a single row: a name label, a thin divider panel
 * and a value label. Setting DataSource or DataMember refreshes both labels through OnDataChanged,
 * and the value text comes from OnLocalize. Clicks on the value, or Enter/F2 and their Alt forms,
 * open one of three editors: an overlaid text box, a menu built from DataMemberValues, or a
 * calendar popup for DateTime. Every edit is committed through the DataValue setter, which writes
 * through the property descriptor, relabels the value and raises ValueChanged. Up and Down move
 * focus to the next editable sibling row.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc.Drawing;
using WELTETIX.Misc.Windows.Forms;
using WELTETIX.Translation;

namespace WELTETIX.BaseControls
{
	public class GalrozaPropertyEdit : GalrozaPanel
	{
		#region Private members

		/// <summary>
		/// These fields back the Localize and ValueChanged events, which use explicit accessors.
		/// </summary>
		private LocalizeEventHandler m_LocalizeHandler;
		private ValueChangedEventHandler m_ValueChangedHandler;

		private object m_DataSource;
		private PropertyDescriptor m_DataMember;
		private ICollection m_DataMemberValues;
		private string m_DisplayName;
		private bool m_AcceptDataOnLeave;
		private bool m_ShowName = true;
		private bool m_UseCalendar = true;

		/// <summary>
		/// The constructor replaces this default with the localized text wrapped in angle brackets.
		/// </summary>
		private string m_MultipleString = "<Multiple values>";
		private bool m_MultipleValues;

		#endregion

		#region Sub-controls

		private GalrozaLabel labelName;
		private GalrozaPanel panelGrid;
		private GalrozaLabel labelValue;
		private GalrozaTextBox textEditor;
		private IContainer components;

		#endregion

		#region Construction and deconstruction

		public GalrozaPropertyEdit()
		{
			InitializeComponent();

			// Clearing the item IDs leaves the sub-controls' renderers to this control:
			// ResetRenderer below assigns them the Text and Grid parts of this control's
			// PropertyEditRenderer. For panelGrid, a null ID also makes theme changes leave that
			// assignment alone.
			labelValue.ThemeItemID = null;
			labelName.ThemeItemID = null;
			panelGrid.ThemeItemID = null;

			m_MultipleString = String.Format( "<{0}>", ((ITranslate)Translator.Global).Localize( "GalrozaPropertyEdit.MultipleValues" ) );
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void OnHandleCreated( EventArgs e )
		{
			base.OnHandleCreated (e);

			// The text box is only created once the handle exists, so ShowEditor cannot run before
			// then.
			textEditor = new GalrozaTextBox();
			textEditor.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			textEditor.AutoSize = false;
			textEditor.BorderStyle = BorderStyle.FixedSingle;
			textEditor.TabStop = false;
			textEditor.KeyUp += new KeyEventHandler(OnEditorKeyUp);
			labelName.MouseUp += new MouseEventHandler (OnNameClick);
			labelValue.MouseUp += new MouseEventHandler (OnValueClick);

			labelValue.AutoTip = true;
			labelValue.Selectable = true;
			labelName.Selectable = true;
			labelValue.TabStop = false;
			labelName.TabStop = false;

			// This hands the renderer parts to the sub-controls, which now exist; ResetRenderer
			// skips any of them that are still null.
			ResetRenderer ();
		}

		private void InitializeComponent()
		{
			this.labelName = new GalrozaLabel ();
			this.panelGrid = new GalrozaPanel ();
			this.labelValue = new GalrozaLabel ();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			this.labelName.BackColor = System.Drawing.Color.Transparent;
			this.labelName.Location = new System.Drawing.Point(0, 0);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(125, 18);
			this.labelName.TabIndex = 1;
			this.labelName.Text = "Name";
			this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.labelName.UseMnemonic = false;
			// 
			// panelGrid
			// 
			this.panelGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			this.panelGrid.BackColor = System.Drawing.Color.LightGray;
			this.panelGrid.Location = new System.Drawing.Point(130, 0);
			this.panelGrid.Name = "panelGrid";
			this.panelGrid.Size = new System.Drawing.Size(2, 18);
			this.panelGrid.TabStop = false;
			// 
			// labelValue
			// 
			this.labelValue.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.labelValue.BackColor = System.Drawing.Color.Transparent;
			this.labelValue.Location = new System.Drawing.Point(135, 0);
			this.labelValue.Name = "labelValue";
			this.labelValue.Size = new System.Drawing.Size(125, 18);
			this.labelValue.TabIndex = 0;
			this.labelValue.Text = "Value";
			this.labelValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelValue.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.labelValue.UseMnemonic = false;
			// 
			// GalrozaPropertyEdit
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.panelGrid);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.labelValue);
			this.Name = "PropertyEdit";
			this.Size = new System.Drawing.Size(260, 18);
			this.TabStop = true;
			this.ResumeLayout(false);
		}

		#endregion

		#region Operations

		#region Accessing Data
	

		public object DataSource
		{
			get
			{
				return m_DataSource;
			}

			set
			{
				m_DataSource = value;
				OnDataChanged();
			}
		}

		public PropertyDescriptor DataMember
		{
			get
			{
				return m_DataMember;
			}

			// The value must not be null, because its DisplayName is copied into the name label's
			// text.
			set
			{
				m_DataMember = value;
				m_DisplayName = value.DisplayName;
				OnDataChanged();
			}
		}

		public ICollection DataMemberValues
		{
			get
			{
				return m_DataMemberValues;
			}

			set
			{
				m_DataMemberValues = value;
			}
		}

		public bool MultipleValues
		{
			get
			{
				return m_MultipleValues;
			}

			set
			{
				// Either value puts the placeholder into the value label. The DataValue setter
				// clears the flag through the field instead, so it never runs this.
				m_MultipleValues = value;
				labelValue.Text = m_MultipleString;
			}
		}

		/// <summary>
		/// Reading this needs both DataMember and DataSource to be set; the value is fetched
		/// through the descriptor on every access.
		/// </summary>
		public object DataValue
		{
			get
			{
				return m_DataMember.GetValue( m_DataSource );
			}
			

			set
			{
				// This guards the text editor: when it opens on the placeholder and a string
				// property converts it back unchanged, the result equals the placeholder and
				// nothing is written.
				if( value == null || value.Equals( m_MultipleString ) )
				{
					return;
				}

				// While several values are shown, the old value is reported as null and the write
				// always happens. Otherwise an equal value, such as 90.0 assigned over 90.0,
				// writes nothing and raises no event.
				object oldValue = MultipleValues ? null : DataValue;

				if( !value.Equals( oldValue ) || MultipleValues )
				{
					m_DataMember.SetValue( m_DataSource, value );
					m_MultipleValues = false;
					labelValue.Text = OnLocalize( m_DataSource, m_DataMember, value );
					if(m_ValueChangedHandler!=null)
					{
						m_ValueChangedHandler( this, m_DataSource, m_DataMember, oldValue, value );
					}
				}
			}
		}

		public string DisplayName
		{
			get
			{
				return m_DisplayName;
			}

			set
			{
				m_DisplayName = value;
			}
		}

		public bool AcceptDataOnLeave
		{
			get
			{
				return m_AcceptDataOnLeave;
			}

			set
			{
				m_AcceptDataOnLeave = value;
			}
		}

		/// <summary>
		/// This needs DataMember to be set; the click and arrow-key handlers all call it.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return m_DataMember.IsReadOnly;
			}
		}
	

		public bool ShowName
		{
			get
			{
				return m_ShowName;
			}

			set
			{
				if( m_ShowName != value )
				{
					m_ShowName = value;

					if( m_ShowName )
					{
						labelName.Visible = true;
						panelGrid.Visible = true;
						// The split is at half the width: at Width 260 the value label starts at
						// 135 and is 125 wide, which matches the designer layout.
						labelValue.Left = this.Width/2 + 5;
						labelValue.Width = this.Width/2 - 5;
					}
					else
					{
						labelName.Visible = false;
						panelGrid.Visible = false;
						labelValue.Left = 0;
						labelValue.Width = this.Width;
					}
				}
			}
		}

		public bool UseCalendar
		{
			get
			{
				return m_UseCalendar;
			}

			set
			{
				m_UseCalendar = value;
			}
		}


		#endregion
		#region Reacting to Data


		public event LocalizeEventHandler Localize
		{
			// Synchronized locks on this instance while a handler is added or removed.
			[MethodImpl (MethodImplOptions.Synchronized)]
			add { m_LocalizeHandler += value; }
			[MethodImpl (MethodImplOptions.Synchronized)]
			remove { m_LocalizeHandler -= value; }
		}

		public event ValueChangedEventHandler ValueChanged
		{
			[MethodImpl (MethodImplOptions.Synchronized)]
			add { m_ValueChangedHandler += value; }
			[MethodImpl (MethodImplOptions.Synchronized)]
			remove { m_ValueChangedHandler -= value; }
		}


		#endregion
		#region Handling events

		public void UpdateData()
		{
			OnDataChanged();
		}

		protected override bool IsInputKey( Keys keyData )
		{
			// Up and Down are normally used for dialog navigation; claiming them as input keys
			// lets them reach OnKeyUp.
			if( Keyboard.IsKey( keyData, Keys.Down )
				|| Keyboard.IsKey( keyData, Keys.Up ) )
			{
				return true;
			}
			return base.IsInputKey( keyData );
		}
		protected override void OnKeyUp( KeyEventArgs e )
		{
			if( Keyboard.IsKey( e.KeyData, Keys.Down) )
			{
				// The search goes by order in Parent.Controls, not by position on screen, and
				// skips non-editor controls and read-only rows. It needs a parent.
				for(int i=Parent.Controls.IndexOf(this)+1;i<Parent.Controls.Count;i++)
				{
					GalrozaPropertyEdit nextProp = Parent.Controls[i] as GalrozaPropertyEdit;
					if(nextProp!=null && !nextProp.IsReadOnly )
					{
						nextProp.Focus();
						break;
					}
				}
				return;
			}
			
			if( Keyboard.IsKey( e.KeyData, Keys.Up ) )
			{
				for(int i=Parent.Controls.IndexOf(this)-1;i>=0;i--)
				{
					GalrozaPropertyEdit prevProp = Parent.Controls[i] as GalrozaPropertyEdit;
					if(prevProp!=null && !prevProp.IsReadOnly )
					{
						prevProp.Focus();
						break;
					}
				}
				return;
			}

			// The Alt forms stand in for a right click, which opens the calendar or menu. The
			// plain forms below stand in for a left click. OnValueClick reads only the button, so
			// the mouse position only fills the event arguments.
			if( Keyboard.IsKey( e.KeyData, Keys.Alt, Keys.Enter )
				// this is a Visual Studio style
				|| Keyboard.IsKey( e.KeyData, Keys.Alt, Keys.F2 ) )
			{
				Point p = Control.MousePosition;
				OnValueClick( labelValue,
					new MouseEventArgs(
					MouseButtons.Right, 1, p.X, p.Y, 0 ) );
				return;
			}

			if( Keyboard.IsKey( e.KeyData, Keys.Enter )
				|| Keyboard.IsKey( e.KeyData, Keys.F2 ) )
			{
				Point p = Control.MousePosition;
				OnValueClick( labelValue,
					new MouseEventArgs(
					MouseButtons.Left, 1, p.X, p.Y, 0 ) );
				return;
			}

			base.OnKeyUp( e );
		}

		protected override void OnGotFocus( EventArgs e )
		{
			base.OnGotFocus (e);
			Invalidate();
		}

		protected override void OnLostFocus( EventArgs e )
		{
			base.OnLostFocus (e);
			Invalidate();
		}

		protected override void OnLeave( EventArgs e )
		{
			// When the text editor is still open on leaving, its text is committed only if
			// AcceptDataOnLeave is set. A conversion failure is written to the console and the
			// edit is dropped.
			if( Controls.Contains( textEditor ) )
			{
				if( AcceptDataOnLeave )
				{
					try
					{
						DataValue = m_DataMember.Converter.ConvertFromString( textEditor.Text );
					}

					catch( Exception exc )
					{
						Console.WriteLine( exc.ToString());
					}
				}
				Focus();
				Controls.Remove( textEditor );

			}

			base.OnLeave (e);
		}

		#endregion
		#region Custom events handlers

		/// <summary>
		/// This closes the text editor without committing its text; the Enter path in OnEditorKeyUp
		/// commits first.
		/// </summary>
		private void __Focus()
		{
			Focus();
			if( Controls.Contains( textEditor ) )
			{
				Controls.Remove( textEditor );
			}
		}
		private void OnNameClick( object sender, MouseEventArgs e )
		{
			if( IsReadOnly )	return;

			__Focus();
		}

		private void OnValueClick( object sender, MouseEventArgs e )
		{
			if( IsReadOnly )	return;

			if( m_DataSource == null )	return;

			__Focus();

			if( e.Button == MouseButtons.Right )
			{
				if( UseCalendar && m_DataMember.PropertyType == typeof(DateTime))
				{
					ShowCalendar();
					return;
				}

				ShowMenu();
				return;
			}


			// A property with exactly this name cycles in 90-degree steps instead of opening an
			// editor: 270 becomes 360, and % 360 turns that into 0. Its value must be a boxed
			// double for the cast to succeed.
			if( m_DataMember.Name == "iRotation" )
			{
				double val = (double)DataValue;
				
				val += 90.0;
				val %= 360;

				DataValue = val;
			}
			else if( m_DataMemberValues != null )
			{
				// With a value list present but empty, ShowMenu returns and the click does
				// nothing.
				ShowMenu();
			}
			else
			{
				ShowEditor();
			}
		}


		private void ShowMenu()
		{
			if( m_DataMemberValues == null
				|| m_DataMemberValues.Count == 0 )
			{
				return;
			}
			
			GalrozaContextMenu menu = new GalrozaContextMenu();
			
			BuildMenu( menu, m_DataMemberValues );
			
			menu.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
			menu.OwnerDraw = true;
		
			// The menu opens just below the value label.
			menu.Show( labelValue, new Point( 0, labelValue.Height ) );
		}

		private void ShowEditor()
		{
			textEditor.BackColor = BackColor;
			textEditor.Location = labelValue.Location;
			textEditor.Size = labelValue.Size;
			textEditor.Text = labelValue.Text;
			Controls.Add( textEditor );
			// The text box takes the value label's bounds and text; bringing it to the front makes
			// it cover the label.
			textEditor.BringToFront();
			textEditor.Focus();
		}

		private void ShowCalendar()
		{
			DateTime date = (DateTime)DataValue;

			MonthCalendar calendar = new MonthCalendar();
			calendar.SetDate( date );
			calendar.MaxSelectionCount = 1;
			calendar.DateSelected += new DateRangeEventHandler(OnCalendarChanged);
			Point location = labelValue.PointToScreen( new Point( 0, labelValue.Height ) );

			Rectangle rect = new Rectangle( location, calendar.Size );
			// The rectangle is adjusted against the screen's working area through
			// DrawingHelper.MoveInto.
			rect = DrawingHelper.MoveInto( rect, SystemInformation.WorkingArea );

			Form form = new Form();
			form.Controls.Add( calendar );
			form.FormBorderStyle = FormBorderStyle.None;
			form.ShowInTaskbar = false;
			form.Size = Size.Empty;
			form.Deactivate += new EventHandler(OnCalendarDeactivate);
			// The location is set after Show, because a form's default start position overrides a
			// location set before it is shown. The form starts with an empty size and only takes
			// the calendar's size once it is placed.
			form.Show();
			form.Location = rect.Location;
			form.Size = calendar.Size;
		}
		
		private void BuildMenu( Menu menu, ICollection items )
		{
			foreach( object item in items )
			{
				// A nested collection becomes a submenu, kept only if it has items; the items
				// after it in the same level are still added.
				if( item is ICollection )
				{
					MenuItem menuItem = new MenuItem();
					BuildMenu( menuItem, item as ICollection );
					if( menuItem.MenuItems.Count > 0 )
					{
						menu.MenuItems.Add( menuItem );
					}
					continue;
				}

				// The type must match the property type exactly, so null items and subclass or
				// differently typed values are skipped.
				if( item == null || m_DataMember.PropertyType != item.GetType() )	continue;

				string name = OnLocalize( m_DataSource, m_DataMember, item );
				
				GalrozaMenuItem menuItem2 = new GalrozaMenuItem();
				menuItem2.Text = name;
				menuItem2.Tag = item;
				menuItem2.Click += new EventHandler( OnMenuClick );
				menu.MenuItems.Add( menuItem2 );
			}
		}
		
		private void OnMenuClick( object sender, EventArgs e )
		{
			GalrozaMenuItem menuItem = sender as GalrozaMenuItem;

			// The menu item's Tag holds the original value object, not its displayed text.
			DataValue = menuItem.Tag;
		}
		
		private void OnEditorKeyUp( object sender, KeyEventArgs e )
		{
			Control editor = sender as Control;

			if( e.KeyCode == Keys.Enter )
			{
				try
				{
					// Enter commits through the property's type converter; a conversion failure is
					// logged to the console and the editor closes anyway. Escape closes it without
					// committing.
					DataValue = m_DataMember.Converter.ConvertFromString( editor.Text );
				}

				catch( Exception exc )
				{
					Console.WriteLine( exc.ToString());
				}

				__Focus();
				return;
			}

			if( e.KeyCode == Keys.Escape )
			{
				__Focus();
			}
		}

		private void OnCalendarChanged( object sender, DateRangeEventArgs e )
		{
			// Only the start of the selected range is used; MaxSelectionCount is 1.
			DataValue = e.Start;

			Control control = sender as Control;
			Form form = control.FindForm();
			form.Controls.Clear();
			form.Close();
		}

		private void OnCalendarDeactivate( object sender, EventArgs e )
		{
			// Losing activation, for example by clicking elsewhere, closes the popup without
			// changing the value.
			Form form = sender as Form;
			form.Close();
		}

		#endregion
		#region Internal helper methods

		private string OnLocalize( object dataSource, PropertyDescriptor dataMember, object dataValue )
		{
			// Precedence is: a non-null result from a Localize handler, then the enum translation,
			// then the descriptor's converter.
			if( m_LocalizeHandler != null )
			{
				string localized = m_LocalizeHandler( dataSource, dataMember, dataValue );
				if( localized != null )
				{
					return localized;
				}
			}	

			if( dataMember.PropertyType.IsEnum )
			{
				return TranslatorHelper.EnumGetValue( dataMember.PropertyType, dataValue );
			}

			return dataMember.Converter.ConvertToString( dataValue );
		}

		
		private void OnDataChanged()
		{

			// Both labels are cleared first, so a missing member or source leaves them blank
			// instead of showing stale text.
			labelName.Text = String.Empty;
			labelValue.Text = String.Empty;

			if( m_DataMember != null )
			{
				labelName.Text = m_DisplayName;
				labelValue.DrawDisabled = IsReadOnly;

				if( m_DataSource != null )
				{
					object dataValue = DataValue;

					labelValue.Text = OnLocalize( m_DataSource, m_DataMember, dataValue );

					// Read-only doubles are shown with two decimals, overriding the localized
					// text: 3.14159 becomes "3.14".
					if( IsReadOnly && dataValue is double )
					{
						labelValue.Text = ((double)dataValue).ToString( "F2" );
					}
				}
			}
		}
		#endregion

		#endregion // Operations

		#region Overriden control properties

		public delegate string LocalizeEventHandler( object dataSource, PropertyDescriptor dataMember, object dataValue );
		public delegate void ValueChangedEventHandler( GalrozaPropertyEdit sender, object dataSource, PropertyDescriptor dataMember, object oldValue, object newValue );

		#endregion

		#region IRendererClient Interface

		/// <summary>
		/// This also sets the key under which the base class looks up and registers this control's
		/// renderer in the theme.
		/// </summary>
		public override Type RendererType
		{
			get
			{
				return typeof(PropertyEditRenderer);
			}
		}

		protected PropertyEditRenderer PropertyEditRenderer
		{
			get
			{
				return (PropertyEditRenderer)Renderer;
			}
		}

		protected override IRenderer OnCreateDefaultRenderer()
		{
			return new PropertyEditRenderer();
		}

		public override void ResetRenderer()
		{
			base.ResetRenderer ();

			// The cast gives null when there is no renderer; the labels and the divider then keep
			// whatever they had.
			PropertyEditRenderer pre = PropertyEditRenderer;
			if(pre!=null)
			{
				if(labelName!=null)
				{
					labelName.Renderer = pre.Text;
				}
				if(labelValue!=null)
				{
					labelValue.Renderer = pre.Text;
				}
				if(panelGrid!=null)
				{
					panelGrid.Renderer = pre.Grid;
				}
			}
		}

		#endregion
	}

}
