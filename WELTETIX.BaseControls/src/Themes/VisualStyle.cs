/*
 * Holds a named theme of colors and two fonts: base, alternate, disabled, focused, hot-tracked,
 * selected and inactive-selected colors, plus grid line, header and cell settings. Each property
 * only reads or writes its own backing field, with no validation and no change event, so code that
 * uses a style sees a new value only the next time it reads it. The field initializers at the end
 * set the starting theme. The DefaultValue attributes on the color properties name those same
 * colors, so designers and serializers can tell an unchanged color from an edited one.
 */
using System.Drawing;
using System.ComponentModel;

namespace WELTETIX.BaseControls.Themes
{
    /// <summary>
    /// The ThemeType attribute names this class itself as its theme type.
    /// </summary>
    [ThemeType(typeof(VisualStyle))]
    public class VisualStyle
    {
        /// <summary>
        /// Name starts as "Default". The setter stores any string as given, null included.
        /// </summary>
        public string Name
        {
            get { return this.m_Name; }
            set { this.m_Name = value; }
        }

        /// <summary>
        /// BackColor and BackColorDisabled both start as White, so a disabled item differs from a
        /// normal one only by its LightGray foreground until one of them is changed.
        /// </summary>
        [DefaultValue(typeof(Color), "White")]
        public Color BackColor
        {
            get { return this.m_BackColor; }
            set { this.m_BackColor = value; }
        }

        [DefaultValue(typeof(Color), "LightGray")]
        public Color BackColorAlt
        {
            get { return this.m_BackColorAlt; }
            set { this.m_BackColorAlt = value; }
        }

        [DefaultValue(typeof(Color), "Black")]
        public Color ForeColor
        {
            get { return this.m_ForeColor; }
            set { this.m_ForeColor = value; }
        }

        [DefaultValue(typeof(Color), "White")]
        public Color BackColorDisabled
        {
            get { return this.m_BackColorDisabled; }
            set { this.m_BackColorDisabled = value; }
        }

        [DefaultValue(typeof(Color), "LightGray")]
        public Color ForeColorDisabled
        {
            get { return this.m_ForeColorDisabled; }
            set { this.m_ForeColorDisabled = value; }
        }

        /// <summary>
        /// BackColorFocused and BackColorHotTrack both start as Red, and their foregrounds both
        /// start as Black. Focused and hot-tracked items look the same until one pair is changed.
        /// </summary>
        [DefaultValue(typeof(Color), "Red")]
        public Color BackColorFocused
        {
            get { return this.m_BackColorFocused; }
            set { this.m_BackColorFocused = value; }
        }

        [DefaultValue(typeof(Color), "Black")]
        public Color ForeColorFocused
        {
            get { return this.m_ForeColorFocused; }
            set { this.m_ForeColorFocused = value; }
        }

        [DefaultValue(typeof(Color), "Red")]
        public Color BackColorHotTrack
        {
            get { return this.m_BackColorHotTrack; }
            set { this.m_BackColorHotTrack = value; }
        }

        [DefaultValue(typeof(Color), "Black")]
        public Color ForeColorHotTrack
        {
            get { return this.m_ForeColorHotTrack; }
            set { this.m_ForeColorHotTrack = value; }
        }

        /// <summary>
        /// The two selection states differ only by background, Khaki against LemonChiffon. Both
        /// foregrounds start as Black.
        /// </summary>
        [DefaultValue(typeof(Color), "Khaki")]
        public Color BackColorSelected
        {
            get { return this.m_BackColorSelected; }
            set { this.m_BackColorSelected = value; }
        }

        [DefaultValue(typeof(Color), "Black")]
        public Color ForeColorSelected
        {
            get { return this.m_ForeColorSelected; }
            set { this.m_ForeColorSelected = value; }
        }

        [DefaultValue(typeof(Color), "LemonChiffon")]
        public Color BackColorSelectedInactive
        {
            get { return this.m_BackColorSelectedInactive; }
            set { this.m_BackColorSelectedInactive = value; }
        }

        [DefaultValue(typeof(Color), "Black")]
        public Color ForeColorSelectedInactive
        {
            get { return this.m_ForeColorSelectedInactive; }
            set { this.m_ForeColorSelectedInactive = value; }
        }

        // Grid

        [DefaultValue(typeof(Color), "LightGray")]
        public Color GridLineColor
        {
            get { return this.m_GridLineColor; }
            set { this.m_GridLineColor = value; }
        }

        [DefaultValue(typeof(Color), "LightSteelBlue")]
        public Color HeaderBackColor
        {
            get { return this.m_HeaderBackColor; }
            set { this.m_HeaderBackColor = value; }
        }

        /// <summary>
        /// HeaderBackColorAlt starts equal to HeaderBackColor. A header painted with both colors
        /// shows a single tone until one of them is changed.
        /// </summary>
        [DefaultValue(typeof(Color), "LightSteelBlue")]
        public Color HeaderBackColorAlt
        {
            get { return this.m_HeaderBackColorAlt; }
            set { this.m_HeaderBackColorAlt = value; }
        }

        [DefaultValue(typeof(Color), "Black")]
        public Color HeaderForeColor
        {
            get { return this.m_HeaderForeColor; }
            set { this.m_HeaderForeColor = value; }
        }

        [DefaultValue(typeof(Font), "Verdana,10pt")]
        public Font CellFont
        {
            get { return this.m_CellFont; }
            set { this.m_CellFont = value; }
        }

        [DefaultValue(typeof(Font), "Verdana,10pt")]
        public Font HeaderFont
        {
            get { return this.m_HeaderFont; }
            set { this.m_HeaderFont = value; }
        }

        /// <summary>
        /// These initializers are the theme each new instance starts with. Colors are value types,
        /// so each instance holds its own copy of them.
        /// </summary>
        private string m_Name = "Default";
        private Color m_BackColor = Color.White;
        private Color m_BackColorAlt = Color.LightGray;
        private Color m_ForeColor = Color.Black;
        private Color m_BackColorDisabled = Color.White;
        private Color m_ForeColorDisabled = Color.LightGray;
        private Color m_BackColorFocused = Color.Red;
        private Color m_ForeColorFocused = Color.Black;
        private Color m_BackColorHotTrack = Color.Red;
        private Color m_ForeColorHotTrack = Color.Black;
        private Color m_BackColorSelected = Color.Khaki;
        private Color m_ForeColorSelected = Color.Black;
        private Color m_BackColorSelectedInactive = Color.LemonChiffon;
        private Color m_ForeColorSelectedInactive = Color.Black;
        private Color m_GridLineColor = Color.LightGray;
        private Color m_HeaderBackColor = Color.LightSteelBlue;
        private Color m_HeaderBackColorAlt = Color.LightSteelBlue;
        private Color m_HeaderForeColor = Color.Black;

        /// <summary>
        /// Each instance creates its own two regular Verdana fonts at 10 pixels. A Font given to a
        /// setter is stored by reference, so styles given the same Font object share it.
        /// </summary>
        private Font m_CellFont = new Font("Verdana",10,FontStyle.Regular,GraphicsUnit.Pixel);
        private Font m_HeaderFont = new Font("Verdana",10, FontStyle.Regular, GraphicsUnit.Pixel);
    }
}
