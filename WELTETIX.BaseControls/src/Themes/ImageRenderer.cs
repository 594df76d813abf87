using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using WELTETIX.Misc.Drawing;
namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Provides a customizable object to draw images, colors and gradients
	/// for each control state.
	/// </summary>
	[ThemeType (typeof (IImageRenderer))]
	public class ImageRenderer : RendererBase, IImageRenderer
	{
		#region Class Data

		/// <summary>
		/// Maps each ControlState to its AreaRenderer; entries are created on first write through
		/// GetArea, so a state with no entry falls back to another state's renderer.
		/// </summary>
		private System.Collections.Hashtable m_AreaRenderers= new System.Collections.Hashtable();
		private CompositeImage.Modes m_BorderResizeMode = CompositeImage.Modes.Stretch;
		private CompositeImage.Modes m_CenterResizeMode = CompositeImage.Modes.Stretch;

		private AreaRendererStyle m_Style = AreaRendererStyle.CompositeImage;

		#endregion
		#region IImageRenderer Members

		/// <summary>
		/// Draws the area into the destination rectangle using the specified
		/// opacity and the state.
		/// </summary>
		/// <param name="e">PaintEventArgs</param>
		/// <param name="rcDest">Rectangle to draw on the e.Graphics.</param>
		/// <param name="state">Area state.</param>
		/// <param name="opacity">The opacity at which to draw the area.</param>
		public virtual void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity)
		{
			// An empty or inverted destination draws nothing, which also covers a client area
			// squeezed to zero by margins.
			if (rcDest.Width <= 0 || rcDest.Height <= 0)
				return;

			// If no state in the fallback chain has a renderer, nothing is drawn.
			AreaRenderer area = GetFallbackArea(state);
			if (area != null)
				area.Draw(e, rcDest, opacity);
		}

        /// <summary>
        /// Gets the set of supported display states of the renderer.
        /// </summary>
        /// <remarks>
        /// <para>
        /// These are the normal, disabled and down states.
        /// </para>
        /// </remarks>
		public override ControlState[] SupportedStates
		{
			get
			{
				return m_States;
			}
		}
        /// <summary>
        /// Only these three states are listed, though the properties below can store renderers for
        /// the checked, hover and indeterminate states as well.
        /// </summary>
        static private ControlState[] m_States = { ControlState.Normal, ControlState.Disabled, ControlState.Down };

        /// <summary>
        /// Size of the normal-state renderer, or Size.Empty when none has been created.
        /// </summary>
        public override Size OriginalSize
		{
			get
			{
				AreaRenderer ar = GetFallbackArea (ControlState.Normal);
				if (ar == null)
					return Size.Empty;
				return ar.OriginalSize;
			}
		}

		public override ResizeOptions ResizeOptions
		{
			get
			{
				// Any style other than NormalImage can stretch to fit; a plain image is reported
				// as not resizable.
				if (Style != AreaRendererStyle.NormalImage)
					return ResizeOptions.Full;
				return ResizeOptions.None;
			}
		}

		/// <summary>
		/// Specifies the style to draw the image.
		/// </summary>
		public AreaRendererStyle Style
		{
			get
			{
				return m_Style;
			}

			set
			{
				// The new value is pushed to every existing state renderer; renderers created
				// later copy it in GetArea, so all states keep one style.
				m_Style = value;
				foreach (DictionaryEntry e in m_AreaRenderers)
					((AreaRenderer)e.Value).Style = value;
			}
		}

		/// <summary>
		/// Specifies how to resize the border area of the image.
		/// </summary>
		public CompositeImage.Modes BorderResizeMode
		{
			get
			{
				return m_BorderResizeMode;
			}

			set
			{
				// Same propagation as Style: existing renderers are updated now, new ones copy the
				// value when created.
				m_BorderResizeMode = value;
				foreach (DictionaryEntry e in m_AreaRenderers)
					((AreaRenderer) e.Value).BorderResizeMode = value;
			}
		}

		/// <summary>
		/// Specifies how to resize the center area of the image.
		/// </summary>
		public CompositeImage.Modes CenterResizeMode
		{
			get
			{
				return m_CenterResizeMode;
			}

			set
			{
				// Same propagation as Style: existing renderers are updated now, new ones copy the
				// value when created.
				m_CenterResizeMode = value;
				foreach (DictionaryEntry e in m_AreaRenderers)
					((AreaRenderer) e.Value).CenterResizeMode = value;
			}
		}

		#endregion

		#region AreaRenderer Helpers

		/// <summary>
		/// An image for the normal state.
		/// </summary>
		public Image Image
		{
			get
			{
				// Reads go through the fallback chain, so a state never set can report another
				// state's value.
				return GetImage(ControlState.Normal);
			}

			set
			{
				// Writes always go to the exact state and create its renderer, so setting a value
				// stops that state falling back.
				SetImage(ControlState.Normal, value);
			}
		}

		/// <summary>
		/// An image for the disabled state. If image is not specified, it falls back to the normal image.
		/// </summary>
		public Image ImageDisabled
		{
			get
			{
				return GetImage(ControlState.Disabled);
			}

			set
			{
				SetImage(ControlState.Disabled, value);
			}
		}

		/// <summary>
		/// An image for the Down state. If image is not specified, it falls back to the normal image.
		/// </summary>
		public Image ImageDown
		{
			get
			{
				return GetImage(ControlState.Down);
			}

			set
			{
				SetImage(ControlState.Down, value);
			}
		}

		/// <summary>
		/// An image for the Hover state. If image is not specified, it falls back to the normal image.
		/// </summary>
		public Image ImageMouseOver
		{
			get
			{
				return GetImage(ControlState.MouseOver);
			}

			set
			{
				SetImage(ControlState.MouseOver, value);
			}
		}

		/// <summary>
		/// An image for the Checked state. If image is not specified, it falls back to the normal image.
		/// </summary>
		public Image ImageChecked
		{
			get
			{
				return GetImage(ControlState.Checked);
			}

			set
			{
				SetImage(ControlState.Checked, value);
			}
		}

		/// <summary>
		/// An image for the CheckedMouseOver state. If image is not specified, it falls back to the normal image.
		/// </summary>
		public Image ImageCheckedMouseOver
		{
			get
			{
				return GetImage(ControlState.CheckedMouseOver);

			}

			set
			{
				SetImage(ControlState.CheckedMouseOver, value);
			}
		}

		/// <summary>
		/// An image for the CheckedDisabled state. If image is not specified, it falls back to the normal image.
		/// </summary>
		public Image ImageCheckedDisabled
		{
			get
			{
				return GetImage(ControlState.CheckedDisabled);
			}

			set
			{
				SetImage(ControlState.CheckedDisabled, value);
			}
		}

		/// <summary>
		/// An image for the CheckedDown state. If image is not specified, it falls back to the normal image.
		/// </summary>
		public Image ImageCheckedDown
		{
			get
			{
				return GetImage(ControlState.CheckedDown);
			}

			set
			{
				SetImage(ControlState.CheckedDown, value);

			}
		}

		/// <summary>
		/// A color for the normal state.
		/// </summary>
		public Color Color
		{
			get
			{
				return GetColor(ControlState.Normal);
			}

			set
			{
				SetColor(ControlState.Normal, value);
			}
		}

		/// <summary>
		/// A color for the disabled state. If color is not specified, it fallbacks to normal color.
		/// </summary>
		public Color ColorDisabled
		{
			get
			{
				return GetColor(ControlState.Disabled);
			}

			set
			{
				SetColor(ControlState.Disabled, value);
			}
		}

		/// <summary>
		/// A color for the Down state. If color is not specified, it fallbacks to normal color.
		/// </summary>
		public Color ColorDown
		{
			get
			{
				return GetColor(ControlState.Down);
			}

			set
			{
				SetColor(ControlState.Down, value);
			}
		}

		/// <summary>
		/// A color for the Hover state. If color is not specified, it fallbacks to normal color.
		/// </summary>
		public Color ColorMouseOver
		{
			get
			{
				return GetColor(ControlState.MouseOver);
			}

			set
			{
				SetColor(ControlState.MouseOver, value);
			}
		}

		/// <summary>
		/// A color for the Checked state. If color is not specified, it fallbacks to normal color.
		/// </summary>
		public Color ColorChecked
		{
			get
			{
				return GetColor(ControlState.Checked);
			}

			set
			{
				SetColor(ControlState.Checked, value);
			}
		}

		/// <summary>
		/// A color for the CheckedMouseOver state. If color is not specified, it fallbacks to normal color.
		/// </summary>
		public Color ColorCheckedMouseOver
		{
			get
			{
				return GetColor(ControlState.CheckedMouseOver);

			}

			set
			{
				SetColor(ControlState.CheckedMouseOver, value);
			}
		}

		/// <summary>
		/// A color for the CheckedDisabled state. If color is not specified,
		/// it falls back to the CheckedState then to the normal color.
		/// </summary>
		public Color ColorCheckedDisabled
		{
			get
			{
				return GetColor(ControlState.CheckedDisabled);
			}

			set
			{
				SetColor(ControlState.CheckedDisabled, value);
			}
		}

		/// <summary>
		/// A color for the CheckedDown state. If color is not specified, it falls back
		/// to the CheckedState color.
		/// </summary>
		public Color ColorCheckedDown
		{
			get
			{
				return GetColor(ControlState.CheckedDown);
			}

			set
			{
				SetColor(ControlState.CheckedDown, value);

			}
		}

		/// <summary>
		/// An alternate color for the normal state.
		/// </summary>
		public Color AlternateColor
		{
			get
			{
				return GetAlternateColor(ControlState.Normal);
			}

			set
			{
				SetAlternateColor(ControlState.Normal, value);
			}
		}

		/// <summary>
		/// An alternate color for the disabled state.
		/// </summary>
		public Color AlternateColorDisabled
		{
			get
			{
				return GetAlternateColor(ControlState.Disabled);
			}

			set
			{
				SetAlternateColor(ControlState.Disabled, value);
			}
		}

		/// <summary>
		/// An alternate color for the Down state.
		/// </summary>
		public Color AlternateColorDown
		{
			get
			{
				return GetAlternateColor(ControlState.Down);
			}

			set
			{
				SetAlternateColor(ControlState.Down, value);
			}
		}

		/// <summary>
		/// An alternate color for the MouseOver state.
		/// </summary>
		public Color AlternateColorMouseOver
		{
			get
			{
				return GetAlternateColor(ControlState.MouseOver);
			}

			set
			{
				SetAlternateColor(ControlState.MouseOver, value);
			}
		}

		/// <summary>
		/// An alternate color for the Checked state.
		/// </summary>
		public Color AlternateColorChecked
		{
			get
			{
				return GetAlternateColor(ControlState.Checked);
			}

			set
			{
				SetAlternateColor(ControlState.Checked, value);
			}
		}

		/// <summary>
		/// An alternate color for the CheckedMouseOver state.
		/// </summary>
		public Color AlternateColorCheckedMouseOver
		{
			get
			{
				return GetAlternateColor(ControlState.CheckedMouseOver);
			}

			set
			{
				SetAlternateColor(ControlState.CheckedMouseOver, value);
			}
		}

		/// <summary>
		/// An alternate color for the CheckedDisabled state.
		/// </summary>
		public Color AlternateColorCheckedDisabled
		{
			get
			{
				return GetAlternateColor(ControlState.CheckedDisabled);
			}

			set
			{
				SetAlternateColor(ControlState.CheckedDisabled, value);
			}
		}

		/// <summary>
		/// An alternate color for the CheckedDown state.
		/// </summary>
		public Color AlternateColorCheckedDown
		{
			get
			{
				return GetAlternateColor(ControlState.CheckedDown);
			}

			set
			{
				SetAlternateColor(ControlState.CheckedDown, value);
			}
		}

		/// <summary>
		/// An rotation angle for the normal state.
		/// </summary>
		public float Angle
		{
			get
			{
				return GetAngle(ControlState.Normal);
			}

			set
			{
				SetAngle(ControlState.Normal, value);
			}
		}

		/// <summary>
		/// An rotation angle for the disabled state.
		/// </summary>
		public float AngleDisabled
		{
			get
			{
				return GetAngle(ControlState.Disabled);
			}

			set
			{
				SetAngle(ControlState.Disabled, value);
			}
		}

		/// <summary>
		/// An rotation angle for the Down state.
		/// </summary>
		public float AngleDown
		{
			get
			{
				return GetAngle(ControlState.Down);
			}

			set
			{
				SetAngle(ControlState.Down, value);
			}
		}

		/// <summary>
		/// An rotation angle for the MouseOver state.
		/// </summary>
		public float AngleMouseOver
		{
			get
			{
				return GetAngle(ControlState.MouseOver);
			}

			set
			{
				SetAngle(ControlState.MouseOver, value);
			}
		}

		/// <summary>
		/// An rotation angle for the Checked state.
		/// </summary>
		public float AngleChecked
		{
			get
			{
				return GetAngle(ControlState.Checked);
			}

			set
			{
				SetAngle(ControlState.Checked, value);
			}
		}

		/// <summary>
		/// An rotation angle for the CheckedMouseOver state.
		/// </summary>
		public float AngleCheckedMouseOver
		{
			get
			{
				return GetAngle(ControlState.CheckedMouseOver);
			}

			set
			{
				SetAngle(ControlState.CheckedMouseOver, value);
			}
		}

		/// <summary>
		/// An rotation angle for the CheckedDisabled state.
		/// </summary>
		public float AngleCheckedDisabled
		{
			get
			{
				return GetAngle(ControlState.CheckedDisabled);
			}

			set
			{
				SetAngle(ControlState.CheckedDisabled, value);
			}
		}

		/// <summary>
		/// An rotation angle for the CheckedDown state.
		/// </summary>
		public float AngleCheckedDown
		{
			get
			{
				return GetAngle(ControlState.CheckedDown);
			}

			set
			{
				SetAngle(ControlState.CheckedDown, value);
			}
		}

		/// <summary>
		/// AreaRenderer object to customize normal state.
		/// </summary>
		public AreaRenderer Normal
		{
			get
			{
				return GetArea(ControlState.Normal);
			}
		}

		/// <summary>
		/// AreaRenderer object to customize disabled state.
		/// </summary>
		public AreaRenderer Disabled
		{
			get
			{
				return GetArea(ControlState.Disabled);
			}
		}

		/// <summary>
		/// AreaRenderer object to customize Down state.
		/// </summary>
		public AreaRenderer Down
		{
			get
			{
				return GetArea(ControlState.Down);
			}
		}

		/// <summary>
		/// AreaRenderer object to customize MouseOver state.
		/// </summary>
		public AreaRenderer MouseOver
		{
			get
			{
				return GetArea(ControlState.MouseOver);
			}
		}

		/// <summary>
		/// AreaRenderer object to customize CheckState state.
		/// </summary>
		public AreaRenderer Checked
		{
			get
			{
				return GetArea(ControlState.Checked);
			}
		}

		/// <summary>
		/// AreaRenderer object to customize CheckedMouseOver state.
		/// </summary>
		public AreaRenderer CheckedMouseOver
		{
			get
			{
				return GetArea(ControlState.CheckedMouseOver);
			}
		}

		/// <summary>
		/// AreaRenderer object to customize CheckedDisabled state.
		/// </summary>
		public AreaRenderer CheckedDisabled
		{
			get
			{
				return GetArea(ControlState.CheckedDisabled);
			}
		}

		/// <summary>
		/// AreaRenderer object to customize CheckedDown state.
		/// </summary>
		public AreaRenderer CheckedDown
		{
			get
			{
				return GetArea(ControlState.CheckedDown);
			}
		}

		/// <summary>
		/// AreaRenderer object to customize Indeterminate state.
		/// </summary>
		public AreaRenderer Indeterminate
		{
			get
			{
				return GetArea(ControlState.Indeterminate);
			}
		}

		/// <summary>
		/// Same as Image property but state needs to be specified.
		/// </summary>
		/// <param name="state">Area state.</param>
		public Image GetImage(ControlState state)
		{
			// Returns null only when no renderer exists anywhere in the fallback chain.
			AreaRenderer ar = GetFallbackArea(state);
			if (ar == null)
				return null;
			return ar.Image;
		}

		/// <summary>
		/// Same as Image property but state needs to be specified.
		/// </summary>
		/// <param name="state">Area state.</param>
		/// <param name="image">Image to set.</param>
		public void SetImage(ControlState state, Image image)
		{
			GetArea(state).Image = image;
		}

		/// <summary>
		/// Same as ColorBlend property but state needs to be specified.
		/// </summary>
		/// <param name="state">Area state.</param>
		public ColorBlend GetColorBlend(ControlState state)
		{
			AreaRenderer ar = GetFallbackArea(state);
			if (ar == null)
				return null;
			return ar.ColorBlend;
		}

		/// <summary>
		/// Same as ColorBlend property but state needs to be specified.
		/// </summary>
		/// <param name="state">Area state.</param>
		/// <param name="cb">Color blend to set.</param>
		public void SetColorBlend(ControlState state, ColorBlend cb)
		{
			GetArea(state).ColorBlend = cb;
		}

		/// <summary>
		/// Same as rotation Angle property but state needs to be specified.
		/// </summary>
		/// <param name="state">Area state.</param>
		public float GetAngle(ControlState state)
		{
			// Returns 0 when no renderer exists in the fallback chain.
			AreaRenderer ar = GetFallbackArea(state);
			if (ar == null)
				return 0;
			return ar.Angle;
		}

		/// <summary>
		/// Same as rotation Angle property but state needs to be specified.
		/// </summary>
		/// <param name="state">Area state.</param>
		/// <param name="angle">Rotation angle to set.</param>
		public void SetAngle (ControlState state, float angle)
		{
			GetArea(state).Angle = angle;
		}

		/// <summary>
		/// Same as Color property but state needs to be specified.
		/// </summary>
		/// <param name="state">Area state.</param>
		public Color GetColor(ControlState state)
		{
			// Returns Color.Empty when no renderer exists in the fallback chain.
			AreaRenderer ar = GetFallbackArea(state);
			if (ar == null)
				return Color.Empty;
			return ar.Color;
		}

		/// <summary>
		/// Same as Color property but state needs to be specified.
		/// </summary>
		/// <param name="state">Area state.</param>
		/// <param name="c">Color to set.</param>
		public void SetColor (ControlState state, Color c)
		{
			GetArea(state).Color = c;
		}

		/// <summary>
		/// Same as AlternateColor property but state needs to be specified.
		/// </summary>
		/// <param name="state">Area state.</param>
		public Color GetAlternateColor(ControlState state)
		{
			AreaRenderer ar = GetFallbackArea(state);
			if (ar == null)
				return Color.Empty;
			return ar.AlternateColor;
		}

		/// <summary>
		/// Same as AlternateColor property but state needs to be specified.
		/// </summary>
		/// <param name="state">Area state.</param>
		/// <param name="c">Alternate color to set.</param>
		public void SetAlternateColor (ControlState state, Color c)
		{
			GetArea(state).AlternateColor = c;
		}

		#endregion
		#region Private

        /// <summary>
        /// Returns the appropriate <see cref="AreaRenderer"/> by consulting
        /// the specified state's fallback chain.
        /// </summary>
        ///	<param name="state">The state for which to retrieve the AreaRenderer.</param>
        ///	<returns>The AreaRenderer.</returns>
        public AreaRenderer GetFallbackArea(ControlState state)
        {
            // The hashtable is passed with the state; the fallback order is decided by
            // ControlStateHelper.
            return (AreaRenderer)ControlStateHelper.GetFallbackObject(m_AreaRenderers, state);
        }

        /// <summary>
        /// Returns the renderer stored for exactly this state, creating and storing one if missing.
        /// Unlike GetFallbackArea it never returns null.
        /// </summary>
        private AreaRenderer GetArea(ControlState state)
        {
            object ar = m_AreaRenderers[state];
            if (ar != null)
                return (AreaRenderer)ar;

            // The renderer is stored before it is configured; both happen on the same call before
            // it is returned.
            AreaRenderer newAr = new AreaRenderer();
            m_AreaRenderers[state] = newAr;

            newAr.Owner = this;
            // A new renderer copies the current shared settings so it matches the states created
            // earlier.
            newAr.Style = Style;
            newAr.BorderResizeMode = BorderResizeMode;
            newAr.CenterResizeMode = CenterResizeMode;

            return newAr;
        }

		#endregion
    }
}
