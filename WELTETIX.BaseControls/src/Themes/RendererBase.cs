using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// This class should be used as the base class for new
	/// <seealso cref="IRenderer"/> implementations.
	/// </summary>
	public abstract class RendererBase : IRenderer
	{
		/// <summary>
		/// Constructs a new object without initialization.
		/// </summary>
		public RendererBase() {}
		
		/// <summary>
		/// Constructs a new object and uses the specified instance as
		/// template to which it gets initialized to.
		/// </summary>
		/// <param name="other">Instance to initialize from</param>
		public RendererBase( RendererBase other )
		{
			// This is a shallow copy; the copy shares the Margins instance and the owner.
			m_Name    = other.m_Name;
			m_Margins = other.m_Margins;
			m_Owner   = other.m_Owner;
		}
		
		/// <summary>
		/// Get/set the name of the renderer.
		/// </summary>
		public virtual string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}

		/// <summary>
		/// Gets the by default supported states.
		/// </summary>
		/// <seealso cref="WELTETIX.BaseControls.Themes.IRenderer.SupportedStates"/>
		public virtual ControlState[] SupportedStates
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the size of the area that (usually) defines the region.
		/// </summary>
		/// <seealso cref="WELTETIX.BaseControls.Themes.IRenderer.OriginalSize"/>
		public virtual Size OriginalSize
		{
			get
			{
				return System.Drawing.Size.Empty;
			}
		}


		/// <summary>
		/// Gets the recommended method to resize the area of the implementing renderer.
		/// </summary>
		/// <seealso cref="WELTETIX.BaseControls.Themes.IRenderer.ResizeOptions"/>
		public virtual ResizeOptions ResizeOptions
		{
			get
			{
                return WELTETIX.BaseControls.Themes.ResizeOptions.Full;
			}
		}


		/// <summary>
		/// Gets the region to use when resizing the area of the implementing renderer.
		/// </summary>
		/// <seealso cref="WELTETIX.BaseControls.Themes.IRenderer.Region"/>
		public virtual Region Region
		{
			get
			{
				return null;
			}
		}

		private static Margins m_EmptyMargins = new Margins( 0, 0, 0, 0 );

		/// <summary>
		/// Specifies the margins to use for. (May be {@link null} if this
		/// option isn't available to the specific renderer.)
		/// </summary>
		public virtual Margins Margins
		{
			get
			{
				// Own margins come first, then the owner's, then shared zero margins, so the
				// getter never returns null.
				if( m_Margins != null )
					return m_Margins;

				if( m_Owner != null )
					return m_Owner.Margins;

				return m_EmptyMargins;
			}
			set
			{
				m_Margins = value;
			}
		}

		/// <summary>
		/// Get/set the owner of this renderer.
		/// </summary>
		public IRenderer Owner
		{
			get
			{
				return m_Owner;
			}
			set
			{
				m_Owner = value;
			}
		}

		//
		//
		// Data Members
		//
		//

		private string m_Name;
		private Margins m_Margins;
		private IRenderer m_Owner = null;
	}
}
