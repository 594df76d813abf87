/*
 * Object that names its theme item, reports its renderer type and resets its renderer.
 */
using System;

namespace WELTETIX.BaseControls.Themes
{
	public interface IRendererClient
	{
		string ThemeItemID { get; set; }
		Type RendererType { get; }
		void ResetRenderer();
	}
}
