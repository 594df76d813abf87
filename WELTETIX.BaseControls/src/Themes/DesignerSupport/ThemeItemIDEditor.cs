using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace WELTETIX.BaseControls.Themes.DesignerSupport
{
	/// <summary>
	/// Drop-down editor that lists the theme item ids available for a renderer client.
	/// </summary>
	public class ThemeItemIDEditor : UITypeEditor
	{
		// Override the GetEditStyle method to specify a drop-down list.
		[PermissionSet (SecurityAction.Demand, Name="FullTrust")]
		public override UITypeEditorEditStyle GetEditStyle (ITypeDescriptorContext context) 
		{
			return UITypeEditorEditStyle.DropDown;
		}

		private IWindowsFormsEditorService m_edSvc = null;

		// Override the EditValue method.
		[PermissionSet (SecurityAction.Demand, Name="FullTrust")]
		public override object EditValue (
			ITypeDescriptorContext context, 
			IServiceProvider provider, object 
			value)
		{
			// Only string or null values are edited; any other value is returned unchanged.
			if (value == null || value.GetType () == typeof (string))
			{
				// Get the editor service.
				m_edSvc = (IWindowsFormsEditorService)
					provider.GetService (typeof (IWindowsFormsEditorService));
			
				// If the editor is available, create the control and use it.
				if (m_edSvc != null)
				{
					ListBox listbox = new ListBox ();
					listbox.SelectedIndexChanged += new EventHandler (listbox_SelectedIndexChanged);
					FillListBox (listbox, context.Instance as IRendererClient);
					if (value != null)
						listbox.SelectedItem = value;

					// DropDownControl blocks until the drop-down closes; selecting an item closes
					// it through listbox_SelectedIndexChanged.
					m_edSvc.DropDownControl (listbox);

					// Clean the reference.
					m_edSvc = null;

					// Take the selected item; the "<None>" entry means no value.
					int n = listbox.SelectedIndex;
					// Index 0 is the "<None>" entry, and -1 means nothing was selected; both give
					// null. When the entry is not offered, index 0 is the first real id.
					if (n > 0 || (n == 0 && !IsEmptyThemeAllowed))
						value = listbox.Items [n];
					else
						value = null;
				}
			}

			return value;
		}

		/// <summary>
		/// Subclasses return false to leave out the "&lt;None&gt;" entry.
		/// </summary>
		protected virtual bool IsEmptyThemeAllowed
		{
			get
			{
				return true;
			}
		}

		void FillListBox (ListBox listbox, IRendererClient rc)
		{
			if (IsEmptyThemeAllowed)
				listbox.Items.Add ("<None>");
			// rc is null when the edited instance is not an IRendererClient; no ids are then
			// listed.
			if (rc == null)
				return;
			IDictionaryEnumerator enumerator = Theme.GlobalInstance.GetEnumerator (rc.RendererType);
			if (enumerator == null)
				return;
			while (enumerator.MoveNext ())
			{
				listbox.Items.Add (enumerator.Key);
			}
		}


		/// <summary>
		/// Closes the drop-down as soon as the selection changes, so one click picks a value.
		/// </summary>
		private void listbox_SelectedIndexChanged (object sender, EventArgs e)
		{
			if (m_edSvc != null)
				m_edSvc.CloseDropDown ();
		}
	}
}
