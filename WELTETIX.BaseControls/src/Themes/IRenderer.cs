using System.Drawing.Printing;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Declares the basic properties and methods to all renderers.
	/// </summary>
	public interface IRenderer
	{
		/// <summary>
		/// The renderer's name
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Specifies for which control state(s) this
		/// renderer will be made. If a control changes to a state which
		/// won't be supported the basic renderer will be used.
		/// </summary>
		ControlState[] SupportedStates { get; }

		/// <summary>
		/// The renderer's original size
		/// </summary>
		System.Drawing.Size OriginalSize { get; }

		/// <summary>
		/// Specifies in which direction the renderer can be resized.
		/// </summary>
		ResizeOptions ResizeOptions { get; }

		/// <summary>
		/// Region is read only and has no doc comment.
		/// </summary>
		System.Drawing.Region Region { get; }

		/// <summary>
		/// Margins of renderer's inner area.
		/// </summary>
		/// <remarks>
		/// Usually used to place childs in a container
		/// </remarks>
		System.Drawing.Printing.Margins Margins { get; set; }
	}
}
