/*
 * A panel that belongs to the SplitContainer passed to its constructor and can be marked
 * collapsed. While collapsed, its public Width, Height and Size report zero or empty, but the real
 * size stays set. The public Width and Height setters throw, so size changes go through
 * WidthInternal, HeightInternal or Size, which all write the base dimensions.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;

namespace WELTETIX.BaseControls
{
	[
	ToolboxItem(false),
	Designer(typeof(SplitterPanelDesigner))
	]
	public class SplitterPanel : Panel
	{
		private bool m_bCollapsed;
		private SplitContainer m_Owner;

		public SplitterPanel(SplitContainer owner)
		{
			SetStyle( ControlStyles.UserPaint | 
						 ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,
						 true );

			m_Owner = owner;
		}

		#region SplitterPanel Properties

		[ EditorBrowsable(EditorBrowsableState.Always),
		Browsable(false),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public new int Width
		{
			get
			{
				if( Collapsed )
				{
					return 0;
				}

				return base.Width;
			}
			set
			{
				throw new NotSupportedException( "SplitterPanel Width" );
			}
		}

		[ Browsable( false ),
		EditorBrowsable( EditorBrowsableState.Always ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public new int Height
		{
			get
			{
				if( Collapsed )
				{
					return 0;
				}

				return base.Height;
			}
			set
			{
				throw new NotSupportedException( "SplitterPanel Height" );
			}
		}

		
		[ Browsable(false),
		EditorBrowsable( EditorBrowsableState.Never ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public new Size Size
		{
			get
			{
				if( Collapsed )
				{
					return Size.Empty;
				}

				return base.Size;
			}
			set
			{
				base.Size = value;
			}
		}
	
		internal bool Collapsed 
		{
			get
			{
				return m_bCollapsed;
			}
			set
			{
				m_bCollapsed = value;
			}
		}

		internal SplitContainer Owner
		{
			get{ return m_Owner; }
		}

		#endregion

		protected override void OnResize( EventArgs e )
		{
			// ResizeRedraw is not set here, so without this call a resize would repaint only the
			// newly exposed area.
			base.OnResize( e );

			Invalidate();
		}

		
		#region Internal Helper Methods
		
		internal int WidthInternal
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
			}
		}

		internal int HeightInternal
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}

		#endregion
	}

}
