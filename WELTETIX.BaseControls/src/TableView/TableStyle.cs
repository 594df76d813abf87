using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// The TableStyle can be used to customize the appearance of the table.
	/// You can customize to look and feel of:
	/// table, header and data cells, or the whole table.
	/// </summary>
	[DesignTimeVisible(false)]
	[ToolboxItem(false)]
	public class TableStyle : System.ComponentModel.Component
	{

		private System.ComponentModel.Container components;
		#region Member Fields		
		/// <summary>
		/// Each member default matches its DefaultValue attribute, so the designer serializes only
		/// changed values.
		/// </summary>
		private bool m_AllowEdit;
		private bool m_UseDefaultTableStyle = true;
		private System.Drawing.Text.TextRenderingHint m_CellTextAntialias;
		private System.Drawing.Text.TextRenderingHint m_HeaderTextAntialias;
		private CellVisualStyle m_HeaderVisualStyle;
		private bool m_HeaderDrawGridLine;
		private TableGridLineStyle m_TableGridLineStyle = TableGridLineStyle.Grid;
		private Color m_TableGridLineColor = System.Drawing.SystemColors.Control;
		private Color m_SelectionBackColor = System.Drawing.SystemColors.Highlight;
		private Color m_SelectionForeColor = System.Drawing.SystemColors.HighlightText;
		private Color m_InactiveSelectionBackColor = System.Drawing.SystemColors.GrayText;
		private Color m_InactiveSelectionForeColor = System.Drawing.SystemColors.WindowText;
		private Color m_FocusBackColor = System.Drawing.SystemColors.Highlight;
		private Color m_FocusForeColor = System.Drawing.SystemColors.HighlightText;
		private Color m_CellBackColor = System.Drawing.SystemColors.Window;
		private Color m_CellAlternatingBackColor = System.Drawing.SystemColors.Window;
		private Color m_CellForeColor = System.Drawing.SystemColors.WindowText;
		/// <summary>
		/// Fonts have no DefaultValue attribute; the ShouldSerialize and Reset methods below
		/// compare against this same font.
		/// </summary>
		private Font m_CellFont = new Font("Microsoft Sans Serif", 8);
		private int m_CellHeight = 16;

		private Color m_HeaderBackColor = System.Drawing.SystemColors.ActiveCaption;
		private Color m_HeaderVariationBackColor = System.Drawing.SystemColors.ActiveCaption;
		private Color m_HeaderForeColor = System.Drawing.SystemColors.ActiveCaptionText;
		private Font m_HeaderFont = new Font("Microsoft Sans Serif", 8);
		private ContentAlignment m_HeaderAlignment = ContentAlignment.MiddleLeft;
		private bool m_ShowHeader = true;
		private int m_HeaderHeight = 20;

		private string m_MappingName;
		private ColumnStyleCollection m_ColumnStyles = new ColumnStyleCollection();
		#endregion

		#region Public Methods	
		/// <summary>
		/// Adds itself to the given container so the component is disposed with that container.
		/// </summary>
		public TableStyle(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}
	
		public TableStyle()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Disposes only the inner container, and only when disposing is true.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion 

		
		#region Properties

		/// <summary>
		/// Set AllowEdit to true to allow editing cells in the table.
		/// </summary>
		[Description("Determines if the control will allow data editing.")]
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool AllowEdit
		{
			get { return m_AllowEdit; }
			set { m_AllowEdit = value; }
		}

		/// <summary>
		/// Use the default style for he table or the styles of the table.
		/// </summary>
		[Description("Use Tablesettings for Colors, Font, ... .")]
		[Category("Table")]
		[DefaultValue(true)]
		public bool UseDefaultTableStyle
		{
			get { return m_UseDefaultTableStyle; }
			set { m_UseDefaultTableStyle = value; }
		}


		/// <summary>
		/// Set the color of the gridlines in the table.
		/// </summary>
		[Description("The Table color.")]
		[Category("Table")]
		[DefaultValue(typeof(Color), "Control")]
		public Color TableGridLineColor
		{
			get { return m_TableGridLineColor; }
			set { m_TableGridLineColor = value; }
		}


		/// <summary>
		/// Returns or sets the color that the TableStyle uses to paint the background of a selected cell.
		/// </summary>
		[Description("The background color of a selection.")]
		[Category("Table")]
		[DefaultValue(typeof(Color), "Highlight")]
		public Color SelectionBackColor
		{
			get { return m_SelectionBackColor; }
			set { m_SelectionBackColor = value; }
		}

		/// <summary>
		/// Returns or sets the color that the TableStyle uses to paint the foreground of a selected cell.
		/// </summary>
		[Description("The foreground color of a selection.")]
		[Category("Table")]
		[DefaultValue(typeof(Color), "HighlightText")]
		public Color SelectionForeColor
		{
			get { return m_SelectionForeColor; }
			set { m_SelectionForeColor = value; }
		}

		/// <summary>
		/// Returns or sets the color that the TableStyle uses to paint the background of a selected cell for an inactive control.
		/// </summary>
		[Description("The background color of a selection for an Inactive control.")]
		[Category("Table")]
		[DefaultValue(typeof(Color), "GrayText")]
		public Color InactiveSelectionBackColor
		{
			get { return m_InactiveSelectionBackColor; }
			set { m_InactiveSelectionBackColor = value; }
		}

		/// <summary>
		/// Returns or sets the color that the TableStyle uses to paint the foreground of a selected cell for an inactive control.
		/// </summary>
		[Description("The foreground color of a selection for an Inactive control.")]
		[Category("Table")]
		[DefaultValue(typeof(Color), "WindowText")]
		public Color InactiveSelectionForeColor
		{
			get { return m_InactiveSelectionForeColor; }
			set { m_InactiveSelectionForeColor = value; }
		}


		/// <summary>
		/// Returns or sets the color that the TableStyle uses to paint the background of a focused cell.
		/// </summary>
		[Description("The background color of a focused cell.")]
		[Category("Table")]
		[DefaultValue(typeof(Color), "Highlight")]
		public Color FocusBackColor
		{
			get { return m_FocusBackColor; }
			set { m_FocusBackColor = value; }
		}

		/// <summary>
		/// Returns or sets the color that the TableStyle uses to paint the foreground of a focused cell.
		/// </summary>
		[Description("The foreground color of a focused cell.")]
		[Category("Table")]
		[DefaultValue(typeof(Color), "HighlightText")]
		public Color FocusForeColor
		{
			get { return m_FocusForeColor; }
			set { m_FocusForeColor = value; }
		}

		/// <summary>
		/// Returns or sets the style used to draw the table lines.
		/// </summary>
		[Description("The style of the Tablelines.")]
		[Category("Table")]
		[DefaultValue(TableGridLineStyle.Grid)]
		public TableGridLineStyle TableGridLineStyle
		{
			get { return m_TableGridLineStyle; }
			set { m_TableGridLineStyle = value; }
		}
    	

		/// <summary>
		/// Determines if the control will show a header.
		/// </summary>
		[Description("Display a header or not.")]
		[Category("Header")]
		[DefaultValue(true)]
		public bool ShowHeader
		{
			get { return m_ShowHeader; }
			set
			{
				// Assigns only on a real change; no notification follows either way.
				if (m_ShowHeader != value)
				{
					m_ShowHeader = value;
				}
			}
		}

		/// <summary>
		/// Returns or sets the height of the header row.
		/// </summary>
		[Description("The height of the header row.")]
		[Category("Header")]
		[DefaultValue(20)]
		public int HeaderHeight
		{
			get { return m_HeaderHeight; }
			set
			{
				// Zero or negative heights are ignored and the previous height stays.
				if (value > 0)
				{
					m_HeaderHeight = value;
				}
			}
		}

		/// <summary>
		/// Returns or sets the font of the header row.
		/// </summary>
		[Description("The font of the header row.")]
		[Category("Header")]
		public Font HeaderFont
		{
			get { return m_HeaderFont; }
			set { m_HeaderFont = value; }
		}

		protected virtual bool ShouldSerializeHeaderFont() 
		{
			// Serialized only when the font differs from 8 pt Microsoft Sans Serif; the check
			// throws if the font was set to null.
			return !m_HeaderFont.Equals(new Font("Microsoft Sans Serif", 8));
		}

		/// <summary>
		/// Resets the table header font back to default.
		/// </summary>
		public void ResetHeaderFont()
		{
			// Must stay the same font as the field default and the ShouldSerialize check.
			HeaderFont = new Font("Microsoft Sans Serif", 8);
		}

		/// <summary>
		/// Returns or sets the text Antialias Style of the header
		/// </summary>
		[Description("The antialias mode of the header text.")]
		[Category("Header")]
		[DefaultValue(System.Drawing.Text.TextRenderingHint.SystemDefault)]
		public System.Drawing.Text.TextRenderingHint HeaderTextAntialias
		{
			get { return m_HeaderTextAntialias; }
			set { m_HeaderTextAntialias = value; }
		}

		/// <summary>
		/// Returns or sets the alignment of the header contents.
		/// </summary>
		[Description("The alignment of the header text.")]
		[Category("Header")]
		[DefaultValue(ContentAlignment.MiddleLeft)]
		public ContentAlignment HeaderAlignment
		{
			get { return m_HeaderAlignment; }
			set { m_HeaderAlignment = value; }
		}

		/// <summary>
		/// Returns or sets the background color of the header row.
		/// </summary>
		[Description("The background color of the header row.")]
		[Category("Header")]
		[DefaultValue(typeof(Color), "ActiveCaption")]
		public Color HeaderBackColor
		{
			get { return m_HeaderBackColor; }
			set { m_HeaderBackColor = value; }
		}

		
		/// <summary>
		/// Returns or sets an alternative header background color.
		/// </summary>
		[Description("Second background color of the header row used for gradients and highlights.")]
		[Category("Header")]
		[DefaultValue(typeof(Color), "ActiveCaption")]
		public Color HeaderVariationBackColor
		{
			get { return m_HeaderVariationBackColor; }
			set { m_HeaderVariationBackColor = value; }
		}

		/// <summary>
		/// Returns or sets the foreground color of the header row.
		/// </summary>
		[Description("The foreground color of the header row.")]
		[Category("Header")]
		[DefaultValue(typeof(Color), "ActiveCaptionText")]
		public Color HeaderForeColor
		{
			get { return m_HeaderForeColor; }
			set { m_HeaderForeColor = value; }
		}

		
		/// <summary>
		/// Returns or sets the appearance of the header cell.
		/// </summary>
		[Description("The look of the header.")]
		[Category("Header")]
		[DefaultValue(CellVisualStyle.Flat)]
		public CellVisualStyle HeaderVisualStyle
		{
			get { return m_HeaderVisualStyle; }
			set { m_HeaderVisualStyle = value; }
		}

		/// <summary>
		/// Determines if the header will be drawn with gridline.
		/// </summary>
		[Description("Draw the vertical grid line also on the header.")]
		[Category("Header")]
		[DefaultValue(false)]
		public bool HeaderDrawGridLine
		{
			get { return m_HeaderDrawGridLine; }
			set { m_HeaderDrawGridLine = value; }
		}
		
	
		/// <summary>
		/// Returns or sets the height of a data cell.
		/// </summary>
		[Description("The height of a data cell.")]
		[Category("Cell")]
		[DefaultValue(16)]
		public int CellHeight
		{
			get { return m_CellHeight; }
			set 
			{
				// Zero or negative heights are ignored and the previous height stays.
				if (value > 0)
				{
					m_CellHeight = value;
				}
			}
		}

		/// <summary>
		/// Returns or sets the font of a data cell.
		/// </summary>
		[Description("The font of a data cell.")]
		[Category("Cell")]
		public Font CellFont
		{
			get { return m_CellFont; }
			set { m_CellFont = value; }
		}

		protected virtual bool ShouldSerializeCellFont() 
		{
			// Serialized only when the font differs from 8 pt Microsoft Sans Serif; the check
			// throws if the font was set to null.
			return !m_CellFont.Equals(new Font("Microsoft Sans Serif", 8));
		}

		/// <summary>
		/// Resets the table cell font back to default.
		/// </summary>
		public void ResetCellFont()
		{
			// Must stay the same font as the field default and the ShouldSerialize check.
			CellFont = new Font("Microsoft Sans Serif", 8);
		}

		/// <summary>
		/// Returns or sets the text Antialias Style of the cells
		/// </summary>
		[Description("The antialias mode of the cell text.")]
		[Category("Cell")]
		[DefaultValue(System.Drawing.Text.TextRenderingHint.SystemDefault)]
		public System.Drawing.Text.TextRenderingHint CellTextAntialias
		{
			get { return m_CellTextAntialias; }
			set { m_CellTextAntialias = value; }
		}

		/// <summary>
		/// Returns or sets the background color of a data cell.
		/// </summary>
		[Description("The background color of a data cell.")]
		[Category("Cell")]
		[DefaultValue(typeof(Color), "Window")]
		public Color CellBackColor
		{
			get { return m_CellBackColor; }
			set { m_CellBackColor = value; }
		}

		/// <summary>
		/// Returns or sets the background color of every alternating row.
		/// </summary>
		[Description("The background color a of alternating row of a data cell.")]
		[Category("Cell")]
		[DefaultValue(typeof(Color), "Window")]
		public Color CellAlternatingBackColor
		{
			get { return m_CellAlternatingBackColor; }
			set { m_CellAlternatingBackColor = value; }
		}

		/// <summary>
		/// Returns or sets the foreground color of a data cell.
		/// </summary>
		[Description("The foreground color of a data cell.")]
		[Category("Cell")]
		[DefaultValue(typeof(Color), "WindowText")]
		public Color CellForeColor
		{
			get { return m_CellForeColor; }
			set { m_CellForeColor = value; }
		}

		/// <summary>
		/// Returns or sets the name of the list to which 
		/// this TableStyle maps.
		/// </summary>
		[Description("The list to which this style belongs ( ITypedList.GetListName ).")]
		[Category("Data")]
		public string MappingName
		{
			get { return m_MappingName; }
			set { m_MappingName = value; }
		}

		/// <summary>
		/// Returns the customized column styles for the list.
		/// </summary>
		[Category("Columns")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(
			System.ComponentModel.Design.CollectionEditor), 
			typeof(System.Drawing.Design.UITypeEditor)) ]
		public ColumnStyleCollection ColumnStyles
		{
			get { return m_ColumnStyles; }
			set { m_ColumnStyles = value; }
		}

		#endregion 

		#region Private Methods

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		#endregion

	}

	/// <summary>
	/// Holds multiple table styles.
	/// </summary>
	[DesignTimeVisible(false)]
	public class TableStyleCollection :  CollectionBase
	{
		#region Public Methods

		/// <summary>
		/// Typed access to the list; casting throws if the list holds anything that is not a
		/// TableStyle.
		/// </summary>
		public TableStyle this[int index]
		{
			get { return (TableStyle)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Returns the index at which the style was added.
		/// </summary>
		public int Add( TableStyle obj )
		{
			return List.Add(obj);
		}

		public int IndexOf( TableStyle obj )
		{
			return List.IndexOf(obj);
		}

		public void Insert( int index, TableStyle obj )
		{
			List.Insert( index, obj );
		}

		public void Remove( TableStyle obj )
		{
			List.Remove( obj );
		}

		public bool Contains( TableStyle obj )
		{
			return List.Contains( obj );
		}
		#endregion
	}
}
