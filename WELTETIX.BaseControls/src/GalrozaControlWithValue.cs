using System;
using System.ComponentModel;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// A themed control holding an integer value between Minimum and Maximum.
	/// </summary>
	public abstract class GalrozaControlWithValue : GalrozaThemeControl
	{
		private int m_nMinimum;
		private int m_nMaximum;
		private int m_nValue;
		private bool m_bClipValue;

		public event EventHandler ValueChanged;

		protected GalrozaControlWithValue(int nMin, int nMax, int nValue)
		{
			m_nMinimum = nMin;
			m_nMaximum = nMax;
			m_nValue = nValue;
		}

		[Category("Behavior")]
		public int Minimum
		{
			get { return m_nMinimum; }
			set
			{
				m_nMinimum = value;
				if (m_nMaximum < value)
					m_nMaximum = value;
				SetValueClip(m_nValue);
				Invalidate();
			}
		}

		[Category("Behavior")]
		public int Maximum
		{
			get { return m_nMaximum; }
			set
			{
				m_nMaximum = value;
				if (m_nMinimum > value)
					m_nMinimum = value;
				SetValueClip(m_nValue);
				Invalidate();
			}
		}

		/// <summary>
		/// The value. Out of range it is clipped when ClipValue is set, else refused.
		/// </summary>
		[Category("Behavior")]
		public int Value
		{
			get { return m_nValue; }
			set
			{
				if (!m_bClipValue && (value < m_nMinimum || value > AllowedMaximumValue))
					throw new ArgumentOutOfRangeException("Value", value, "Value must lie between Minimum and Maximum.");
				SetValueClip(value);
			}
		}

		/// <summary>
		/// When set, Value clips values out of range instead of refusing them.
		/// </summary>
		[Category("Behavior"), DefaultValue(false)]
		public bool ClipValue
		{
			get { return m_bClipValue; }
			set { m_bClipValue = value; }
		}

		/// <summary>
		/// The highest value the control takes.
		/// </summary>
		protected virtual int AllowedMaximumValue
		{
			get { return m_nMaximum; }
		}

		/// <summary>
		/// Sets the value clipped to Minimum..AllowedMaximumValue; raises ValueChanged when it
		/// changes.
		/// </summary>
		protected void SetValueClip(int nValue)
		{
			nValue = Math.Max(m_nMinimum, Math.Min(nValue, AllowedMaximumValue));
			if (nValue != m_nValue)
			{
				m_nValue = nValue;
				// Painted at once, as the track controls' LargeChange and SmallChange do: they
				// hit-test the element rectangles of the last paint, so a click that set the value
				// finds the thumb where it now is.
				Refresh();
				OnValueChanged(EventArgs.Empty);
			}
		}

		protected virtual void OnValueChanged(EventArgs e)
		{
			if (ValueChanged != null)
				ValueChanged(this, e);
		}
	}
}
