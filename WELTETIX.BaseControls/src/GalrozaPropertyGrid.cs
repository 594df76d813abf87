/*
 * Shows one editor row per property descriptor, either for a single object or for every item of a
 * list, and keeps an undo history of edits. Setting DataSource or DataMembers rebuilds the rows
 * through UpdateData. Each GalrozaPropertyEdit is bound to a reference item, and rows whose values
 * differ across list items are flagged as mixed. When a row reports a change, OnValueChanged
 * pushes the old value onto the undo stack, copies every non-mixed row's value from the reference
 * item to all list items, and re-raises the change through ValueChanged. GalrozaPropertyDescriptor
 * wraps existing descriptors to choose which properties appear, with what caption and whether they
 * are read-only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc;
using WELTETIX.Translation;

namespace WELTETIX.BaseControls
{
	public class GalrozaPropertyGrid : GalrozaScrollContainer
	{
		public delegate void ValueChangedEventHandler (
			GalrozaPropertyEdit sender,
			object dataSource,
			PropertyDescriptor dataMember,
			object oldValue,
			object newValue);

		/// <summary>
		/// Backing delegate for ValueChanged; it stays null until a handler is added, which is why
		/// OnValueChanged checks it before invoking.
		/// </summary>
		private ValueChangedEventHandler OnValueChangedEvent;

		public event ValueChangedEventHandler ValueChanged
		{
			add { OnValueChangedEvent += value; }
			remove { OnValueChangedEvent -= value; }
		}

		/// <summary>
		/// One undo entry: the property name used to look the descriptor up again, the value to
		/// restore (a single old value, or an ArrayList holding one value per list item in list
		/// order), and the row to refresh afterwards.
		/// </summary>
		private class __UndoItem
		{
			public string Name;
			public object Value;
			public GalrozaPropertyEdit Edit;

			public __UndoItem(string name, object val, GalrozaPropertyEdit edit)
			{
				Name = name;
				Value = val;
				Edit = edit;
			}
		}
		
		private object m_DataSource = null;
		/// <summary>
		/// Holds __UndoItem entries with the newest on top; UpdateData clears it, so undo never
		/// reaches across a change of data source or members.
		/// </summary>
		private Stack m_Undo = new Stack();
		private PropertyDescriptorCollection m_DataMembers = null;
		/// <summary>
		/// The object every row is bound to: DataSource itself, or its first element when
		/// DataSource is a list, or null for an empty list.
		/// </summary>
		private object m_RefItem = null;
		private System.ComponentModel.Container components = null;

		public GalrozaPropertyGrid()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The hooks are attached once the control is created, and the immediate OnLocalize call
		/// applies the current culture without waiting for a change event.
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			MouseWheel += new MouseEventHandler (this.ScrollManager.HandleMouseWheel);

			Translator.Global.CultureChanged += new CultureChangedEventHandler (OnLocalize);

			OnLocalize (Translator.Global.CurrentCulture);
		}

		private void InitializeComponent()
		{
			this.AutoScroll = true;
			this.BackColor = Color.WhiteSmoke;
			this.Name = "PropertyGrid";
			this.Width = 260;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public object DataSource
		{
			get { return m_DataSource; }
			set
			{
				m_DataSource = value;

				UpdateData ();
			}
		}

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public PropertyDescriptorCollection DataMembers
		{
			get { return m_DataMembers; }
			set
			{
				m_DataMembers = value;

				UpdateData ();
			}
		}

		/// <summary>
		/// Both setters call this, so each assignment discards all rows and all undo history; no
		/// rows are built until both DataSource and DataMembers are non-null.
		/// </summary>
		private void UpdateData ()
		{
			SuspendLayout ();

			m_Undo.Clear();

			// Walks backwards so RemoveAt does not shift the indices still to be visited; child
			// controls that are not edits stay in place.
			for (int i = Controls.Count - 1; i >= 0; i--)
			{
				GalrozaPropertyEdit edit = Controls [i] as GalrozaPropertyEdit;
				if (edit != null)
				{
					Controls.RemoveAt(i);
					edit.Dispose ();
				}
			}


			if (m_DataSource != null && m_DataMembers != null)
			{
				IList dataSource = m_DataSource as IList;

				if (dataSource != null)
					m_RefItem = dataSource.Count > 0 ? dataSource [0] : null;
				else
					m_RefItem = m_DataSource;

				int top = 0;

				// Rows are stacked top to bottom in descriptor order, each starting at the
				// previous row's Bottom, and the grid's height becomes the total.
				foreach (PropertyDescriptor p in m_DataMembers)
				{
					GalrozaPropertyEdit edit = new GalrozaPropertyEdit ();

					edit.Localize += new GalrozaPropertyEdit.LocalizeEventHandler(OnLocalize);
					edit.ValueChanged += new GalrozaPropertyEdit.ValueChangedEventHandler (OnValueChanged);
					edit.DataSource = m_RefItem;
					edit.DataMember = p;

					// Enums offer all their defined values and bools offer false and true; other
					// types keep whatever the edit supplies.
					if (p.PropertyType.IsEnum)
						edit.DataMemberValues = Enum.GetValues(p.PropertyType);

					if (p.PropertyType == typeof (bool))
						edit.DataMemberValues = new bool [] { false, true };

					edit.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
					edit.BackColor = this.BackColor;

					edit.Location = new Point (0, top);
					edit.Width = this.DisplayRectangle.Width;

					Controls.Add (edit);
					top = edit.Bottom;

					// For lists, collect the distinct values of this property across all items in
					// an ArrayList used as a set.
					if (dataSource != null)
					{
						object refVal = edit.DataMember.GetValue(m_RefItem);

						ArrayList values = new ArrayList ();
						values.Add (refVal);

						object val = null;
						for (int i = 1; i < dataSource.Count; i++)
						{
							object dsVal = edit.DataMember.GetValue(dataSource [i]);

							// Compares references, so equal boxed values still count as different
							// here; the set check then merges those that are equal.
							if (val != dsVal)
							{
								val = dsVal;
								if (!values.Contains (dsVal))
									values.Add (dsVal);
							}
						}

						// Example: if three items hold 3, 3 and 5, values becomes [3, 5]. The row
						// then gets [3, 5] followed by its previous DataMemberValues as one extra
						// element, and is flagged as mixed.
						if (values.Count > 1)
						{
							ArrayList newValues = new ArrayList (values);
							newValues.Add (edit.DataMemberValues);

							edit.DataMemberValues = newValues;
							edit.MultipleValues = true;
						}
					}
				}
				Height = top;
			}

			ResumeLayout(true);
		}

		public bool CanUndo { get { return m_Undo.Count > 0; } }
		public bool CanRedo { get { return false; } }

		/// <summary>
		/// Restores the most recent entry; the descriptor is found again by name in the current
		/// DataMembers.
		/// </summary>
		public void Undo ()
		{
			if (m_Undo.Count == 0) return;

			__UndoItem item = m_Undo.Pop () as __UndoItem;

			PropertyDescriptor dp = m_DataMembers.Find(item.Name, false);

			// A per-item list is written back by index, the i-th saved value to the i-th item,
			// which relies on DataSource still having that many items; the row is then shown as
			// mixed again.
			if (item.Value is IList)
			{
				IList ds = m_DataSource as IList;
				IList values = item.Value as IList;

				for (int i = 0; i < values.Count; i++)
				{
					dp.SetValue(ds [i], values [i]);
				}
				item.Edit.UpdateData ();
				item.Edit.MultipleValues = true;
			}
			else
			{
				// A single value was recorded from the reference item and is written back to every
				// list item, or to the reference item alone.
				IList ds = m_DataSource as IList;
				if (ds != null)
				{
					foreach (object o in ds)
						dp.SetValue (o, item.Value);
				}
				else
					dp.SetValue (m_RefItem, item.Value);
				item.Edit.UpdateData ();
			}
		}

		public void Redo () {}


		/// <summary>
		/// Runs on a culture change: each row is handed the descriptor from DataMembers whose name
		/// matches its own under a case-sensitive comparison, then the grid repaints.
		/// </summary>
		private void OnLocalize(CultureInfo culture)
		{
			foreach (Control c in Controls)
			{
				GalrozaPropertyEdit pe = c as GalrozaPropertyEdit;

				if (pe != null)
				{
					foreach (PropertyDescriptor p in m_DataMembers)
					{
						if (string.Compare(pe.DataMember.Name, p.Name) == 0)
						{
							pe.DataMember = p;
							break;
						}
					}
				}
			}
			Refresh();
		}

		/// <summary>
		/// Handler for each row's Localize event; it returns null for every value.
		/// </summary>
		private string OnLocalize (object dataSource, PropertyDescriptor dataMember, object dataValue)
		{
			return null;
		}

		/// <summary>
		/// The order is: record undo, propagate to list items, then notify listeners, so listeners
		/// see the list already updated.
		/// </summary>
		private void OnValueChanged(GalrozaPropertyEdit sender, object dataSource, PropertyDescriptor dataMember, object oldValue, object newValue)
		{
			// A null old value is taken to mean a mixed-value edit, so every item's current value
			// is saved for undo when DataSource is a collection.
			if (oldValue == null && m_DataSource is ICollection)
			{
				ICollection ds = m_DataSource as ICollection;
				ArrayList values = new ArrayList (ds.Count);

				foreach (object o in ds)
				{
					values.Add (dataMember.GetValue (o));
				}

				m_Undo.Push (new  __UndoItem (dataMember.Name, values, sender));
			}
			else
			{
				m_Undo.Push (new  __UndoItem (dataMember.Name, oldValue, sender));
			}

			// This applies to every row that is not showing mixed values, not only the sender: the
			// reference item's current value is copied onto all list items. With a single object
			// nothing is copied.
			foreach (Control c in Controls)
			{
				GalrozaPropertyEdit edit = c as GalrozaPropertyEdit;

				if (edit != null && !edit.MultipleValues)
				{
					IList dataSource2 = m_DataSource as IList;

					if (dataSource2 != null)
					{
						object val = edit.DataMember.GetValue(edit.DataSource);

						foreach (object o in dataSource2)
						{
							edit.DataMember.SetValue(o, val);
						}
					}
				}
			}

			if (OnValueChangedEvent != null)
				OnValueChangedEvent (sender, dataSource, dataMember, oldValue, newValue);
		}
	}

	/// <summary>
	/// Wraps another descriptor, replacing only its caption and read-only flag; reads, writes,
	/// resets and type queries pass through to the wrapped descriptor.
	/// </summary>
	public class GalrozaPropertyDescriptor : PropertyDescriptor
	{
		private PropertyDescriptor m_Desc;
		private string m_DisplayName;
		private bool m_IsReadOnly;

		/// <summary>
		/// Builds a collection in the order of names: a leading '-' makes the property read-only,
		/// '+' makes it writable, and no prefix keeps the original setting. Matching is
		/// case-sensitive and unknown names are dropped, so the result is null when component is
		/// null or nothing matches. Example: {"-Id", "+Name", "Size"} gives Id read-only, Name
		/// writable and Size unchanged.
		/// </summary>
		public static PropertyDescriptorCollection GetProperties (object component, string [] names)
		{
			if (component == null) return null;

			PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties (component);

			List<GalrozaPropertyDescriptor> newDescriptors = new List<GalrozaPropertyDescriptor>();

			foreach (string name in names)
			{
				if (name [0] == '-')
				{
					PropertyDescriptor p = descriptors.Find(name.Substring(1), false);

					if (p != null)
					{
						newDescriptors.Add (new GalrozaPropertyDescriptor (p, true));
					}
				}
				else if (name [0] == '+')
				{
					PropertyDescriptor p = descriptors.Find(name.Substring(1), false);

					if (p != null)
					{
						newDescriptors.Add (new GalrozaPropertyDescriptor (p, false));
					}
				}
				else
				{
					PropertyDescriptor p = descriptors.Find(name, false);

					if (p != null)
					{
						newDescriptors.Add (new GalrozaPropertyDescriptor (p));
					}
				}
			}

			if (newDescriptors.Count == 0)
				return null;
			else
				return new PropertyDescriptorCollection (newDescriptors.ToArray());
		}

		public GalrozaPropertyDescriptor(PropertyDescriptor desc) : this (desc, desc.DisplayName, desc.IsReadOnly) {}
		public GalrozaPropertyDescriptor(PropertyDescriptor desc, string displayName) : this (desc, displayName, desc.IsReadOnly) {}
		public GalrozaPropertyDescriptor(PropertyDescriptor desc, bool isReadOnly) : this (desc, desc.DisplayName, isReadOnly) {}

		/// <summary>
		/// base(desc) takes the wrapped descriptor's name and attributes; the overrides below then
		/// use the stored caption and flag.
		/// </summary>
		public GalrozaPropertyDescriptor(PropertyDescriptor desc, string displayName, bool isReadOnly) : base (desc)
		{
			m_Desc = desc;
			m_DisplayName = displayName;
			m_IsReadOnly = isReadOnly;
		}

		public override bool IsReadOnly  { get  { return m_IsReadOnly; } }
		public override string DisplayName { get { return m_DisplayName; } }
		public override bool CanResetValue(object component) { return m_Desc.CanResetValue (component); }
		public override Type PropertyType { get { return m_Desc.PropertyType; } }
		public override Type ComponentType { get { return m_Desc.ComponentType; } }
		public override void ResetValue(object component) { m_Desc.ResetValue (component); }
		public override bool ShouldSerializeValue(object component) { return m_Desc.ShouldSerializeValue (component); }
		public override void SetValue(object component, object value) { m_Desc.SetValue (component, value); }
		public override object GetValue(object component) { return m_Desc.GetValue (component); }
	}
}
