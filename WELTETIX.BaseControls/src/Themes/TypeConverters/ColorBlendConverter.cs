/*
 * Converts a ColorBlend to and from text made of space-separated colour and position pairs.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WELTETIX.BaseControls.Themes.TypeConverters
{
	public class ColorBlendConverter : ICustomConverter
	{
		public object FromString(string s)
		{
			string[] items = Misc.Split(s);
			ColorConverter colConv = new ColorConverter();

			// Tokens pair up as colour then position; an odd last token is ignored, so five tokens
			// give two stops.
			int nCount = items.Length/2;			
			Color[] colors = new Color[nCount];
			float[] positions = new float[nCount];			
			for(int i = 0; i < nCount; i++)
			{
				colors[i] = (Color)colConv.FromString(items[i*2]);
				positions[i] = Convert.ToSingle(items[i*2+1]);
			}
			ColorBlend blend = new ColorBlend();
			blend.Colors = colors;
			blend.Positions = positions;
			return blend;
		}


		public string ToString(object obj)
		{
			ColorBlend blend = (ColorBlend)obj;
			ColorConverter colConv = new ColorConverter();
			string s = string.Empty;
			for(int i = 0, nCnt = blend.Colors.Length; i < nCnt; i++)
			{
				if(i > 0)
				{
					s += " ";
				}
				// Named colours keep their name; others become # and eight hex digits of ARGB, so
				// opaque blue gives #FF0000FF.
				s += (blend.Colors[i].IsNamedColor ? colConv.ToString(blend.Colors[i]) : "#" + blend.Colors[i].ToArgb().ToString("X8")) + " " + blend.Positions[i].ToString();
			}
			return s;
		}
	}
}
