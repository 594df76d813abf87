/*
 * Extends the Windows Forms menu item with an image slot and public Fire methods that raise the
 * protected OnMeasureItem, OnDrawItem and OnPopup handlers, so code outside the item can drive its
 * measuring, drawing and popup. Items sort by their text, ignoring case, through IComparable.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls
{

    public class GalrozaMenuItem : MenuItem, IComparable
    {
        private Image m_Image;
        /// <summary>
        /// A text of "-" makes the menu show a separator line. Each read builds a new item, so no
        /// two reads return the same instance.
        /// </summary>
        public static GalrozaMenuItem Separator
        {
            get
            {
                return new GalrozaMenuItem("-");
            }
        }

        public GalrozaMenuItem()
            : base()
        {
        }

        public GalrozaMenuItem(string text)
            : base(text)
        {
        }

        public GalrozaMenuItem(string text, EventHandler onClick)
            : base(text, onClick)
        {
        }

        public GalrozaMenuItem(string text, MenuItem[] items)
            : base(text, items)
        {
        }

        public GalrozaMenuItem(string text, EventHandler onClick, Shortcut shortcut)
            : base(text, onClick, shortcut)
        {
        }
        
        public GalrozaMenuItem(MenuMerge mergeType, int mergeOrder, Shortcut shortcut, string text, EventHandler onClick, EventHandler onPopup,
                            EventHandler onSelect, MenuItem[] items)
            : base(mergeType, mergeOrder, shortcut, text, onClick, onPopup, onSelect, items)
        {
        }

		/// <summary>
		/// Same as the text-and-handler constructor, but also stores a caller value in Tag so it
		/// can be read back later.
		/// </summary>
		public GalrozaMenuItem(string text, EventHandler onClick, object tag)
			: base(text, onClick)
		{
			Tag = tag;
		}

        /// <summary>
        /// Holds the image only; nothing in this class draws it.
        /// </summary>
        public Image Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                m_Image = value;
            }
        }


        public void FireMeasureItem(MeasureItemEventArgs e)
        {
            OnMeasureItem(e);
        }

        public void FireDrawItem(DrawItemEventArgs e)
        {
            OnDrawItem(e);
        }

        public void FirePopup(EventArgs e)
        {
            OnPopup(e);
        }


        // Make this class sortable
        public int CompareTo(object obj)
        {
            // Accepts any MenuItem, not just this subclass; null or any other object throws. For
            // example, "Open" compared with "open" gives 0.
            MenuItem target = obj as MenuItem;
            if (target == null)
            {
                    throw new ArgumentException("obj is not the same type as this instance");
            }

            return String.Compare(this.Text, target.Text, true);
        }
    }
}
