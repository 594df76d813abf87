namespace WELTETIX.BaseControls
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using WELTETIX.Misc.App;
	using WELTETIX.BaseControls.Themes;
	using WELTETIX.BaseControls.TableView;

	/// <summary>
	/// Summary description for GalrozaTableView.
	/// </summary>
	[ ToolboxItem( true ) ]
	public class GalrozaTableView : TableViewBase, ISupportInitialize
	{
		#region Events:
		public event ColumnCreatingHandler ColumnCreating;
		public event ColumnCreatedHandler ColumnCreated;
		#endregion

		#region Variables:
		private System.ComponentModel.Container components = null;

		private bool m_AllowSorting = true;
		private bool m_AllowKeyTypingSelection = true;
		private object m_DataSource = null;
		private System.Windows.Forms.CurrencyManager m_CurrencyManager = null;
		private bool m_IsInit = false;
		private string m_AutomaticSettingsName = null;
		private bool m_UseListBoxMode = false;
		private string m_ListBoxModeHeader = null;

		/// <summary>
		/// The prefix typed so far, and the time after which the next key starts a new prefix.
		/// </summary>
		private string m_KeyTypingText = null;
		private DateTime m_KeyTypingTimeout = DateTime.Now;

		private VisualStyle m_VisualStyle = new VisualStyle();
		private TableStyle m_StandardTableStyle = new TableStyle();
		private TableStyleCollection m_TableStyles = new TableStyleCollection();

		private string m_CurrentTableName = null;
		private TableStyle m_CurrentTableStyle = null;

		/// <summary>
		/// The header and data arrays are rebuilt by InitTableScheme and indexed like Columns.
		/// </summary>
		protected ICell[] m_HeaderCells = null;
		protected ICell m_HeaderFillCell = null;

		protected ICell[] m_DataCells = null;
		protected ICell m_DataFillCell = null;
		#endregion

		#region Constructor:
		public GalrozaTableView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			CornerMode = ScrollContainerCornermode.FillWithHScrollBar;

			// The fill cells live as long as the control, unlike the header and data cells that
			// InitTableScheme replaces.
			m_HeaderFillCell = new HeaderFillCell();
			m_HeaderFillCell.BindToView( this );

			m_DataFillCell = new FillCell();
			m_DataFillCell.BindToView( this );

			// Set display style:
			//--------------------------------
			m_StandardTableStyle.UseDefaultTableStyle = false;
			// The standard style is in force until a mapped style is found. Syncing now styles the
			// fill cells before any data is bound.
			m_CurrentTableStyle = m_StandardTableStyle;
			SyncTableStyle( m_CurrentTableStyle );

			ThemeItemID = "TableView";
			Theme.GlobalInstance.ThemeChanged +=new ThemeChangedHandler( OnThemeChanged );

			// When the theme has an entry for this control, its colors override those just set
			// from the standard style.
			ResetRenderer();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
				// Assigning null detaches the currency manager and list handlers and rebuilds an
				// empty scheme.
				DataSource = null;
				Theme.GlobalInstance.ThemeChanged -=new ThemeChangedHandler( OnThemeChanged );
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#region ISupportInitialize Implementation:
		public void BeginInit()
		{
			// While this is set, InitTableScheme and CheckStandardStyleUpdate do nothing, so
			// designer code can set many properties without repeated rebuilds.
			m_IsInit = true;
		}

		public void EndInit()
		{
			m_IsInit = false;
			// A single rebuild applies everything set since BeginInit.
			InitTableScheme();
		}

		protected bool IsInit{ get { return( m_IsInit ); } }
		#endregion

		#region Theme Support:
		/// <summary>
		/// Gets/sets the visual style of the TableView. 
		/// </summary>
		public VisualStyle VisualStyle
		{
			get
			{
				return( m_VisualStyle );
			}
			set
			{
				// Each setter below writes into the standard style and resyncs. A table style
				// mapped to the current data keeps its own colors.
				m_VisualStyle = value;
				CellBackColor = m_VisualStyle.BackColor;
				CellAlternatingBackColor = m_VisualStyle.BackColorAlt;
				CellForeColor = m_VisualStyle.ForeColor;
				FocusBackColor = m_VisualStyle.BackColorFocused;
				FocusForeColor = m_VisualStyle.ForeColorFocused;
				SelectionBackColor = m_VisualStyle.BackColorSelected;
				SelectionForeColor = m_VisualStyle.ForeColorSelected;
				InactiveSelectionBackColor = m_VisualStyle.BackColorSelectedInactive;
				InactiveSelectionForeColor = m_VisualStyle.ForeColorSelectedInactive;
				TableGridLineColor = m_VisualStyle.GridLineColor;
				HeaderBackColor = m_VisualStyle.HeaderBackColor;
				HeaderVariationBackColor = m_VisualStyle.HeaderBackColorAlt;
				HeaderForeColor = m_VisualStyle.HeaderForeColor;
				// Reassigning the current fonts reruns the style sync without changing them.
				CellFont = CellFont;
				HeaderFont = HeaderFont;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets the type of the renderer of the Tableview.
		/// </summary>
		/// <value><c>VisualStyle</c></value>
		public override Type RendererType
		{
			get
			{
				return( typeof( VisualStyle ) );
			}
		}

		/// <summary>
		/// Resets the renderer.
		/// </summary>
		public override void ResetRenderer()
		{
			if( ThemeItemID != null )
			{
				// The theme may have no entry for this ID; the current colors are then kept.
				object newTheme = Theme.GlobalInstance.GetObject( RendererType, ThemeItemID );

				if( newTheme != null )
				{
					VisualStyle = (VisualStyle)newTheme;
				}
			}
		}

		private void OnThemeChanged( object sender, ThemeChangedEventArgs e )
		{
			// A null Type announces a change for all renderers; otherwise only VisualStyle changes
			// matter.
			if( e.Type != null )
			{
				if( e.Type != RendererType )
				{
					return;
				}
			}

			ResetRenderer();
		}
		#endregion

		#region General Properties:
		/// <summary>
		/// Gets/sets the DataSource of the TableView.
		/// </summary>
		[ DefaultValue( null ) ]
		[ Category("Data" ) ]
		[ Description( "Indicates the source of data for the Table." ) ]
		[ TypeConverter( "System.Windows.Forms.Design.DataSourceConverter, System.Design" ) ]
		[ RefreshProperties( RefreshProperties.All ) ]
		public object DataSource
		{
			get
			{
				return( m_DataSource );
			}
			set
			{
				// Disconnect old datasource:
				//--------------------------------
				DisconnectCurrencyMgr();
				// Both detach calls read List, which is derived from m_DataSource, so they must
				// run before the field is cleared. Otherwise the ListChanged handler stays
				// attached to the old list.
				DisconnectBindingListEvent();
				Selection.Clear();
				// From here until a new value is accepted, DataSource reads null. A rejected value
				// therefore still leaves the control detached from the old source.
				m_DataSource = null;

				// Test for a resetting of the datasource:
				//---------------------------------------
				if( value == null )
				{
					InitTableScheme();
					return;
				}

				// Test for a valid datasource:
				//--------------------------------
				if( !(value is IList) && !(value is IListSource) )
				{
					// Only a plain list, or a source exposing exactly one list, is accepted. A
					// source holding several lists (ContainsListCollection true) is rejected just
					// below.
					throw( new Exception( "Invalid DataSource" ) );
				}
				if( value is IListSource )
				{
					IListSource src = (IListSource)value;
					if( src.ContainsListCollection == true )
					{
						throw( new Exception( "Invalid DataSource" ) );
					}
				}

				// Connect to new datasource:
				//--------------------------------
				m_DataSource = value;
				// The currency manager is looked up by DataSource itself, so the new source must
				// be stored before connecting.
				ConnectCurrencyMgr();
				ConnectBindingListEvent();

				// Init table scheme:
				//--------------------------------
				InitTableScheme();
			}
		}

		/// <summary>
		/// Gets/sets a collection of table/column styles for the class.
		/// </summary>
		[ Category( "Data" ) ]
		[ Editor( typeof( System.ComponentModel.Design.CollectionEditor ), typeof( System.Drawing.Design.UITypeEditor ) ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Content ) ]
		[ Description( "A collection of styles to customize Table/columns for a given table/list." ) ]
		public TableStyleCollection TableStyles
		{
			get
			{
				return( m_TableStyles );
			}
			set
			{
				m_TableStyles = value;
				// Replacing the collection rebuilds the table; editing the returned collection in
				// place does not.
				InitTableScheme();
			}
		}

		/// <summary>
		/// Gets/sets weather to use the control in lisbox mode (one column, displays objects ToString() values ).
		/// </summary>
		[ DefaultValue( false ) ]
		[ Category( "Data" ) ]
		[ Description( "TableView behaves like a ListBox if set to true ( One column, displays objects ToString() output )." ) ]
		public bool UseListBoxMode
		{
			get
			{
				return( m_UseListBoxMode );
			}
			set
			{
				if( m_UseListBoxMode != value )
				{
					m_UseListBoxMode = value;
					InitTableScheme();
				}
			}
		}

		/// <summary>
		/// Gets/sets weather the control will allow data editing.
		/// </summary>
		[ Category( "Behavior" ) ]
		[ DefaultValue( false ) ]
		[ Description( "Determines if the control will allow data editing." ) ]
		public bool AllowEdit
		{
			get
			{
				return( m_StandardTableStyle.AllowEdit );
			}
			set
			{
				m_StandardTableStyle.AllowEdit = value;
				// This reaches existing columns only at the next InitTableScheme, where the edit
				// flag is combined as cells are created.
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets weather the control will allow sorting ( in case the datasource supports it ).
		/// </summary>
		[ Category( "Behavior" ) ]
		[ DefaultValue( true ) ]
		[ Description( "Determines if the control will allow sorting the data (if supported by the datasource)." ) ]
		public bool AllowSorting
		{
			get
			{
				return( m_AllowSorting );
			}
			set
			{
				// Read only while columns are built; header cells keep the sort flag they were
				// created with until the next rebuild.
				m_AllowSorting = value;
			}
		}

		/// <summary>
		/// Gets/sets the section and name for storing and restoring settings. Set to <c>null</c> (nothing) to disable or to something like <c>"Sect.Name"</c>. 
		/// </summary>
		[ Category( "Behavior" ) ]
		[ DefaultValue( null ) ]
		[ Description( "Determines if the control will store and restore it settings automatically. Set to null to disable or to SectionName.Name. " ) ]
		public string AutomaticSettingsName
		{
			get
			{
				return( m_AutomaticSettingsName );
			}
			set
			{
				if( m_AutomaticSettingsName != value )
				{
					m_AutomaticSettingsName = value;
					// A new name loads the stored settings at once; setting the same name again
					// does nothing.
					AutoLoadSettings();
				}
			}
		}

		/// <summary>
		/// Gets/sets if the control shall allow multiple cell selections.
		/// </summary>
		[ Category( "Behavior" ) ]
		[ DefaultValue( true ) ]
		[ Description( "Determines if the control will allow data multiple selected items." ) ]
		public bool AllowMultipleSelections
		{
			get
			{
				return( Selection.AllowMultipleSelection );
			}
			set
			{
				Selection.AllowMultipleSelection = value;
			}
		}

		/// <summary>
		/// Gets/sets if the control shall jump to the first occurrence of the keyboard event in the data table.
		/// </summary>
		[ Category( "Behavior" ) ]
		[ DefaultValue( true ) ]
		[ Description( "Determines if the selection jumps when typing first letters of the displaytext." ) ]
		public bool AllowKeyTypingSelection
		{
			get
			{
				return( m_AllowKeyTypingSelection );
			}
			set
			{
				m_AllowKeyTypingSelection = value;
			}
		}
		#endregion

		#region Table Display Properties:
		/// <summary>
		/// Gets/sets if a different style shall be used for the focus cell or if it should use the normal data cell style.
		/// </summary>
		[ Category( "Table" ) ]
		[ DefaultValue( false ) ]
		[ Description( "Use a different style for the focuscell." ) ]
		public override bool DrawFocusCellStyle
		{
			get
			{
				return( base.DrawFocusCellStyle );
			}
			set
			{
				base.DrawFocusCellStyle = value;
			}
		}

		/// <summary>
		/// Gets/sets the table gridline color.
		/// </summary>
		[ Category( "Table" ) ]
		[ DefaultValue( typeof( Color ), "Control" ) ]
		[ Description( "The Table grid line color." ) ]
		public Color TableGridLineColor
		{
			get
			{
				return( m_StandardTableStyle.TableGridLineColor );
			}
			set
			{
				m_StandardTableStyle.TableGridLineColor = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the table gridline style.
		/// </summary>
		[ Category( "Table" ) ]
		[ DefaultValue( TableGridLineStyle.Grid ) ]
		[ Description( "The Table grid line style." ) ]
		public TableGridLineStyle TableGridLineStyle
		{
			get
			{
				return( m_StandardTableStyle.TableGridLineStyle );
			}
			set
			{
				m_StandardTableStyle.TableGridLineStyle = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the background color of a selected cell.
		/// </summary>
		[ Category( "Table" ) ]
		[ DefaultValue( typeof( Color ), "Highlight" ) ]
		[ Description( "The background color of a selection." ) ]
		public Color SelectionBackColor
		{
			get
			{
				return( m_StandardTableStyle.SelectionBackColor );
			}
			set
			{
				m_StandardTableStyle.SelectionBackColor = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the foreground color of a selected cell.
		/// </summary>
		[ Category( "Table" ) ]
		[ DefaultValue( typeof( Color ), "HighlightText" ) ]
		[ Description( "The foreground color of a selection." ) ]
		public Color SelectionForeColor
		{
			get
			{
				return( m_StandardTableStyle.SelectionForeColor );
			}
			set
			{
				m_StandardTableStyle.SelectionForeColor = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the background color of a inactive selected cell.
		/// </summary>
		[ Category( "Table" ) ]
		[ DefaultValue( typeof( Color ), "GrayText" ) ]
		[ Description( "The background color of an inactive selection." ) ]
		public Color InactiveSelectionBackColor
		{
			get
			{
				return( m_StandardTableStyle.InactiveSelectionBackColor );
			}
			set
			{
				m_StandardTableStyle.InactiveSelectionBackColor = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the foreground color of a inactive selected cell.
		/// </summary>
		[ Category( "Table" ) ]
		[ DefaultValue( typeof( Color ), "WindowText" ) ]
		[ Description( "The foreground color of an inactive selection." ) ]
		public Color InactiveSelectionForeColor
		{
			get
			{
				return( m_StandardTableStyle.InactiveSelectionForeColor );
			}
			set
			{
				m_StandardTableStyle.InactiveSelectionForeColor = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the background color of the focus cell.
		/// </summary>
		[ Category( "Table" ) ]
		[ DefaultValue( typeof( Color ), "Highlight" ) ]
		[ Description( "The background color of a focused cell." ) ]
		public Color FocusBackColor
		{
			get
			{
				return( m_StandardTableStyle.FocusBackColor );
			}
			set
			{
				m_StandardTableStyle.FocusBackColor = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the foreground color of the focus cell.
		/// </summary>
		[ Category( "Table" ) ]
		[ DefaultValue( typeof( Color ), "HighlightText" ) ]
		[ Description( "The foreground color of a focused cell." ) ]
		public Color FocusForeColor
		{
			get
			{
				return( m_StandardTableStyle.FocusForeColor );
			}
			set
			{
				m_StandardTableStyle.FocusForeColor = value;
				CheckStandardStyleUpdate();
			}
		}
		#endregion
		#region Header Display Properties:
		/// <summary>
		/// Gets/sets weather the control shall display a header row.
		/// </summary>
		[ Category( "Header" ) ]
		[ DefaultValue( true ) ]
		[ Description( "Display a header or not." ) ]
		public bool ShowHeader
		{
			get
			{
				return( m_StandardTableStyle.ShowHeader );
			}
			set
			{
				if( m_StandardTableStyle.ShowHeader != value )
				{
					m_StandardTableStyle.ShowHeader = value;
					CheckStandardStyleUpdate();
				}
			}
		}

		/// <summary>
		/// Gets/sets the height of the header row.
		/// </summary>
		[ Category( "Header" ) ]
		[ DefaultValue( 20 ) ]
		[ Description( "The height of the header row." ) ]
		public int HeaderHeight
		{
			get
			{
				return( m_StandardTableStyle.HeaderHeight );
			}
			set
			{
				// Values of zero or less are ignored, but the style is still resynced. ShowHeader
				// hides the header.
				if( value > 0 )
				{
					m_StandardTableStyle.HeaderHeight = value;
				}
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the header text font.
		/// </summary>
		[ Category( "Header" ) ]
		[ Description( "The font of the header row." ) ]
		public Font HeaderFont
		{
			get
			{
				return( m_StandardTableStyle.HeaderFont );
			}
			set
			{
				m_StandardTableStyle.HeaderFont = value;
				CheckStandardStyleUpdate();
			}
		}

		protected virtual bool ShouldSerializeHeaderFont()
		{
			// Must stay in step with ResetHeaderFont, since the designer writes the font only when
			// it differs from this default.
			return( HeaderFont.Equals( new Font( "Microsoft Sans Serif", 8 ) ) == false );
		}

		/// <summary>
		/// Resets the <c>HeaderFont</c> property to its default value.
		/// </summary>
		public void ResetHeaderFont()
		{
			HeaderFont = new Font( "Microsoft Sans Serif", 8 );
		}

		/// <summary>
		/// Gets/sets the antialias mode for the header text.
		/// </summary>
		[ Category( "Header" ) ]
		[ DefaultValue( System.Drawing.Text.TextRenderingHint.SystemDefault ) ]
		[ Description( "The antialias mode of the header text." ) ]
		public System.Drawing.Text.TextRenderingHint HeaderTextAntialias
		{
			get
			{
				return( m_StandardTableStyle.HeaderTextAntialias );
			}
			set
			{
				m_StandardTableStyle.HeaderTextAntialias = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the header text alignment.
		/// </summary>
		[ Category( "Header" ) ]
		[ DefaultValue( System.Drawing.ContentAlignment.MiddleLeft ) ]
		[ Description( "The alignment of the header text." ) ]
		public ContentAlignment HeaderAlignment
		{
			get
			{
				return( m_StandardTableStyle.HeaderAlignment );
			}
			set
			{
				m_StandardTableStyle.HeaderAlignment = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the header background color.
		/// </summary>
		[ Category( "Header" ) ]
		[ DefaultValue( typeof( Color ), "ActiveCaption" ) ]
		[ Description( "The background color of the header row." ) ]
		public Color HeaderBackColor
		{
			get
			{
				return( m_StandardTableStyle.HeaderBackColor );
			}
			set
			{
				m_StandardTableStyle.HeaderBackColor = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the header alternate background color.
		/// </summary>
		[ Category( "Header" ) ]
		[ DefaultValue( typeof( Color ), "ActiveCaption" ) ]
		[ Description( "Second background color of the header row used for gradients and highlights." ) ]
		public Color HeaderVariationBackColor
		{
			get
			{
				return( m_StandardTableStyle.HeaderVariationBackColor );
			}
			set
			{
				m_StandardTableStyle.HeaderVariationBackColor = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the header foreground color.
		/// </summary>
		[ Category( "Header" ) ]
		[ DefaultValue( typeof( Color ), "ActiveCaptionText" ) ]
		[ Description( "The foreground color of the header row." ) ]
		public Color HeaderForeColor
		{
			get
			{
				return( m_StandardTableStyle.HeaderForeColor );
			}
			set
			{
				m_StandardTableStyle.HeaderForeColor = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the header look.
		/// </summary>
		[ Category( "Header" ) ]
		[ DefaultValue( CellVisualStyle.Flat ) ]
		[ Description( "The look of the header." ) ]
		public CellVisualStyle HeaderVisualStyle
		{
			get
			{
				return( m_StandardTableStyle.HeaderVisualStyle );
			}
			set
			{
				m_StandardTableStyle.HeaderVisualStyle = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets if a grid line shall be drawn between the header cells.
		/// </summary>
		[ Category( "Header" ) ]
		[ DefaultValue( false ) ]
		[ Description( "Draw the vertical grid line also on the header." ) ]
		public bool HeaderDrawGridLine
		{
			get
			{
				return( m_StandardTableStyle.HeaderDrawGridLine );
			}
			set
			{
				m_StandardTableStyle.HeaderDrawGridLine = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the table title when using the control in ListBox mode.
		/// </summary>
		[ Category( "Header" ) ]
		[ Description( "The column header text which is displayed when in ListBoxMode." ) ]
		public string ListBoxModeDisplayName
		{
			get
			{
				return( m_ListBoxModeHeader );
			}
			set
			{
				m_ListBoxModeHeader = value;
				// Rebuilds on every assignment, even when the value is unchanged.
				InitTableScheme();
			}
		}
		#endregion
		#region Cell Display Properties:
		/// <summary>
		/// Gets/sets the data cell height.
		/// </summary>
		[ Category( "Cell" ) ]
		[ DefaultValue( 16 ) ]
		[ Description( "The height of a data cell." ) ]
		public int CellHeight
		{
			get
			{
				return( m_StandardTableStyle.CellHeight );
			}
			set
			{
				// Values of zero or less are ignored, but the style is still resynced.
				if( value > 0 )
				{
					m_StandardTableStyle.CellHeight = value;
				}
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the data cell font.
		/// </summary>
		[ Category( "Cell" ) ]
		[ RefreshProperties( RefreshProperties.All ) ]
		[ Description( "The font of a data cell." ) ]
		public Font CellFont
		{
			get
			{
				return( m_StandardTableStyle.CellFont );
			}
			set
			{
				m_StandardTableStyle.CellFont = value;
				CheckStandardStyleUpdate();
			}
		}

		protected virtual bool ShouldSerializeCellFont()
		{
			// Must stay in step with ResetCellFont, since the designer writes the font only when
			// it differs from this default.
			return( CellFont.Equals( new Font( "Microsoft Sans Serif", 8 ) ) == false );
		}

		/// <summary>
		/// Resets the <c>CellFont</c> property to its default value.
		/// </summary>
		public void ResetCellFont()
		{
			CellFont = new Font( "Microsoft Sans Serif", 8 );
		}

		/// <summary>
		/// Gets/sets the antialias mode of the cell text.
		/// </summary>
		[ Category( "Cell" ) ]
		[ DefaultValue( System.Drawing.Text.TextRenderingHint.SystemDefault ) ]
		[ Description( "The antialias mode of the cell text." ) ]
		public System.Drawing.Text.TextRenderingHint CellTextAntialias
		{
			get
			{
				return( m_StandardTableStyle.CellTextAntialias );
			}
			set
			{
				m_StandardTableStyle.CellTextAntialias = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the background color of a data cell.
		/// </summary>
		[ Category( "Cell" ) ]
		[ DefaultValue( typeof( Color ), "Window" ) ]
		[ Description( "The background color of a data cell." ) ]
		public Color CellBackColor
		{
			get
			{
				return( m_StandardTableStyle.CellBackColor );
			}
			set
			{
				m_StandardTableStyle.CellBackColor = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the background color of a alternating row of a  data cell.
		/// </summary>
		[ Category( "Cell" ) ]
		[ DefaultValue( typeof( Color ), "Window" ) ]
		[ Description( "The background color a of alternating row of a data cell." ) ]
		public Color CellAlternatingBackColor
		{
			get
			{
				return( m_StandardTableStyle.CellAlternatingBackColor );
			}
			set
			{
				m_StandardTableStyle.CellAlternatingBackColor = value;
				CheckStandardStyleUpdate();
			}
		}

		/// <summary>
		/// Gets/sets the foreground color of a data cell.
		/// </summary>
		[ Category( "Cell" ) ]
		[ DefaultValue( typeof( Color ), "WindowText" ) ]
		[ Description( "The foreground color of a data cell." ) ]
		public Color CellForeColor
		{
			get
			{
				return( m_StandardTableStyle.CellForeColor );
			}
			set
			{
				m_StandardTableStyle.CellForeColor = value;
				CheckStandardStyleUpdate();
			}
		}
		#endregion

		#region Style Properties:
		/// <summary>
		/// Returns the current visual style.
		/// </summary>
		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		protected TableStyle CurrentTableStyle
		{
			get
			{
				return( m_CurrentTableStyle );
			}
		}

		/// <summary>
		/// Ruturns the standard visual style.
		/// </summary>
		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		protected TableStyle StandardTableStyle
		{
			get
			{
				return( m_StandardTableStyle );
			}
		}
		#endregion

		#region DataSource Properties:
		/// <summary>
		/// Retrieves the IList interface for the current list.
		/// </summary>
		protected IList List
		{
			get
			{
				// A source holding several lists yields null here, matching what the DataSource
				// setter rejects.
				IListSource src = DataSource as IListSource;
				if( src != null )
				{
					if( src.ContainsListCollection == true )
					{
						return( null );
					}
					return( src.GetList() );
				}
				return( DataSource as IList );
			}
		}

		/// <summary>
		/// Retrievs the <c>IBindingList</c> interface for the current list.
		/// </summary>
		private IBindingList BindingList
		{
			get
			{
				IListSource src = DataSource as IListSource;
				if( src != null )
				{
					if( src.ContainsListCollection == true )
					{
						return( null );
					}
					return( src.GetList() as IBindingList );
				}
				return( DataSource as IBindingList );
			}
		}
		#endregion

		#region Private Display Handling:
		/// <summary>
		/// Event is fired when the windows Forms directory services changes the binding context (after DataSource is set).
		/// </summary>
		protected override void OnBindingContextChanged(EventArgs e)
		{
			// A new binding context hands out a different manager for the same source, so the
			// handler moves from the old manager to the new one.
			DisconnectCurrencyMgr();
			base.OnBindingContextChanged(e);
			ConnectCurrencyMgr();
		}

		/// <summary>
		/// Connects to CurrencyManager.
		/// </summary>
		private void ConnectCurrencyMgr()
		{
			// Nothing is connected until a binding context exists; OnBindingContextChanged
			// connects again later.
			if( BindingContext != null )
			{
				if( List != null )
				{
					// The manager is keyed by DataSource, not by the inner list, so other controls
					// bound to the same source share this position.
					m_CurrencyManager = (System.Windows.Forms.CurrencyManager)BindingContext[DataSource];
					if( m_CurrencyManager != null )
					{
						m_CurrencyManager.PositionChanged += new EventHandler(PositionChanged);
						SyncPosition();
					}
				}
			}
		}

		/// <summary>
		/// Disconnects from CurrencyManager.
		/// </summary>
		private void DisconnectCurrencyMgr()
		{
			if( m_CurrencyManager != null )
			{
				m_CurrencyManager.PositionChanged -= new EventHandler(PositionChanged);
				m_CurrencyManager = null;
			}
		}

		/// <summary>
		/// Gets called when CurrencyManager position changed.
		/// </summary>
		private void PositionChanged(object sender, EventArgs e)
		{
			if( InvokeRequired == true )
			{
				EventHandler Handler = new EventHandler(PositionChanged);
				BeginInvoke(Handler, new object[]{sender, e});
			}
			else
			{
				SyncPosition();
			}
		}

		/// <summary>
		/// Synchronizes the tableview with the currencymanager.
		/// </summary>
		private void SyncPosition()
		{
			if( m_CurrencyManager != null )
			{
				// Set cursor position:
				//--------------------------------
				int CMPos = m_CurrencyManager.Position;
				// Position is -1 when the manager has no current item, for example on an empty
				// list; the focus is then left unchanged.
				if( CMPos == -1 )
				{
					// Nothing to do!
					return;
				}

				Position FocusPos = FocusCellPosition;
				if( FocusPos.Row != CMPos )
				{
					// Int32.MinValue means no column has focus yet. The row is then focused in the
					// first column, or not at all when there are no columns.
					if( FocusCellPosition.Column != Int32.MinValue )
					{
						SetFocusCell( new Position( CMPos, FocusCellPosition.Column ), true );
					}
					else
					{
						if( Columns.Count > 0 )
						{
							SetFocusCell( new Position( CMPos, 0 ), true );
						}
					}
				}
			}
		}

		/// <summary>
		/// Event is fired when table wants to set the focus cell.
		/// </summary>
		protected override void OnCellGotFocus(PositionEventArgs e)
		{
			base.OnCellGotFocus( e );

			int Row = e.Position.Row;
			// Int32.MinValue marks a focus without a row; the currency manager is left where it
			// is.
			if( Row == Int32.MinValue )
			{
				return;
			}

			// The inequality test stops a feedback loop. Setting Position raises PositionChanged,
			// and SyncPosition then finds the focus row already equal and does nothing.
			if( ( m_CurrencyManager != null ) && ( m_CurrencyManager.Position != Row ) )
			{
				m_CurrencyManager.Position = Row;
			}
		}

		/// <summary>
		/// Connects the to binding list event ( <c>List as IBindingList</c> ).
		/// </summary>
		private void ConnectBindingListEvent()
		{
			// Subscribing and unsubscribing both go through List. With an IListSource, detaching
			// only works if GetList returns the same list instance on every call.
			IBindingList BindingList = List as IBindingList;
			if( BindingList != null )
			{
				BindingList.ListChanged += new ListChangedEventHandler( OnListChanged );
			}
		}

		/// <summary>
		/// Disconnects the to binding list event ( <c>List as IBindingList</c> ).
		/// </summary>
		private void DisconnectBindingListEvent()
		{
			IBindingList BindingList = List as IBindingList;
			if( BindingList != null )
			{
				BindingList.ListChanged -= new ListChangedEventHandler( OnListChanged );
			}
		}

		/// <summary>
		/// Gets called when BindingList changes.
		/// </summary>
		protected virtual void OnListChanged(object sender, ListChangedEventArgs e)
		{
			// Changes may be raised off the UI thread. The call is queued with BeginInvoke and the
			// handler runs again on the UI thread, so it returns before the update happens.
			// Because the queued call runs later, the sender check below drops events from a list
			// that is no longer the current one.
			if( InvokeRequired == true )
			{
				ListChangedEventHandler Handler = new ListChangedEventHandler(OnListChanged);
				BeginInvoke(Handler, new object[]{sender, e});
			}
			else
			{
				// Test sender:
				//-----------------------------
				if( ( sender != null ) && ( sender == List ) )
				{
					// Selective update of tableview:
					//--------------------------------
					switch( e.ListChangedType )
					{
						case ListChangedType.ItemMoved:
						case ListChangedType.ItemChanged:
						{
							// The row and column sets are unchanged, so only a repaint is needed.
							InvalidateDataRows();
						}
						break;

						case ListChangedType.ItemAdded:
						case ListChangedType.ItemDeleted:
						{
							// Columns are kept; only the row count follows the list.
							RowCount = List.Count;
							AutoSizeDisplayColumns();
						}
						break;

						case ListChangedType.Reset:
						case ListChangedType.PropertyDescriptorAdded:
						case ListChangedType.PropertyDescriptorDeleted:
						case ListChangedType.PropertyDescriptorChanged:
						{
							// A reset or a change of properties can change the columns, so the
							// whole scheme is rebuilt. This also clears focus and selection.
							InitTableScheme();
							AutoSizeDisplayColumns();
						}
						break;
					}

					// Synchronize sorting:
					//--------------------------------
					SyncSorting();
				}
			}
		}
		#endregion

		#region Style Handling and Initialization:
		/// <summary>
		/// Updates the table scheme when a style property of the standard table style has been changed.
		/// </summary>
		protected void CheckStandardStyleUpdate()
		{
			// Between BeginInit and EndInit nothing syncs; the rebuild in EndInit does it.
			if( IsInit == false )
			{
				// This syncs the current style, which may be a mapped style. Changes to the
				// standard style then show only if that style has UseDefaultTableStyle set.
				SyncTableStyle( CurrentTableStyle );
			}
		}

		/// <summary>
		/// Updates the table visual scheme based no a 'TableStyle'.
		/// </summary>
		protected void SyncTableStyle( TableStyle Style )
		{
			// Set current style:
			//--------------------------------
			TableStyle CurrStyle = Style;
			// A style with UseDefaultTableStyle takes its values from the standard style, but
			// header visibility is still read from the passed style below.
			if( Style.UseDefaultTableStyle == true )
			{
				CurrStyle = StandardTableStyle;
			}

			// Synchronize cells with style:
			//-------------------------------------
			if( m_HeaderCells != null )
			{
				foreach( ICell HeaderCell in m_HeaderCells )
				{
					SyncHeaderCellWithTableStyle( HeaderCell, CurrStyle );
				}
			}
			SyncHeaderCellWithTableStyle( m_HeaderFillCell, CurrStyle );

			if( m_DataCells != null )
			{
				foreach( ICell DataCell in m_DataCells )
				{
					SyncDataCellWithTableStyle( DataCell, CurrStyle );
				}
			}
			SyncDataCellWithTableStyle( m_DataFillCell, CurrStyle );

			// Set table view:
			//--------------------------------
			if( Style.ShowHeader == true )
			{
				CurrentHeaderHeight = CurrStyle.HeaderHeight;
			}
			else
			{
				// A hidden header is represented by a height of 0.
				CurrentHeaderHeight = 0;
			}
			CurrentCellHeight = CurrStyle.CellHeight;
			CurrentTableGridLineColor = CurrStyle.TableGridLineColor;
			CurrentTableGridLineStyle = CurrStyle.TableGridLineStyle;
			CurrentDrawHeaderGridLine = CurrStyle.HeaderDrawGridLine;
		}

		/// <summary>
		/// Synchronizes a header cell with the given 'TableStyle'.
		/// </summary>
		/// <param name="HeaderCell">The header cell to be synchronized.</param>
		/// <param name="Style">The table style.</param>
		protected void SyncHeaderCellWithTableStyle( ICell HeaderCell, TableStyle Style )
		{
			// Get cell visual:
			//--------------------------------
			if( ( HeaderCell == null ) || ( HeaderCell.Visual == null ) )
			{
				return;
			}
			IVisual Visual = HeaderCell.Visual;

			// Set visual appearance:
			//--------------------------------
			Visual.BackColor = Style.HeaderBackColor;
			Visual.AlternateBackColor = Style.HeaderVariationBackColor;
			Visual.ForeColor = Style.HeaderForeColor;
			Visual.Style = Style.HeaderVisualStyle;
			Visual.TextAlignment = Style.HeaderAlignment;
			Visual.Font = Style.HeaderFont;
			Visual.TextAntialias = Style.HeaderTextAntialias;
		}

		/// <summary>
		/// Synchronizes a data cell with the given 'TableStyle'.
		/// </summary>
		/// <param name="DataCell">The data cell to be synchronized.</param>
		/// <param name="Style">The table style.</param>
		protected void SyncDataCellWithTableStyle( ICell DataCell, TableStyle Style )
		{
			// Get cell visual:
			//--------------------------------
			if( ( DataCell == null ) || ( DataCell.Visual == null ) )
			{
				return;
			}
			IVisual Visual = DataCell.Visual;

			// Set visual appearance:
			//--------------------------------
			Visual.BackColor = Style.CellBackColor;
			Visual.AlternateBackColor = Style.CellAlternatingBackColor;
			Visual.ForeColor = Style.CellForeColor;
			// Data cells are always drawn flat; only the header uses the configured visual style.
			Visual.Style = CellVisualStyle.Flat;
			Visual.Font = Style.CellFont;
			Visual.TextAntialias = Style.CellTextAntialias;

			VisualBase Visual2 = Visual as VisualBase;
			// Focus and selection colors reach only visuals derived from VisualBase.
			if( Visual2 != null )
			{
				Visual2.FocusBackColor = Style.FocusBackColor;
				Visual2.FocusForeColor = Style.FocusForeColor;
				Visual2.SelectionBackColor = Style.SelectionBackColor;
				Visual2.InactiveSelectionBackColor = Style.InactiveSelectionBackColor;
				Visual2.SelectionForeColor = Style.SelectionForeColor;
				Visual2.InactiveSelectionForeColor = Style.InactiveSelectionForeColor;
			}
		}
		#endregion

		#region Private Table Scheme Initialization:
		/// <summary>
		/// Initializes table scheme.
		/// </summary>
		protected virtual void InitTableScheme()
		{
			// Check if inside of initializing:
			//--------------------------------
			if( IsInit == true )
			{
				return;
			}

			// Set base control scheme:
			//--------------------------------
			SuspendLayout();

			// The column layout of the table being left is remembered under its old name before
			// the columns are cleared; after this point that name is gone.
			RememberListSetting( m_CurrentTableName, Columns );
			// An open edit is dropped before its cells and columns are removed.
			CancelEdit();
			RowCount = 0;
			SetFocusCell( Position.Empty );
			Selection.Clear();
			m_CurrentTableName = null;
			m_HeaderCells = null;
			m_DataCells = null;
			Columns.Clear();

			// Get Style and Data List:
			//--------------------------------
			IList List = this.List;
			IBindingList BindingList = List as IBindingList;
			TableStyle CurrentStyle = null;
			// This shadows the AllowSorting property. It ends up true only when the bound list
			// supports sorting and m_AllowSorting is set.
			bool AllowSorting = false;

			// Arraylists for cell creation:
			//--------------------------------
			ArrayList ColList = new ArrayList();
			ArrayList HeaderList = new ArrayList();
			ArrayList CellList = new ArrayList();

			// Test for ListBoxMode:
			//********************************
			if( UseListBoxMode == true )
			{
				// Create columns:
				//--------------------------------
				// Header:
				ICell HeaderCell = new HeaderCell( m_ListBoxModeHeader, false );
				HeaderCell.BindToView( this );
				HeaderList.Add( HeaderCell );

				// Data:
				ICell DataCell = new DbTextCell( List, null );
				DataCell.BindToView( this );
				CellList.Add( DataCell );

				// Column info:
				ColumnInfo Column = new ColumnInfo( this );
				// The width of 50 is only a starting point; HeaderAndCell autosizing then fits
				// header and content.
				Column.MinWidth = 50;
				Column.Width = 50;
				Column.Moveable = false;
				Column.Hideable = false;
				Column.Resizeable = false;
				Column.Sortable = false;
				Column.AutoSizeMode = TableView.AutoSizeMode.HeaderAndCell;
				ColList.Add( Column );
			}
			// Normal Handling:
			//********************************
			else
			{
				// Get property descriptors and table style if data source is valid:
				//-----------------------------------------------------------------
				PropertyDescriptorCollection PropertyDescriptors = null;
				if( List != null )
				{
					if( BindingList != null )
					{
						AllowSorting = BindingList.SupportsSorting;
					}

					ITypedList TypedList = List as ITypedList;
					if( TypedList != null )
					{
						PropertyDescriptors = TypedList.GetItemProperties(null);
						m_CurrentTableName = TypedList.GetListName(null);
					}
					else
					{
						if( List.Count > 0 )
						{
							// Without an ITypedList the columns come from the first item's type.
							// If the first item is of type A and later items derive from it, only
							// A's properties are shown. An empty list yields no columns at all.
							m_CurrentTableName = List[0].GetType().FullName;
							PropertyDescriptors = TypeDescriptor.GetProperties( List[0].GetType() );
						}
					}

					if( m_CurrentTableName != null )
					{
						foreach( TableStyle Style in TableStyles )
						{
							if( Style.MappingName != null )
							{
								// CompareTo is culture-sensitive and case-sensitive; the first
								// style whose MappingName matches wins.
								if( Style.MappingName.CompareTo( m_CurrentTableName ) == 0 )
								{
									CurrentStyle = Style;
									break;
								}
							}
						}
					}
				}

				// Break if property descriptors are not available:
				//--------------------------------
				if( ( DesignMode == false ) && ( PropertyDescriptors == null ) )
				{
					// At run time, a source without property descriptors leaves the table with no
					// columns. The previous current style stays in force, and no list settings are
					// restored.
					ResumeLayout();
					return;
				}

				// Create table columns:
				//--------------------------------
				AllowSorting &= ( m_AllowSorting == true );

				// Test for existing style (styled table):
				//--------------------------------
				if( PropertyDescriptors != null )
				{
					if( CurrentStyle != null )
					{
						// Column order follows the style's ColumnStyles order. Properties without
						// a column style get no column.
						foreach( GalrozaColumnStyle CurrentColStyle in CurrentStyle.ColumnStyles )
						{
							string Name = CurrentColStyle.MappingName;

							if( Name != null )
							{
								// Get property descriptor if exists:
								//--------------------------------
								ColumnCreatingEventArgs Args = null;
								PropertyDescriptor CurrDesc = null;

								foreach( PropertyDescriptor Desc in PropertyDescriptors )
								{
									if( Name.CompareTo( Desc.Name ) == 0 )
									{
										Args = new ColumnCreatingEventArgs( Desc.Name, Desc, List, CurrentColStyle );
										CurrDesc = Desc;
										break;
									}
								}

								// Receive column configuration
								//--------------------------------
								if( Args == null )
								{
									// Create artificial ColumnCreatingEventArgs instance:
									//--------------------------------
									Args = new ColumnCreatingEventArgs( Name, null, List, CurrentColStyle );
								}
								// A style whose MappingName matches no property still reaches the
								// handler, with a null descriptor, so a handler can supply cells
								// for such a column.
								OnColumnCreating( Args );

								// Test if column creation was skipped:
								//--------------------------------
								if( Args.CreatingFlag == ColumnCreatingEventArgs.CreatingFlags.Skip )
								{
									// Proceed with next Style:
									continue;
								}

								// Create (default) header, data and column info if NOT initialized by custom handler:
								//--------------------------------
								if( Args.CreatingFlag == ColumnCreatingEventArgs.CreatingFlags.Default )
								{
									// With the default flag an unlinked style produces nothing.
									// Only a handler that changes the flag and fills in the cells
									// gets such a column.
									if( CurrDesc == null )
									{
										// Process unlinked style:
										continue;
									}

									if( CurrentColStyle.UseListDisplayName == true )
									{
										Args.HeaderCell = new HeaderCell( CurrDesc.DisplayName, AllowSorting );
									}
									else
									{
										Args.HeaderCell = new HeaderCell( CurrentColStyle.DisplayName, AllowSorting );
									}
									Args.DataCell = CreateCell( List, CurrDesc, CurrentColStyle );
									ColumnInfo ColInfo = new ColumnInfo( this );
									ColInfo.Width = CurrentColStyle.Width;
									ColInfo.MinWidth = CurrentColStyle.MinWidth;
									ColInfo.Hideable = CurrentColStyle.IsHideable;
									ColInfo.Moveable = CurrentColStyle.IsMoveable;
									ColInfo.Resizeable = CurrentColStyle.IsResizeable;
									ColInfo.AutoSizeMode = CurrentColStyle.AutoSizeMode;
									ColInfo.Visible = CurrentColStyle.Visible;
									Args.ColumnInfo = ColInfo;
								}

								// Register event arguments:
								//--------------------------------
								if ( ( Args.HeaderCell != null ) || ( HeaderHeight == 0 ) )
								{
									// A column needs both a data cell and column info. The header
									// cell may be missing only while HeaderHeight, read from the
									// standard style, is 0.
									if( ( Args.DataCell != null ) && (Args.ColumnInfo != null ) )
									{
										// Fire column created event:
										ColumnCreatedEventArgs CreatedArgs = new ColumnCreatedEventArgs( Args );
										OnColumnCreated( CreatedArgs );

										// The mapped style can only narrow the edit flag set by
										// the descriptor or the handler, never widen it.
										CreatedArgs.DataCell.EnableEdit &= CurrentStyle.AllowEdit;
										CreatedArgs.ColumnInfo.TableView = this;
										// ID is the style's mapping name;
										// GetColumnIndexFromMappingName looks columns up by it.
										CreatedArgs.ColumnInfo.ID = Name;
										// PrivateTag carries the descriptor used for sorting. It
										// is null for an unlinked style, so such a column is
										// neither sorted nor matched by SyncSorting.
										CreatedArgs.ColumnInfo.PrivateTag = CreatedArgs.PropertyDescriptor;

										if( CreatedArgs.HeaderCell != null )
										{
											CreatedArgs.HeaderCell.BindToView( this );
											HeaderList.Add( CreatedArgs.HeaderCell );
										}
										CreatedArgs.DataCell.BindToView( this );
										CellList.Add( CreatedArgs.DataCell );
										ColList.Add( CreatedArgs.ColumnInfo );
									}
								}
							}
						}
					}
					// Non-styled table:
					//-------------------------------- 
					else
					{
						foreach( PropertyDescriptor Desc in PropertyDescriptors )
						{
							// Create column configuration artifically:
							//--------------------------------
							ColumnCreatingEventArgs Args = new ColumnCreatingEventArgs( Desc.Name, Desc, List, null );
							OnColumnCreating( Args );

							// Test if column creation was skipped:
							//--------------------------------
							if( Args.CreatingFlag == ColumnCreatingEventArgs.CreatingFlags.Skip )
							{
								// Proceed with next Style:
								continue;
							}

							// Create (default) header, data and column info if NOT initialized by custom handler:
							//--------------------------------
							if( Args.CreatingFlag == ColumnCreatingEventArgs.CreatingFlags.Default )
							{
								Args.HeaderCell = new HeaderCell( Desc.DisplayName, AllowSorting );
								ICell CurrCell  = CreateCell( List, Desc, null );
								// Numbers are right-aligned and everything else left-aligned,
								// since CreateCell sets no alignment when no column style is
								// given.
								if( TypeHelper.IsNumericType( Desc.PropertyType ) == true )
								{
									CurrCell.Visual.TextAlignment = ContentAlignment.MiddleRight;
								}
								else
								{
									CurrCell.Visual.TextAlignment = ContentAlignment.MiddleLeft;
								}
								Args.DataCell = CurrCell;
								ColumnInfo ColInfo = new ColumnInfo( this );
								// Unstyled columns start 150 wide with autosizing off.
								ColInfo.Width = 150;
								ColInfo.AutoSizeMode = TableView.AutoSizeMode.Off;
								Args.ColumnInfo = ColInfo;
							}

							// Register event arguments:
							//--------------------------------
							if ( ( Args.HeaderCell != null ) || ( HeaderHeight == 0 ) )
							{
								if( ( Args.DataCell != null ) && (Args.ColumnInfo != null ) )
								{
									// Fire column created event:
									ColumnCreatedEventArgs CreatedArgs = new ColumnCreatedEventArgs( Args );
									OnColumnCreated( CreatedArgs );

									// Here the standard style's AllowEdit narrows the edit flag.
									CreatedArgs.DataCell.EnableEdit &= AllowEdit;
									CreatedArgs.ColumnInfo.TableView = this;
									CreatedArgs.ColumnInfo.ID = CreatedArgs.PropertyDescriptor.Name;
									CreatedArgs.ColumnInfo.PrivateTag = CreatedArgs.PropertyDescriptor;

									if( CreatedArgs.HeaderCell != null )
									{
										CreatedArgs.HeaderCell.BindToView( this );
										HeaderList.Add( CreatedArgs.HeaderCell );
									}
									CreatedArgs.DataCell.BindToView( this );
									CellList.Add( CreatedArgs.DataCell );
									ColList.Add( CreatedArgs.ColumnInfo );
								}
							}
						}
					}
				}
				// Create default column rendering if there's no datasource:
				//--------------------------------
				else
				{
					// Without data a placeholder header is still shown; no data cell is created
					// for it.
					ICell HeaderCell = new HeaderCell( "Column 0" );
					HeaderCell.BindToView( this );
					HeaderList.Add( HeaderCell );

					ColumnInfo Column = new ColumnInfo( this );
					Column.Width = 150;
					ColList.Add( Column );
				}
			}
			// Synchronize columns:
			//--------------------------------
			m_HeaderCells = (ICell[])HeaderList.ToArray( typeof( ICell ) );	
			// The cell arrays must be in place before SyncTableStyle below, which styles only the
			// cells found in them.
			m_DataCells = (ICell[])CellList.ToArray( typeof( ICell ) );
			Columns.Insert( 0, (ColumnInfo[])ColList.ToArray( typeof( ColumnInfo ) ) );

			// Synchronize current table rendering:
			//--------------------------------
			if( CurrentStyle != null )
			{
				// A mapped table style replaces the standard style for display until the next
				// rebuild.
				m_CurrentTableStyle = CurrentStyle;
			}
			else
			{
				m_CurrentTableStyle = m_StandardTableStyle;
			}
			// Styling runs on the new cells. The saved layout for the new table name is restored
			// only afterwards, once the columns exist.
			SyncTableStyle( CurrentTableStyle );

			// Restore columns if possible:
			//--------------------------------
			RestoreListSetting( m_CurrentTableName, Columns );

			// Synchronize TableView with the binding list:
			//--------------------------------
			SyncPosition();

			// Synchronize sorting:
			//--------------------------------
			SyncSorting();

			// Commit column data:
			//--------------------------------
			RowCount = (List != null) ? List.Count : 0;
			// RowCount is set last, after columns and styles, so autosizing measures the final
			// cells.
			AutoSizeDisplayColumns();
			ResumeLayout();
		}

		/// <summary>
		/// Synchronizes the headers when sorting has changed (edited on foreign code/editors).
		/// </summary>
		protected void SyncSorting()
		{
			// -1 means no sort column. While the list is unsorted, the direction falls back to
			// Ascending.
			int  NewSortColumn    = -1;
			ListSortDirection NewSortDirection = ListSortDirection.Ascending;

			IBindingList BindingList = this.BindingList;
			if( ( BindingList != null ) && ( BindingList.IsSorted == true ) )
			{
				NewSortDirection = BindingList.SortDirection;

				PropertyDescriptor Prop = BindingList.SortProperty;
				if( Prop != null )
				{
					foreach( ColumnInfo Column in Columns )
					{
						PropertyDescriptor ColDesc = Column.PrivateTag as PropertyDescriptor;
						if( ColDesc != null )
						{
							// Columns are matched by descriptor name; if several columns share a
							// property, the last one wins.
							if( ColDesc.Name == Prop.Name )
							{
								NewSortColumn = Column.Index;
							}
						}
					}
				}
			}

			// The header is repainted only when the column or the direction actually changed.
			if( ( m_SortingColumn != NewSortColumn ) || ( m_SortDirection != NewSortDirection ) )
			{
				m_SortingColumn   = NewSortColumn;
				m_SortDirection = NewSortDirection;
				InvalidateHeader();
			}
		}

		/// <summary>
		/// Creates a valid cell from a list/descriptor element.
		/// </summary>
		/// <param name="List">The source list.</param>
		/// <param name="Desc">The source descriptor.</param>
		/// <param name="Style">The source style.</param>
		/// <returns>The new cell.</returns>
		protected virtual ICell CreateCell( IList List, PropertyDescriptor Desc, GalrozaColumnStyle Style )
		{
			ICell Cell = null;
			// The property type must match exactly. A bool? or a Bitmap property falls through to
			// a text cell.
			if( Desc.PropertyType == typeof( bool ) )
			{
				Cell = new DbCheckBoxCell( List, Desc );
			}
			else if( Desc.PropertyType == typeof( Image ) )
			{
				Cell = new DbImageCell( List, Desc );
				if( Style != null )
				{
					Cell.Visual.ImageAlignment = Style.CellAlignment;
				}
			}
			else
			{
				Cell = new DbTextCell( List, Desc );
				if( Style != null )
				{
					Cell.Visual.TextAlignment = Style.CellAlignment;
					// The format applies only to text cells; checkbox and image cells ignore the
					// style's format.
					Cell.Data.Format = Style.Format;
				}
			}

			if( Cell != null )
			{
				IData Data = Cell.Data;
				if( Data != null )
				{
					// Read-only properties start non-editable, and the table style can narrow this
					// further in InitTableScheme.
					Data.EnableEdit = ( Desc.IsReadOnly == false );
				}
			}
			return( Cell );
		}
		#endregion

		#region Keyboard handling:
		protected override void OnKeyPress(PositionKeyPressCancelEventArgs e)
		{
			// Call base method:
			//--------------------------------
			base.OnKeyPress (e);
			// Characters below 32 are control keys such as Backspace, Tab, Enter and Escape; they
			// never start a search.
			if( ( m_AllowKeyTypingSelection == false ) || ( e.KeyPressEventArgs.KeyChar < 32 ) )
			{
				return;
			}

			// Handle key typing selection:
			//--------------------------------
			if( m_KeyTypingTimeout < DateTime.Now )
			{
				// A pause longer than 500 ms starts a new prefix, while quicker keys extend it.
				// Typing "m" then "a" quickly searches for "ma".
				m_KeyTypingText = e.KeyPressEventArgs.KeyChar.ToString().ToLower();
			}
			else
			{
				m_KeyTypingText += e.KeyPressEventArgs.KeyChar.ToString().ToLower();
			}
			// The deadline is renewed on every key, even when no list is bound.
			m_KeyTypingTimeout = DateTime.Now.AddMilliseconds( 500 );

			// Get data column:
			//--------------------------------
			if( List == null )
			{
				return;
			}
			// The search column is the sort column, else the focus column, else column 0.
			int Column = 0;
			if( m_SortingColumn >= 0 )
			{
				Column = m_SortingColumn;
			}
			else
			{
				if( FocusCellPosition.Column >= 0 )
				{
					Column = FocusCellPosition.Column;
				}
			}

			// Receive item count:
			//--------------------------------
			int ItemCount = List.Count;
			// The search starts below the focused row. With no focus (-1, or Int32.MinValue, where
			// adding 1 stays negative) it starts at row 0.
			int StartPos = FocusRow + 1;
			if( ( StartPos < 0 ) || ( StartPos > ItemCount ) )
			{
				StartPos = 0;
			}

			// Search applicable list entry:
			//--------------------------------
			for( int Row = StartPos; Row < ItemCount; Row++ )
			{
				if( HandleTypingCell( Row, Column ) == true )
				{
					return;
				}
			}

			// Search applicable list entry (wrap around):
			//--------------------------------
			for( int Row = 0; Row < StartPos; Row++ )
			{
				// The wrap pass ends at StartPos, so the focused row itself is checked last. With
				// focus on row 3 of 10, the order is rows 4 to 9, then 0 to 3.
				if( HandleTypingCell( Row, Column ) == true )
				{
					return;
				}
			}
		}

		private bool HandleTypingCell( int Row, int Column )
		{
			// Receive current cell:
			//--------------------------------
			ICell Cell = GetCell( Row, Column );
			// Data cells are per column and shared by all rows; the row is supplied through the
			// position.
			if( Cell == null )
			{
				return( false );
			}
			string DisplayText = Cell.GetDisplayText( new Position( Row, Column ) );
			if( DisplayText == null )
			{
				return( false );
			}
			// Both sides are lower-cased with the current culture before the prefix test.
			DisplayText = DisplayText.ToLower();
			if( DisplayText.StartsWith( m_KeyTypingText ) == true )
			{
				SetFocusCell( new Position( Row, Column ) );
				// After focusing, the row is scrolled into view.
				ShowCell( DisplayPositionFromPosition( FocusCellPosition) );
				return( true );
			}
			return( false );
		}
		#endregion

		#region Event Firing:
		protected virtual void OnColumnCreating( ColumnCreatingEventArgs Args )
		{
			if( ColumnCreating != null )
			{
				ColumnCreating( this, Args );
			}
		}

		protected virtual void OnColumnCreated( ColumnCreatedEventArgs Args )
		{
			if( ColumnCreated != null )
			{
				ColumnCreated( this, Args );
			}
		}
		#endregion

		#region Table Sorting:
		/// <summary>
		/// Will be called when the user changes the sorting of the rows. Reimplement and call base.
		/// </summary>
		protected override void OnSortingChanged(SortingEventArgs e)
		{
			// Use binding list api if available:
			//--------------------------------
			IBindingList BindingList = List as IBindingList;
			if( BindingList != null )
			{
				// Sort else branch:
				//--------------------------------
				if( ( e.Column >= 0 ) && ( e.Column < Columns.Count ) )
				{
					ColumnInfo Column = Columns[e.Column];
					PropertyDescriptor ColDesc = Column.PrivateTag as PropertyDescriptor;
					// A column without a descriptor, such as one from an unlinked style, leaves
					// the order unchanged.
					if( ColDesc != null )
					{
						BindingList.ApplySort( ColDesc, e.SortDirection );
					}
				}
				// Unsort all rows:
				//--------------------------------
				else
				{
					// Any column index outside Columns, such as -1, removes the sort.
					BindingList.RemoveSort();
				}
			}

			// Invalidate view (fire event):
			//--------------------------------
			base.OnSortingChanged (e);
		}
		#endregion

		#region Table Settings:
		/// <summary>
		/// Returns a string containing all settings.
		/// </summary>
		/// <returns>The string data to be stored in a profile.</returns>
		public override string GetSettings()
		{
			// The current table's column layout is recorded first, so it is part of the returned
			// string.
			RememberListSetting( m_CurrentTableName, Columns );

			return( base.GetSettings() );
		}

		/// <summary>
		/// Restores a given string containing settings.
		/// </summary>
		/// <param name="Settings">The string data received from a profile.</param>
		public override void RestoreSettings(string Settings)
		{
			base.RestoreSettings( Settings );
			// Base settings come first, then the column layout for the currently bound table.
			RestoreListSetting( m_CurrentTableName, Columns );
		}

		/// <summary>
		/// Loads the settings named by the user.
		/// </summary>
		private void AutoLoadSettings()
		{
			string SectionName = null;
			string EntryName = null;
			GetAutoSettingsNames( out SectionName, out EntryName );

			if( ( SectionName == null ) || ( EntryName == null ) )
			{
				return;
			}
			
			// A missing entry hands null to RestoreSettings.
			RestoreSettings( ((IReadOnlyProfile)UserSettings.Global).GetValue( SectionName, EntryName, (string)null ) );
		}

		/// <summary>
		/// Saves the table settings from code where the component is located.
		/// </summary>
		private void AutoSaveSettings()
		{
			string SectionName = null;
			string EntryName = null;
			GetAutoSettingsNames( out SectionName, out EntryName );

			if( ( SectionName == null ) || ( EntryName == null ) )
			{
				return;
			}
			
			UserSettings.Global.SetValue( SectionName, EntryName, GetSettings() );
		}

		private void GetAutoSettingsNames( out string SectionName, out string EntryName )
		{
			// Init parameters:
			//--------------------------------
			SectionName = null;
			EntryName = null;

			// Test for settings name:
			//--------------------------------
			if( ( m_AutomaticSettingsName == null ) || ( m_AutomaticSettingsName.Length == 0 ) )
			{
				// A null or empty name disables automatic settings.
				return;
			}

			// Set defaults:
			//--------------------------------
			SectionName = this.GetType().Name;
			EntryName = m_AutomaticSettingsName;

			// Guess if we got settings schema Section.Name
			//--------------------------------
			int Pos = m_AutomaticSettingsName.LastIndexOf( (string)"." );
			// The split is at the last dot, and a dot at position 0 does not count.
			// "Orders.Grid.Main" gives section "Orders.Grid" and entry "Main". "Main" and ".Main"
			// keep the whole text as the entry, under a section named after the runtime type.
			if( Pos > 0 )
			{
				SectionName = m_AutomaticSettingsName.Substring( 0, Pos );
				EntryName = m_AutomaticSettingsName.Substring( Pos + 1, m_AutomaticSettingsName.Length - Pos - 1 );
			}
		}
		#endregion

		#region Event Handling:
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			if( Visible == true )
			{
				// FindForm returns null when the control is not placed on a form; then nothing is
				// saved on close.
				Form MyForm = FindForm();
				if( MyForm != null )
				{
					MyForm.Closing += new System.ComponentModel.CancelEventHandler(OnFormClosing);
				}
			}
		}

		private void OnFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Settings are written as the form starts closing, even if that close is later
			// cancelled.
			AutoSaveSettings();
		}
		#endregion

		#region Additional Api:
		/// <summary>
		/// Returns the column index of the column with the given id.
		/// </summary>
		/// <param name="ColumnMappingName">The column mapping name.</param>
		/// <returns>The column index.</returns>
		public virtual int GetColumnIndexFromMappingName( string ColumnMappingName )
		{
			int ColIndex = -1;
			for( int id = 0; id < Columns.Count; id++ )
			{
				if( Columns[id].ID == ColumnMappingName )
				{
					ColIndex = id;
					break;
				}
			}

			// -1 when no column has that ID; the first match wins.
			return( ColIndex );
		}

		/// <summary>
		/// Gets a drag image with the given cataloge information ( rows are nessesairy selected ).
		/// </summary>
		/// <param name="ColumnIndex">The column index.</param>
		/// <returns>The drag image (bitmap).</returns>
		public virtual Image GetDragImage( int[] Rows, int ColumnIndex )
		{
			// Test param:
			//--------------------------------
			if( ( ColumnIndex < 0 ) || ( ColumnIndex >= Columns.Count ) )
			{
				// Null for a column index outside Columns.
				return( null );
			}
			// At most 25 rows are drawn. When more rows are given, the last two drawn rows are
			// faded to show that the list continues.
			int PreviewCells = System.Math.Min( 25, Rows.Length );
			bool DrawShadows = ( PreviewCells < Rows.Length );

			// Create bitmap:
			//--------------------------------
			ColumnInfo Column = Columns[ColumnIndex];
			if( Column != null )
			{
				// The height is one cell per drawn row: 10 rows with a cell height of 16 give a
				// column-wide image 160 high. The caller owns the returned bitmap.
				Bitmap DragImage = new Bitmap( Column.Width, PreviewCells * CurrentCellHeight );
				Graphics g = Graphics.FromImage( DragImage );
				int ColPos = Column.Index;

				Rectangle  Rect = new Rectangle( 0, 0, Column.Width, CurrentCellHeight );
				for( int i = 0; i < PreviewCells; i++ )
				{
					// Create auto-fade effect:
					//--------------------------------
					ImageAttributes ImgAttribs = null;
					if( DrawShadows == true )
					{
						if( ( i == PreviewCells - 1 ) || ( i == PreviewCells - 2 ) )
						{
							ImgAttribs = new ImageAttributes();

							System.Drawing.Imaging.ColorMatrix ColorTransform = new System.Drawing.Imaging.ColorMatrix();
							// Matrix33 scales alpha, so the second-to-last row is drawn at 40% and
							// the last at 20% opacity. With 30 rows, 25 are drawn and indexes 23
							// and 24 are faded; with exactly 25 rows none are faded.
							ColorTransform.Matrix33 = 0.4f;
							if( i == PreviewCells - 1 )
							{
								ColorTransform.Matrix33 = 0.2f;
							}
							ImgAttribs.SetColorMatrix( ColorTransform );
						}
					}

					// Create cell images:
					//--------------------------------
					int RowPos = Rows[i];
					// Rows are drawn in the order given, not in table order.
					Image CurrCellImg = GetCellImage( new Position( RowPos, ColPos ) );

					if( ImgAttribs == null )
					{
						// Draw normal data:
						g.DrawImage( CurrCellImg, Rect );
					}
					else
					{
						// Draw with auto-fade effect:
						g.DrawImage( CurrCellImg, Rect, 0, 0, CurrCellImg.Width, CurrCellImg.Height, GraphicsUnit.Pixel, ImgAttribs );
					}
					Rect.Y += CurrentCellHeight;
				}
				g.Dispose();
				return( DragImage );
			}
			return( null );
		}

		/// <summary>
		/// Returns the cell at the given position.
		/// </summary>
		/// <param name="Row">The row position.</param>
		/// <param name="Column">The column position.</param>
		/// <returns>The cell at the given cell.</returns>
		public override ICell GetCell(int Row, int Column)
		{
			// Row -1 is the header row; there, Int32.MinValue as column selects the header fill
			// cell.
			if( Row == -1 )
			{
				if( Column == Int32.MinValue )
				{
					return( m_HeaderFillCell );
				}
				return( m_HeaderCells[Column] );
			}
			else if( ( Row == Int32.MinValue) || ( Column == Int32.MinValue ) || ( Column == -1 ) )
			{
				// An Int32.MinValue row, an Int32.MinValue column or column -1 all resolve to the
				// shared data fill cell.
				return( m_DataFillCell );
			}
			// One data cell per column serves every row.
			return( m_DataCells[Column] );
		}
		#endregion
	}
}
