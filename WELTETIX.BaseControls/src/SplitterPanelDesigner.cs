/*
 * Design-time behavior for a SplitterPanel inside a SplitContainer. Initialize caches the panel,
 * the designer host and the parent container's designer, and subscribes to component-change
 * notifications that Dispose removes again. The panel is locked in place and refuses to take child
 * designers. It paints a dashed edge when it has no border of its own. Drag entry and drop mark
 * this panel as the container designer's selected panel, and the Selected property draws or erases
 * a dashed frame inset by 4 pixels. The property grid hides Modifiers and a design-time Name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace WELTETIX.BaseControls
{
	/// <summary>Designer for SplitterPanel control.</summary>
	internal class SplitterPanelDesigner : ParentControlDesigner
	{
		#region Private Fields

		private IDesignerHost m_DesignerHost;
		private SplitContainerDesigner m_SplitContainerDesigner;
		private SplitterPanel m_SplitterPanel;
		private bool m_bSelected;
		/// <summary>
		/// Text that DrawWaterMark measures; it is assigned through the Name property.
		/// </summary>
		private string m_Name;

		#endregion

		#region Constructor

		// Constructor
		public SplitterPanelDesigner()
		{
		}
		#endregion

		#region Public Methods

		public override void Initialize( IComponent component )
		{
			base.Initialize(component);
			m_SplitterPanel = (SplitterPanel)component;
			m_DesignerHost = (IDesignerHost)component.Site.GetService( typeof(IDesignerHost) );
			// Null when the parent's designer is not a SplitContainerDesigner, because the result
			// comes from an as-cast.
			m_SplitContainerDesigner = m_DesignerHost.GetDesigner( m_SplitterPanel.Parent ) as SplitContainerDesigner;
			
			IComponentChangeService changeService = (IComponentChangeService)GetService( typeof(IComponentChangeService) );
			
			if (changeService != null)
				changeService.ComponentChanged += new ComponentChangedEventHandler( OnComponentChanged );
		}

		protected override void Dispose( bool disposing )
		{
			// Unsubscribes the handler added in Initialize so that change notifications stop
			// reaching this designer after disposal.
			IComponentChangeService changeService = (IComponentChangeService)GetService( typeof(IComponentChangeService) );
			
			if (changeService != null)
				changeService.ComponentChanged -= new ComponentChangedEventHandler( OnComponentChanged );		

			base.Dispose( disposing );			
		}
		#endregion

		#region Internal Properties

		internal string Name 
		{
			get { return m_Name; }
			set { m_Name = value; } 
		}

		/// <summary>
		/// Setting this paints straight onto the control: true draws the inset dashed frame, and
		/// false paints over it in the back color.
		/// </summary>
		internal bool Selected 
		{
			get { return m_bSelected; }
			set 
			{
				m_bSelected = value;
				if( m_bSelected )
				{
					DrawSelectedBorder();
				}
				else 
				{
					EraseBorder();
				}				
			}
		}
		#endregion
		#region Protected Properties

		public override SelectionRules SelectionRules 
		{ 
			get 
			{ 
				SelectionRules selectionRules = SelectionRules.None;
				
				// Locked keeps the designer from letting the panel be moved or resized while the
				// split container owns its position.
				if (Control.Parent is SplitContainer) 
					selectionRules = SelectionRules.Locked;
				
				return selectionRules; 
			} 
		}
		#endregion

		#region Protected Methods

		public override bool CanParent(Control control)
		{
			return false;
		}

		public override bool CanParent(ControlDesigner controlDesigner)
		{
			return false;
		}

		/// <summary>
		/// Only a SplitContainerDesigner is accepted as parent.
		/// </summary>
		public override bool CanBeParentedTo(IDesigner parentDesigner) 
		{
			if (parentDesigner is SplitContainerDesigner)
				return true;

			return false;
		}

		protected override void OnDragDrop(DragEventArgs de) 
		{ 
			if (InheritanceAttribute == InheritanceAttribute.InheritedReadOnly) 
			{ 
				de.Effect = DragDropEffects.None; 
				return; 
			} 

			// Tells the container designer which of its panels received the drop.
			m_SplitContainerDesigner.Selected = m_SplitterPanel;
			
			base.OnDragDrop(de); 
		} 

		protected override void OnDragEnter(DragEventArgs de) 
		{ 
			if (InheritanceAttribute == InheritanceAttribute.InheritedReadOnly) 
			{ 
				de.Effect = DragDropEffects.None; 
				return; 
			} 

			DrawSelectedBorder();
			
			m_SplitContainerDesigner.Selected = m_SplitterPanel;
			
			base.OnDragEnter(de); 
		}

		protected override void OnDragLeave(EventArgs e) 
		{ 
			if (InheritanceAttribute == InheritanceAttribute.InheritedReadOnly) 
			{ 
				return; 
			} 

			// Removes the frame drawn in OnDragEnter.
			EraseBorder();
			
			base.OnDragLeave(e); 
		} 

		protected override void OnDragOver(DragEventArgs de) 
		{ 
			if (InheritanceAttribute == InheritanceAttribute.InheritedReadOnly) 
			{ 
				de.Effect = DragDropEffects.None; 
				return; 
			} 
			
			base.OnDragOver(de); 
		}

		protected override void OnMouseHover()
		{
			if (m_SplitContainerDesigner != null)
				m_SplitContainerDesigner.SplitterPanelHover();
		}

		protected override void OnPaintAdornments( PaintEventArgs pe )
		{
			base.OnPaintAdornments(pe);

			// A dashed outline marks the panel's edges only when it has no border of its own.
			if (m_SplitterPanel.BorderStyle == BorderStyle.None) 
			{
				DrawBorder(pe.Graphics);
			}

			// Draw a selected border?
			if (m_bSelected)
				DrawSelectedBorder();

			// Draw watermark if no controls
			if (m_SplitterPanel.Controls.Count == 0)
			{
				DrawWaterMark(pe.Graphics);
			}		
		}

		protected override void PostFilterProperties(IDictionary properties)
		{
			// Modifiers is removed entirely. A design-time Name is kept but made non-browsable and
			// is not serialized, replaced by a copy carrying those attributes.
			properties.Remove("Modifiers");		
			
			foreach( DictionaryEntry entry in properties )
			{
				PropertyDescriptor p = (PropertyDescriptor)entry.Value;
				if( p.Name.Equals( "Name" ) && p.DesignTimeOnly) 
				{
					Attribute[] attrs = new Attribute[] { BrowsableAttribute.No, DesignerSerializationVisibilityAttribute.Hidden };
					properties[entry.Key] = TypeDescriptor.CreateProperty( p.ComponentType, p, attrs);
					// The loop stops right after replacing the entry, because the dictionary is
					// changed during enumeration.
					break;
				}
			}
		}		
		#endregion

		#region Private Methods

		private void OnComponentChanged( object sender, ComponentChangedEventArgs e )
		{
			// A panel with no parent is no longer placed in a container, so nothing is drawn.
			if (m_SplitterPanel.Parent == null)
				return;

			if (m_SplitterPanel.Controls.Count == 0) 
			{
				// An empty panel gets the watermark drawn at once on a temporary Graphics, which
				// is disposed. Any other panel is invalidated so that it repaints normally.
				Graphics g = m_SplitterPanel.CreateGraphics();
				DrawWaterMark( g);
				g.Dispose();
				return;
			}
			
			m_SplitterPanel.Invalidate();		
		}

		private void DrawBorder( Graphics graphics )
		{
			Color color;
			Control control = Control;
			Rectangle bounds = control.ClientRectangle;
			
			// Chooses the contrast color: a lighter shade of the back color on dark backgrounds
			// and a darker shade on light ones.
			if (control.BackColor.GetBrightness() < 0.5)
				color = ControlPaint.Light(control.BackColor);
			else 
				color = ControlPaint.Dark( control.BackColor);
			
			Pen pen = new Pen( color );
			pen.DashStyle = DashStyle.Dash;
			
			// Shrinks the rectangle by one so the right and bottom lines fall inside the client
			// area.
			bounds.Width -= 1;
			bounds.Height -= 1;
			
			graphics.DrawRectangle( pen, bounds);
			
			pen.Dispose();
		}

		internal void DrawSelectedBorder()
		{
			Color color;
			Control control = Control;
			Rectangle bounds = control.ClientRectangle;
			Graphics g = control.CreateGraphics();
			
			if (control.BackColor.GetBrightness() < 0.5)
				color = ControlPaint.Light(control.BackColor);
			else 
				color = ControlPaint.Dark( control.BackColor);		
				
			Pen pen = new Pen( color );
			pen.DashStyle = DashStyle.Dash;
			
			// Inset by 4 pixels on each side so the frame stays clear of the edge outline drawn by
			// DrawBorder; EraseBorder uses the same inset to cover it.
			bounds.Inflate( -4, -4);
			
			g.DrawRectangle( pen, bounds);
			
			pen.Dispose();
			g.Dispose();
		}

		internal void DrawWaterMark( Graphics g ) 
		{
			Rectangle r = Control.ClientRectangle;
			string s = m_Name;
			// Measures the name in 8-point Arial to get a horizontally centered x and a vertically
			// centered y. The font is disposed before returning.
			Font font = new Font( "Arial", 8 );
			SizeF size = g.MeasureString( s, font );
			int x = r.Width / 2;
			int y = r.Height / 2 - (int) size.Height / 2;

			font.Dispose();
		}

		internal void EraseBorder()
		{
			Control control = Control;
			Rectangle bounds = control.ClientRectangle;
			Graphics g = control.CreateGraphics();

			// Paints the same rectangle in the back color, covering the frame from
			// DrawSelectedBorder.
			Pen pen = new Pen( control.BackColor );
			pen.DashStyle = DashStyle.Dash;
			
			bounds.Inflate( -4, -4);
			
			g.DrawRectangle( pen, bounds);
			
			pen.Dispose();
			g.Dispose();
		}
		#endregion	
	}
}
