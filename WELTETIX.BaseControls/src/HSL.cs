/*
 * Holds a color as hue, saturation, lightness and alpha, each kept in the range 0..1 by the
 * property setters, and converts it to and from System.Drawing.Color. Building from a Color runs
 * RGBToHSL and copies the result, and the implicit operator runs HSLToRGB. The Change methods
 * convert a Color, scale one component, and convert back.
 */
using System.Drawing;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Summary description for HSL.
	/// </summary>
	public class HSL
	{
		#region Fields
		private double			m_H;
		private double			m_S;
		private double			m_L;
		private double			m_A;
		#endregion

		#region CTORS
		public HSL()
		{
			m_H = 0.0;
			m_S = 0.0;
			m_L = 0.0;
			m_A = 1.0;
		}

		/// <summary>
		/// The copy goes through the setters, so the values are clamped again.
		/// </summary>
		public HSL(HSL hsl)
		{
			m_H = hsl.H;
			m_S = hsl.S;
			m_L = hsl.L;
			m_A = hsl.A;
		}

		public HSL(Color color)
			: this(RGBToHSL(color))
		{
		}
		#endregion

		#region Conversion
		public static implicit operator Color(HSL hsl)
		{
			return HSLToRGB(hsl);
		}
		#endregion

		#region Properties
		public double H
		{
			get 
			{ 
				return m_H; 
			}

			set
			{
				m_H = value;

				// Out-of-range values are clamped, not wrapped: a hue of 1.2 becomes 1.0, not 0.2.
				// The same applies to S, L and A.
				m_H = (m_H > 1.0) ? 1.0 : ((m_H < 0.0) ? 0.0 : m_H);
			}
		}

		public double S
		{
			get 
			{ 
				return m_S;
			}

			set
			{
				m_S = value;
				
				m_S = (m_S > 1.0) ? 1.0 : ((m_S < 0.0) ? 0.0 : m_S);
			}
		}

		public double L
		{
			get 
			{ 
				return m_L; 
			}
			
			set
			{
				m_L = value;

				m_L = (m_L > 1.0) ? 1.0 : ((m_L < 0.0) ? 0.0 : m_L);
			}
		}

		public double A
		{
			get 
			{ 
				return m_A; 
			}
			set
			{
				m_A = value;

				m_A = (m_A > 1.0) ? 1.0 : ((m_A < 0.0) ? 0.0 : m_A);
			}
		}
		#endregion

		#region Converters
		public static Color HSLToRGB(HSL hsl)
		{
			double R = 0.0;
			double G = 0.0;
			double B = 0.0;
			
			// Zero lightness always gives black, and zero saturation gives a gray equal to L,
			// whatever the hue.
			if (hsl.L == 0.0)
			{
				R = G = B = 0.0;
			}
			else
			{
				if (hsl.S == 0.0)
				{
					R = G = B = hsl.L;
				}
				else
				{
					double Temp2 = (hsl.L <= 0.5) ? hsl.L * (1.0 + hsl.S) : (hsl.L + hsl.S - (hsl.L * hsl.S));
					double Temp1 = 2.0 * hsl.L - Temp2;
					// Red, green and blue sample the hue one third above, at, and one third below
					// H, then wrap back into 0..1.
					double[] Temp3 = new double[]{hsl.H + 0.3333333333333333, hsl.H, hsl.H - 0.3333333333333333};

					double[] Clr = new double[3];

					for(int n = 0; n < 3; n++)
					{
						if (Temp3[n] < 0.0)
							Temp3[n]++;
						if (Temp3[n] > 1.0)
							Temp3[n]--;
						
						// This is a piecewise ramp: it rises over the first sixth, stays at Temp2
						// up to one half, falls until two thirds, then stays at Temp1.
						if (6 * Temp3[n] < 1.0)
						{
							Clr[n] = Temp1 + ((Temp2 - Temp1) * Temp3[n] * 6.0);
						}
						else if (2 * Temp3[n] < 1.0)
						{
							Clr[n] = Temp2;
						}
						else if (3 * Temp3[n] < 2.0)
						{
							Clr[n] = Temp1 + ((Temp2 - Temp1) * (0.6666666666666666 - Temp3[n]) * 6.0);
						}
						else
						{
							Clr[n] = Temp1;
						}
					}

					R = Clr[0];
					G = Clr[1];
					B = Clr[2];
				}
			}


			// The channels are truncated, not rounded, so a value of 0.5 becomes 127.
			return Color.FromArgb((int)(255.0 * hsl.A), (int)(255.0 * R), (int)(255.0 * G), (int)(255.0 * B));
		}
		public static HSL RGBToHSL(Color c)
		{
			HSL hsl = new HSL();
			hsl.A = c.A/255.0;
			int nMax;
			int nMin;

			if (c.R > c.G)
			{
				nMax = c.R;
				nMin = c.G;
			}
			else
			{
				nMax = c.G;
				nMin = c.R;
			}

			if (c.B > nMax)
				nMax = c.B;
			if (c.B < nMin)
				nMin = c.B;
			
		
			int nDiff = nMax - nMin;
			
			// Lightness and saturation use the HSL formulas that HSLToRGB inverts.
			hsl.L = (nMax + nMin)/510.0;
			
			if (nDiff == 0)
			{
				hsl.S = 0.0;
			}
			else
			{
				// Example: pure red (255, 0, 0) gives L = 255 / 510 = 0.5 and S = 255 / 255 = 1.
				// Above mid lightness the divisor is 510 - max - min instead of max + min.
				hsl.S = (double)nDiff / ((nMax + nMin <= 255) ? (nMax + nMin) : (510 - nMax - nMin));
			}

			double dFactor;
			
			if (nDiff == 0)
			{
				dFactor = 0.0;
			}
			else
			{
				// dFactor turns channel differences into degrees of hue; the result is then
				// divided by 360 to store H in 0..1.
				dFactor = 60.0 / nDiff;
			}

			
			if (nMax == c.R)
				{
				if (c.G < c.B)
					{
					// 360 is added when the hue would be negative. For example, (255, 0, 128)
					// gives 360 - 30.1, which is about 0.916.
					hsl.H = (360.0 + dFactor * (c.G - c.B)) / 360.0;
					}
				else
					{
					hsl.H = (dFactor * (c.G - c.B)) / 360.0;
					}
				}
			else if (nMax == c.G)
				{
				hsl.H = (120.0 + dFactor * (c.B - c.R)) / 360.0;
				}
			else if (nMax == c.B)
				{
				hsl.H = (240.0 + dFactor * (c.R - c.G)) / 360.0;
				}
			else
				{
				hsl.H = 0.0;
				}

			return hsl;
		}
		#endregion

		#region Color Operations
		public static Color ChangeHue(Color color, double Factor)
		{
			HSL hsl = new HSL(color);
			// The scaled hue is clamped, so factors that push it past 1 give hue 1.0 and do not
			// wrap around the color circle.
			hsl.H *= Factor;
			return (Color)hsl;
		}

		public static Color ChangeSaturation(Color color, double Factor)
		{
			HSL hsl = new HSL(color);
			hsl.S *= Factor;
			return (Color)hsl;
		}

		public static Color ChangeBrightness(Color color, double Factor)
		{
			HSL hsl = new HSL(color);
			hsl.L *= Factor;
			return (Color)hsl;
		}

		#endregion
	}
}
