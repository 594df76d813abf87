using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using WELTETIX.Misc;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// This control base class provides properties those are common to all ElrenoCommon controls.
	/// </summary>
	public class GalrozaControlBase : Control, IGalrozaControl
	{
		#region Instance Members
		/// <summary>
		/// Holds the opacity and ID values so derived controls share one store.
		/// </summary>
		protected ControlsHelper m_ControlsHelper;

		private bool m_bRedraw = true;

		#endregion

		#region Construction
		/// <summary>
		/// A transparent, double-buffered base with no renderer. Theming is added by
		/// GalrozaThemeControl.
		/// </summary>
		public GalrozaControlBase() : base()
		{
			m_ControlsHelper = new ControlsHelper(this);

			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.Opaque, false);
			BackColor = Color.Transparent;
		}
		#endregion

		#region Property Management
		/// <summary>
		/// Control transparency. 
		/// </summary>
		/// <value>
		/// Transparency for control.
		/// 1.0 - transparency 0%. 0.0 - transparency 100%.
		/// </value>
		[DefaultValue(1.0)]
		[TypeConverter(typeof(System.Windows.Forms.OpacityConverter))]
		[Category("Elreno")]
		public virtual double Opacity
		{
			get
			{
				return m_ControlsHelper.Opacity;
			}
			set
			{
				m_ControlsHelper.Opacity = value;
			}
		}

		/// <summary>
		/// Control transparency of child objects.
		/// </summary>
		/// <value>
		/// 1.0 - transparency 0%. 0.0 - transparency 100%.
		/// </value>
		[DefaultValue(1.0)]
		[TypeConverter(typeof(System.Windows.Forms.OpacityConverter))]
		[Category("Elreno")]
		public virtual double OpacityForeground
		{
			get
			{
				return m_ControlsHelper.OpacityForeground;
			}
			set
			{
				m_ControlsHelper.OpacityForeground = value;
			}
		}

		[DefaultValue("")]
		public string ControlID
		{
			get
			{
				return m_ControlsHelper.ControlID;
			}
			set
			{
				m_ControlsHelper.ControlID = value;
			}
		}
		#endregion

		#region IGalrozaControl members
		/// <summary>
		/// Disable/enable painting messages for control.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Redraw
		{
			set
			{
				// Unlike GalrozaUserControl, this setter does not propagate to child controls, and
				// nothing shown here checks it before painting.
				m_bRedraw = value;
			}
			get
			{
				return m_bRedraw;
			}
		}

		public virtual ControlState State
		{
			get
			{
				return ControlsHelper.GetState(this);
			}
		}
		#endregion

		#region Overrides
		override protected void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// A transparent control shows its parent, so any move or resize must repaint it to
			// match the new background.
			this.Invalidate ();
		}

		override protected void OnMove(EventArgs e)
		{
			base.OnMove (e);
			this.Invalidate ();
		}
		#endregion
	}


}
