/*
 * A cell that shows and edits the items of its bound list through reflection.
 * DisplayTextPropertyName and ImagePropertyName name properties on each item, and their
 * PropertyInfo is looked up on first use and cached. Changing either name clears that cache and
 * raises OnVisualChanged. GetDisplayText reuses GetEditValue, so the display text is the property
 * value only when that value is a string.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using WELTETIX.Misc.Util;
using WELTETIX.BaseControls;
using WELTETIX.Misc.Drawing;
using WELTETIX.BaseControls.Themes;



namespace WELTETIX.BaseControls.GCellView {
	public class GCell : GCellBase {
		private string m_DisplayTextPropertyName;
		private string m_ImagePropertyName;

		/// <summary>
		/// Taken from the type of the first item accessed and reused for every index, so all items
		/// are expected to expose this same property; reflection throws on GetValue for an
		/// unrelated type.
		/// </summary>
		System.Reflection.PropertyInfo m_DisplayTextPropertyInfo;
		System.Reflection.PropertyInfo m_ImagePropertyInfo;

		public GCell() {
		}
		/// <summary>
		/// Only the names are copied; the cached PropertyInfo objects are rebuilt lazily by the
		/// clone.
		/// </summary>
		public GCell(GCell ACell) : base(ACell) {
			this.DisplayTextPropertyName = ACell.DisplayTextPropertyName;
			this.ImagePropertyName = ACell.ImagePropertyName;
		}
		public override object Clone() {
			return new GCell(this);
		}

		public string DisplayTextPropertyName {
			get { return this.m_DisplayTextPropertyName; }
			set {
				if (this.m_DisplayTextPropertyName != value) {
					this.m_DisplayTextPropertyInfo = null;
					this.m_DisplayTextPropertyName = value;
					this.OnVisualChanged();
				}
			}
		}
		public string ImagePropertyName {
			get { return this.m_ImagePropertyName; }
			set {
				if (this.m_ImagePropertyName != value) {
					this.m_ImagePropertyInfo = null;
					this.m_ImagePropertyName = value;
					this.OnVisualChanged();
				}
			}
		}



		//Overrides
		#region Data Access
		protected override object GetEditValue(int Index) {
			// With no property name set, the item's own ToString is the edit value. An unknown
			// property name, a null list or a null item yields null.
			if (this.List != null) {
				object objItem = this.List[Index];
				if (objItem != null) {
					if (this.m_DisplayTextPropertyInfo == null) {
						if (this.m_DisplayTextPropertyName == null)
							return objItem.ToString();
						this.m_DisplayTextPropertyInfo = objItem.GetType().GetProperty(this.m_DisplayTextPropertyName);
						if (this.m_DisplayTextPropertyInfo == null)
							return null;
					}
					return this.m_DisplayTextPropertyInfo.GetValue(objItem, null);
				}
			}
			return null;
		}
		/// <summary>
		/// Returns false instead of throwing when there is no list, item, property name or matching
		/// property, and true once the value is written.
		/// </summary>
		protected override bool SetEditValue(int Index, object Value) {
			if (this.List != null) {
				object objItem = this.List[Index];
				if (objItem != null) {
					if (this.m_DisplayTextPropertyInfo == null) {
						if (this.m_DisplayTextPropertyName == null)
							return false;
						this.m_DisplayTextPropertyInfo = objItem.GetType().GetProperty(this.m_DisplayTextPropertyName);
						if (this.m_DisplayTextPropertyInfo == null)
							return false;
					}
					this.m_DisplayTextPropertyInfo.SetValue(objItem, Value, null);
					return true;
				}
			}
			return false;
		}
		#endregion

		#region DisplayText and Image
		/// <summary>
		/// The "as string" cast means non-string property values, such as an int, give null display
		/// text.
		/// </summary>
		protected override string GetDisplayText(int Index) {
			return this.GetEditValue(Index) as string;
		}
		/// <summary>
		/// Follows the same lazy lookup as the text property; a property value that is not an Image
		/// gives null.
		/// </summary>
		protected override System.Drawing.Image GetImage(int Index) {
			object objItem = this.List[Index];
			if (objItem != null) {
				if (this.m_ImagePropertyInfo == null) {
					if (this.m_ImagePropertyName == null)
						return null;
					this.m_ImagePropertyInfo = objItem.GetType().GetProperty(this.m_ImagePropertyName);
					if (this.m_ImagePropertyInfo == null)
						return null;
				}
				return this.m_ImagePropertyInfo.GetValue(objItem, null) as System.Drawing.Image;
			}
			return null;
		}
		#endregion
	}
}
