/*
 * Holds per-column settings as a designer-aware Component: width, minimum width, alignment,
 * format, visibility, and whether editing, resizing, moving and hiding are allowed. The properties
 * only store values. Nothing here validates them or applies them to a view, so the code that
 * builds columns reads them. Most DefaultValue attributes match the field initializers, which lets
 * the designer skip unchanged settings when serializing.
 */
using System.Drawing;
using System.Windows.Forms;

using System.ComponentModel;

namespace WELTETIX.BaseControls.TableView
{
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	public class GalrozaColumnStyle : System.ComponentModel.Component
	{
		#region Private fields
		/// <summary>
		/// Created by InitializeComponent and released in Dispose. No components are added to it in
		/// this class.
		/// </summary>
		private System.ComponentModel.Container components;

		private object m_Tag;

		private bool m_AllowEdit = true;
		/// <summary>
		/// Width defaults to 100 and MinWidth to 50. The setters accept any int, so keeping Width
		/// at or above MinWidth is left to the code that uses them.
		/// </summary>
		private int m_Width = 100;
		private int m_MinWidth = 50;
		private ContentAlignment m_CellAlignment = ContentAlignment.MiddleLeft;
		private string m_Format;
		/// <summary>
		/// Not initialized, so it holds the AutoSizeMode member whose value is zero.
		/// </summary>
		private AutoSizeMode m_AutoSizeMode;
		private bool m_Visible = true;
		private bool m_IsResizeable = true;
		private bool m_IsHideable = true;
		private bool m_IsMoveable = true;

		private string m_DisplayName;
		private string m_MappingName;
		private bool m_UseListDisplayName = true;
		#endregion

		#region Constructors
		/// <summary>
		/// Registers with the container first, so the container disposes this style along with its
		/// other components.
		/// </summary>
		public GalrozaColumnStyle(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

		public GalrozaColumnStyle()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Releases the owned components only on explicit disposal, not during finalization, and
		/// then lets Component do its own cleanup.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Public Methods
		[Description("Determines if the data could be edited."),
		DefaultValue(true),
		Category("Behavior") ]
		public bool AllowEdit
		{
			get
			{
				return m_AllowEdit;
			}
			set
			{
				m_AllowEdit = value;
			}
		}

		[DefaultValue(true),
		Category("Behavior"),
		Description("Determines if the column can be resized with the mouse.")]
		public bool IsResizeable
		{
			get
			{
				return m_IsResizeable;
			}
			set
			{
				m_IsResizeable = value;
			}
		}

		[Category("Behavior"),
		DefaultValue(true),
		Description("Determines if the column can be moved with the mouse.")]
		public bool IsMoveable
		{
			get
			{
				return m_IsMoveable;
			}
			set
			{
				m_IsMoveable = value;
			}
		}

		[Category("Behavior"),
		DefaultValue(true),
		Description("Determines if the column can be hidden.")]
		public bool IsHideable
		{
			get
			{
				return m_IsHideable;
			}
			set
			{
				m_IsHideable = value;
			}
		}

		[DefaultValue(AutoSizeMode.Off),
		Category("Behavior"),
		Description("Determines if the column automatically size to fit if datasource changes ( Do not use with big lists !).")]
		public AutoSizeMode AutoSizeMode
		{
			get
			{
				return m_AutoSizeMode;
			}
			set
			{
				m_AutoSizeMode = value;
			}
		}
		
		[Category("Data"),
		Description("The name of a property to show in this column.")]
		public string MappingName
		{
			get
			{
				return m_MappingName;
			}
			set
			{
				m_MappingName = value;
			}
		}

		[DefaultValue(null),
		Category("Display"),
		Description("The text displayed in the header.")]
		public string DisplayName
		{
			get
			{
				return m_DisplayName ;
			}
			set
			{
				m_DisplayName = value;
			}
		}

		[DefaultValue(true),
		Category("Display"),
		Description("If true the header text is set to the displayname of the ITypedList description.")]
		public bool UseListDisplayName
		{
			get
			{
				return m_UseListDisplayName ;
			}
			set
			{
				m_UseListDisplayName = value;
			}
		}

		[DefaultValue(100),
		Description("The width of the column."),
		Category("Display")]
		public int Width
		{
			get
			{
				return m_Width;
			}
			set
			{
				m_Width = value;
			}
		}

		[Description("The minimum width of the column."),
		Category("Display"),
		DefaultValue(50)]
		public int MinWidth
		{
			get
			{
				return m_MinWidth;
			}
			set
			{
				m_MinWidth = value;
			}
		}

		[Description("The alignment within datacells."),
		DefaultValue(ContentAlignment.MiddleLeft),
		Category("Display")]
		public ContentAlignment CellAlignment
		{
			get
			{
				return m_CellAlignment;
			}
			set
			{
				m_CellAlignment = value;
			}
		}

		[Description("The display format ( Date, Time, Numeric, ... format strings."),
		Category("Display"),
		DefaultValue(null)]
		public string Format
		{
			get
			{
				return m_Format;
			}
			set
			{
				m_Format = value;
			}
		}

		[DefaultValue(true),
		Category("Display"),
		Description("Determines if column is initially visible.")]
		public bool Visible
		{
			get
			{
				return m_Visible;
			}
			set
			{
				m_Visible = value;
			}
		}

		/// <summary>
		/// Hidden from the property grid and excluded from designer serialization, so it carries
		/// only data set in code at run time.
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		public object Tag 
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Creates the container that Dispose later releases. Both constructors call it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
	#endregion
}
