/*
 * Abstract base for check-style buttons that keeps a checked flag, folds it into the control state
 * used for drawing, and raises CheckedChanged through OnCheckedChanged. A click calls the
 * subclass's HandleClickEvent only when AutoCheck is on and the pointer is over the hit region;
 * the subclass decides how Checked changes. Changing Appearance or Text resets the cached
 * renderer. For non-button appearance, auto-sizing is computed from the renderer's image size and
 * the measured caption.
 */
namespace WELTETIX.BaseControls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using WELTETIX.BaseControls.Themes;

	/// <summary>
	///		Base class for controls which provide check functionality, such as <see cref="GalrozaCheckBox"/>,
	///		<see cref="GalrozaRadioButton"/>.
	/// </summary>
	[DefaultEvent("CheckedChanged")]
	public abstract class GalrozaCheckable : GalrozaButtonBase
	{
		#region Constants
		private const int DEFAULT_X_CHECKED_10FOOT = 0;
		private const int DEFAULT_Y_CHECKED_10FOOT = 0;
		private const int DEFAULT_X_CHECKED_2FOOT  = 0;
		private const int DEFAULT_Y_CHECKED_2FOOT  = 0;
		#endregion

		#region Constructors
		protected GalrozaCheckable()
		{
		}
		#endregion

		#region Events
		[Category("Brightline")]
		public event EventHandler CheckedChanged;
		#endregion

		#region Properties
		[
			DefaultValue(Appearance.Normal),
			Category("Appearance")
		]
		public Appearance Appearance
		{
			get
			{
				return m_Appearance;
			}
			set
			{
				m_Appearance = value;

				// Reset cached renderer if any.
				ResetRenderer();
			}
		}

		private bool m_bAutoCheck = true;
		public bool AutoCheck
		{
			get { return m_bAutoCheck; }
			set { m_bAutoCheck = value; }
		}

		public abstract bool Checked
		{
			get;
			set;
		}

		/// <summary>
		/// Combines the base flags with ControlState.Checked, so callers reading State see the
		/// checked condition alongside hover, pressed or disabled flags.
		/// </summary>
		public override ControlState State
		{
			get
			{
				ControlState state = base.State;

				if (Checked)
				{
					state |= ControlState.Checked;
				}
				return state;
			}
		}

		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;

				// Reset cached renderer if any.
				ResetRenderer();
			}
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// HandleClickEvent runs before base.OnClick, so Click subscribers already see the updated
		/// Checked value.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			if (AutoCheck && IsMouseOverHitRegion())
			{
				HandleClickEvent();
			}

			base.OnClick(e);
		}
		#endregion

		#region Method
		protected abstract void HandleClickEvent();

		protected virtual void OnCheckedChanged(EventArgs e)
		{
			if (CheckedChanged != null)
			{
				CheckedChanged(this, e);
			}
		}
		#endregion

		#region ISupportAutoSize Members
		/// <summary>
		/// With Appearance.Button the base sizing applies, because the control then draws as an
		/// ordinary button.
		/// </summary>
		public override AutoSizeHelper AutoSizeHelper
		{
			get
			{
				if (Appearance == Appearance.Button)
				{
					return base.AutoSizeHelper;
				}

				IButtonRenderer renderer = Renderer;
				Size buttonSize = renderer.OriginalSize;
				Size textSize = renderer.GetTextSize(DefaultGraphics, Text);

				// Image and caption sit side by side: a 13x13 image with 40x16 text gives 53x16.
				buttonSize.Width += textSize.Width;
				if (buttonSize.Height < textSize.Height)
				{
					buttonSize.Height = textSize.Height;
				}

				return new AutoSizeHelper(buttonSize, true, true);
			}
		}
		#endregion

		#region Dispose support
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Visual designer support
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#region Boolean Fields
		private Appearance m_Appearance = Appearance.Normal;
		#endregion

		#region Object Fields
		private Graphics m_Graphics;
		#endregion

		#region Graphics
		/// <summary>
		/// Created on first use and then reused for every text measurement in AutoSizeHelper.
		/// </summary>
		private Graphics DefaultGraphics
		{
			get
			{
				if (m_Graphics == null)
				{
					m_Graphics = CreateGraphics();
				}
				return m_Graphics;
			}
		}
		#endregion // Graphics

		#region Class Data
		private System.ComponentModel.Container components = null;
		#endregion
	}
}
