using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Collections;

using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc.Util;


// A MenuButton lets the user select between a list of item, all itens contain the item's icon and display value
// and show in a menu the whole list of items, the item selected will appear as the selectedimem in the button renderer area
namespace WELTETIX.BaseControls
{
	[DefaultEvent("SelectedIndexChanged")]
	public class GalrozaMenuButton : GalrozaCheckable
    {
        // Event fired when the selectedItem changed
		public event EventHandler SelectedIndexChanged;
		// Event fired when the data source assigned to this button is changed
        public event EventHandler DataSourceChanged;

        // Indicates if the button is checked or not
        // in a MenuButton it indicates if its popping a menu
        private bool m_bChecked = false;
		// Indicates if the list of items for the menu will get from the DataSource object
        private object m_DataSource = null;		
        // Indicates the display member of the DataSource to use as a display text of the item
        private string m_TextDisplayMember = null;
        // Indicates the display member of the DataSource to use as a icon of the item
        private string m_ImageDisplayMember = null;

		// Holds a control manager of the DataBinding
        private CurrencyManager m_DataManager = null;

        // Collection of items to display in the list, only if DataSource is null
        private ArrayList m_Items = null;

		// Indicates if the selectedindex set the position of the DataManager or not
		private bool m_bAutoSelect = true;
        // Inidicates the item that is currently selected, from the collection that holds all items
        // Items or the object from DataSource
        private int m_SelectedIndex = -1;


        public GalrozaMenuButton()
		{
		}


		#region properties

        // Indicates a object with a IEnumerable interface that will hold the list of items to
		// show in the menu
		[Category("Data"), DefaultValue(null), Description("Indicates the source of data for the button.")]
		[TypeConverter("System.Windows.Forms.Design.DataSourceConverter, System.Design")]
        public object DataSource
		{
			get 
			{
				return m_DataSource;
			}
			set 
			{
				if(m_DataSource != value) 
				{
					// The index is cleared before the new manager is built so that
					// UpdateDataManager can copy the manager's position into SelectedIndex and
					// raise SelectedIndexChanged.
					m_SelectedIndex = -1;
					m_DataSource = value;
					// Without a BindingContext this leaves DataManager null, and the menu stays
					// empty until OnBindingContextChanged builds the manager.
					UpdateDataManager();					
					this.Invalidate();
					OnDataSourceChanged(EventArgs.Empty);
				}
			}
		}
		
		// Gets the list of items to populate the menu, use this property to add or remove items
        // from the list
		// When assign an item to this property, it will automatically set the data source to this value
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        
        public ArrayList Items
        {
            get
            {
				if(m_Items == null)
				{
					// Creating the list lazily also makes it the DataSource, so reading Items
					// replaces any DataSource that was set earlier.
					m_Items = new ArrayList();
					DataSource = m_Items;
				}
                return m_Items;
            }            
        }        

        // Gets or sets the field of the DataSource to display as a text
        [Category("Data"), DefaultValue(""), Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor)), TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string TextDisplayMember
        {
            get
            {
                return m_TextDisplayMember;
            }
            set
            {
                m_TextDisplayMember = value;
            }
        }

        // Gets or sets the field of the DataSource to display as a icon
        [Category("Data"), DefaultValue("")]
        public string ImageDisplayMember
        {
            get
            {
                return m_ImageDisplayMember;
            }
            set
            {
                m_ImageDisplayMember = value;
            }
        }
        		
        // Gets or sets the index to the current selected item
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        
        public int SelectedIndex
        {
            get
            {
                return m_SelectedIndex;
            }
            set
            {
                if(m_SelectedIndex != value) 
				{                    
                    m_SelectedIndex = value;
					// The position is written back only when AutoSelect is true.
					if(AutoSelect && DataManager != null)
					{
						// Setting Position raises PositionChanged, and the handler finds the
						// values already equal, so the two never loop.
						DataManager.Position = m_SelectedIndex;
					}
                    this.Invalidate();
                    OnSelectedIndexChanged(System.EventArgs.Empty);
                }
            }
        }   
				
		// Gets or sets if the button is pressed or not, useful if using a button to show a popup
        // window beside the button know when its visible or not
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override bool Checked
		{
			get
			{
				return m_bChecked;
			}
			set
			{
				m_bChecked = value;
			}
		}		
		
		// Gets or sets if the selectedindex is setting the position of the DataManager or not
		// useful if the datasource used is a data table and you want to update the 
		// data table and this button nedes to keep in sync with this table and the controls assigned
		// to it.
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AutoSelect
		{
			get
			{
				return m_bAutoSelect;
			}

			set
			{
				m_bAutoSelect = value;
			}
		}


		public override Type RendererType 
		{
			get { return typeof(IButtonRenderer); }
		}

		// Gets the CurrencyManager for the DataSource Object assigned
		protected CurrencyManager DataManager
		{
			get
			{
				return m_DataManager;
			}
		}

		#endregion


		// Creates the DataManager
		private void UpdateDataManager()
		{
			if(m_DataSource != null && this.BindingContext != null)			
			{
				// The BindingContext hands out one manager per source, so controls bound to the
				// same source share this position.
				m_DataManager = this.BindingContext[DataSource] as CurrencyManager;
				if(m_DataManager != null)
				{
					if(AutoSelect)
					{
						SelectedIndex = m_DataManager.Position;
					}
					// The handler is added on every rebuild and never removed, so a manager
					// reached twice calls it more than once.
					m_DataManager.PositionChanged += new EventHandler(DataManager_PositionChanged);
				}
			}
			else
			{
				m_DataManager = null;
			}
		}


        // Raises the 'SelectedIndexChanged' event, fired when
        // the selected item changed
        protected virtual void OnSelectedIndexChanged(System.EventArgs e)
        {
			if(SelectedIndexChanged != null)
			{
				SelectedIndexChanged(this, e);
			}
		}

		// Raises the 'DataSourceChanged' event, fired when the data source changed
		protected virtual void OnDataSourceChanged(System.EventArgs e)
		{
			if(DataSourceChanged != null)
			{
				DataSourceChanged(this, e);
			}
		}

		// Called when the BindingContext property is set
		protected override void OnBindingContextChanged(EventArgs e)
		{
			base.OnBindingContextChanged (e);
			UpdateDataManager();
		}

		// The 'PositionChanged' event handler of the CurrencyManager, this event
		// is fired when the 'Position' of the CurrencyManager is changed
		private void DataManager_PositionChanged(object sender, EventArgs e)
		{
			// The equality check stops an echo when SelectedIndex itself moved the position.
			if(DataManager != null && SelectedIndex != DataManager.Position)
			{
				SelectedIndex = DataManager.Position;
			}
		}

		// Show the context menu assigned
        protected override void HandleClickEvent()
		{
			if(Renderer == null)
			{
				InitializeDefaultRenderer();
			}
			ShowMenu();
		}

        // Display the contextMenu to the user, 'Popup' the menu
        protected virtual void ShowMenu() 
        {
			// Without a manager there is no list to show, so a click does nothing.
			if(DataManager == null)
			{
				return;
			}

			Checked = true;

			GalrozaContextMenu cmContext = new GalrozaContextMenu();
			cmContext.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;

			IList list = DataManager.List;
			for(int i = 0, nCnt = list.Count; i < nCnt; i++)
			{
				GalrozaMenuItem menuItem = new GalrozaMenuItem(GetItemText(i));
				menuItem.Image = GetItemImage(i);
				// A check mark is shown on the current item; an index of -1 marks none.
				if(i == SelectedIndex)
				{
					menuItem.Checked = true;
				}
				menuItem.Click += new EventHandler(OnMenuItemClick);
				cmContext.MenuItems.Add(menuItem);
			}
			
			cmContext.OwnerDraw = true;
			// Show blocks until the menu closes, so Checked stays true only while the menu is
			// open.
			cmContext.Show(this, new Point(0, Height));
			Checked = false;
		}


        // Gets the item icon from the DataSource at the i position
        protected virtual System.Drawing.Image GetItemImage(int i)
        {
            IList list = DataManager.List;
            if(ImageDisplayMember == null || ImageDisplayMember.Length == 0)
            {
                return null;
            }
            return Properties.GetProperty(list[i], ImageDisplayMember) as Image;
        }

        // Gets the item text from the DataSource at the i position
        protected virtual string GetItemText(int i) 
        {
            IList list = DataManager.List;
            if(TextDisplayMember == null || TextDisplayMember.Length == 0)
            {
                // Without a text member the item's own ToString is shown.
                return list[i].ToString();
            }
            // A property that is not a string gives null text here.
            return Properties.GetProperty(list[i], TextDisplayMember) as string;
        }


        // Called when any item in the menu is clicked
        private void OnMenuItemClick(object sender, EventArgs e)
        {
            MenuItem clickedItem = (MenuItem)sender;
            // The menu item's index equals its position in the list because items are added in
            // list order with nothing in between.
            SelectedIndex = clickedItem.Index;
        }

        // Do nothing because a menu is populated when the user press the button
        protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs kevent)
        {            
        }
    }
}
