/*
 * A trackbar used as a shuttle: while the left button is held, a timer adds the mapped trackbar
 * value to ShuttleValue once per ShuttleTimerInterval. Releasing a mouse button or key stops the
 * repeating and moves the trackbar back to SnapValue. Keyboard input is throttled, so key presses
 * pass to the trackbar at most once per KeyboardTimerInterval. Changes to ShuttleValue are
 * forwarded as ShuttleValueChanged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using WELTETIX.Misc.Util;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Update behavior:
	/// * when holding the mouse button down the value is repeated according to ShuttleTimerInterval
	/// * when the mouse button or a key is released the value returns to SnapValue
	/// </summary>
	public class GalrozaShuttleControl : WELTETIX.BaseControls.GalrozaTrackBar
	{
		#region Events
		public event EventHandler ShuttleValueChanged;
		#endregion

		#region Members
		/// <summary>
		/// The accumulated shuttle amount; its ValueChanged event is the source of
		/// ShuttleValueChanged.
		/// </summary>
		private LimitedInt m_ShuttleValue = new LimitedInt();
		/// <summary>
		/// Starts as the shared identity mapper, so MappedValue equals Value until another mapper
		/// is set.
		/// </summary>
		private IValueMapper m_ValueMapper = m_LinearMapper;
		private int m_nSnapValue = 0;
		private System.Windows.Forms.Timer m_ShuttleTimer = new System.Windows.Forms.Timer();
		private System.Windows.Forms.Timer m_KeyboardTimer = new System.Windows.Forms.Timer();

		#endregion Members

		public GalrozaShuttleControl()
		{
			this.m_ShuttleValue.ValueChanged += new EventHandler(this.OnShuttleValueChanged);
			this.m_ShuttleTimer.Tick += new EventHandler(this.OnShuttleTimerTick);
			// The default is 200 ms between additions to ShuttleValue.
			this.m_ShuttleTimer.Interval = 200;
			this.m_KeyboardTimer.Tick += new EventHandler(this.OnKeyboardTimerTick);
			// The default is 1000 ms before another key press is passed on.
			this.m_KeyboardTimer.Interval = 1000;
		}

		#region Properties
		public int ShuttleValue
		{
			get{return this.m_ShuttleValue.Value;}
			set{this.m_ShuttleValue.Value = value;}
		}

		public int MappedValue
		{
			get{return this.m_ValueMapper.MapGetValue(this.Value);}
			set{this.Value = this.m_ValueMapper.MapSetValue(value);}
		}

		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IValueMapper ValueMapper
		{
			get{return this.m_ValueMapper;}
			// Assigning null restores the linear mapper, so m_ValueMapper is never null.
			set{this.m_ValueMapper = (value==null) ? m_LinearMapper : value;}
		}

		public int SnapValue
		{
			get{return this.m_nSnapValue;}
			set{this.m_nSnapValue = value;}
		}

		public int ShuttleTimerInterval
		{
			get{return this.m_ShuttleTimer.Interval;}
			set{this.m_ShuttleTimer.Interval = value;}
		}

		public int KeyboardTimerInterval
		{
			get{return this.m_KeyboardTimer.Interval;}
			set{this.m_KeyboardTimer.Interval = value;}
		}
		#endregion Properties

		#region Underlying events
		protected virtual void OnShuttleValueChanged(EventArgs e)
		{
			if (this.ShuttleValueChanged != null)
				this.ShuttleValueChanged(this,e);
		}
		#endregion

		#region Overrides
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Only the left button starts the accumulation; releasing any button still stops it
			// and snaps back.
			if (e.Button == MouseButtons.Left)
				this.m_ShuttleTimer.Start();
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp(e);
			this.m_ShuttleTimer.Stop();
			this.Value = this.SnapValue;
		}

		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			// While the keyboard timer runs, further key downs, including auto-repeat, are dropped
			// without reaching the trackbar.
			if (this.m_KeyboardTimer.Enabled) return;

			this.m_KeyboardTimer.Start();
			base.OnKeyDown(e);
		}
		
		protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyUp (e);
			this.m_KeyboardTimer.Stop();
			// Key release both reopens the keyboard gate and returns the trackbar to SnapValue.
			this.Value = this.SnapValue;
		}
		#endregion

		#region Timer Handling
		private void OnShuttleTimerTick(object sender, EventArgs e)
		{
			// With the linear mapper and Value 3, ShuttleValue grows by 3 on each tick; a negative
			// Value makes it shrink.
			this.m_ShuttleValue.Value += this.MappedValue;
		}

		private void OnKeyboardTimerTick(object sender, EventArgs e)
		{
			// The tick only closes the throttle window, which lets the next key down through.
			this.m_KeyboardTimer.Stop();
		}
		#endregion

		#region Forwarding events
		private void OnShuttleValueChanged(object sender,EventArgs e)
		{
			this.OnShuttleValueChanged(e);
		}
		#endregion

		#region Mapper
		/// <summary>
		/// One identity mapper instance shared by all controls; it keeps no state.
		/// </summary>
		private static LinearMapper m_LinearMapper = new LinearMapper();

		public interface IValueMapper
		{
			int MapGetValue(int val);
			int MapSetValue(int val);
		}

		public class LinearMapper : IValueMapper
		{
			public int MapGetValue(int val)
			{
				return val;
			}

			public int MapSetValue(int val)
			{
				return val;
			}
		}

		#endregion
	}
}
