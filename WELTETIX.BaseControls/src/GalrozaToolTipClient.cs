using System;
using System.Drawing;
using System.Windows.Forms;


namespace WELTETIX.BaseControls
{
   /// <summary>
   /// only for GALROZA MessageBoxes
   /// </summary>
    public class GalrozaToolTipClient : IToolTipClient
   {
      /// <summary>
      /// A single shared format for every instance, so changing its flags affects the tooltip text
      /// of all clients.
      /// </summary>
      protected static StringFormat m_StringFormat = new StringFormat(StringFormatFlags.NoWrap);
      Control m_Control;


      public GalrozaToolTipClient(Control control)
      {
         m_Control = control;
         // Unregistering on Disposed keeps the tooltip service from holding a client whose control
         // no longer exists.
         m_Control.Disposed += new EventHandler(OnControlDisposed);
      }

      public Control TT_Control
      {
         get { return m_Control;}
      }

      public virtual Font TT_Font
      {
         get{return m_Control.Font;}
      }

      public virtual StringFormat TT_Format
      {
         get{return m_StringFormat;}
      }

      public Rectangle TT_Rect
      {
         get{return m_Control.ClientRectangle;}
      }

      public string TT_Text
      {
         get{return m_Control.Text;}
      }

      /// <summary>
      /// Clean up
      /// </summary>
      protected void OnControlDisposed(object sender, EventArgs e)
      {
         // GalrozaToolTip is told to drop this client once its control is disposed; this is the
         // only place the client unregisters itself.
         GalrozaToolTip.Unadvise(this);
      }
   }
}
