/*
 * A scroll container that paints its own border in the window frame instead of the default one.
 * BorderStyle chooses window style bits in CreateParams and recreates the handle so they take
 * effect. BorderColor keeps a base color plus four derived shades that DrawBorder reads when
 * painting. WndProc intercepts the frame message only when a border style is set: DrawBorder
 * paints and may hand base processing a new region, which WndProc deletes afterwards.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System;
using WELTETIX.Misc.Windows;

namespace WELTETIX.BaseControls
{
    ///<summary>Scroll container that draws its own border.</summary>
    public class GalrozaScrollContainer : GalrozaScrollContainerBase
    {
        ///<summary>The color of the border</summary>
        protected Color m_BorderColor = SystemColors.Control;
        /// <summary>
        /// These four shades match the Control default; the Dark ones paint the left and top edges
        /// of the 3D border, the Light ones the bottom and right.
        /// </summary>
        protected Color m_BorderColorDark = ControlPaint.Dark(SystemColors.Control, -0.35f);
        protected Color m_BorderColorDarkest = ControlPaint.Dark(SystemColors.Control, -0.2f);
        protected Color m_BorderColorLight = ControlPaint.Light(SystemColors.Control, 0.35f);
        protected Color m_BorderColorLightest = ControlPaint.Light(SystemColors.Control, 0.5f);
        ///<summary>The style of the border</summary>
        protected BorderStyle m_BorderStyle;

        ///<summary>The color of the border.</summary>
        [
            Category("Appearance"),
            Description("The color of the border."),
            DefaultValue(typeof(Color), "Control")
        ]
        public virtual Color BorderColor
        {
            get
            {
                return m_BorderColor;
            }
            set
            {
                m_BorderColor = value;
                // Each shade is worked out once here so painting only reads stored colors; the
                // shades start from the default color until this setter runs.
                m_BorderColorDark = ControlPaint.Dark(m_BorderColor, -0.35f);
                m_BorderColorDarkest = ControlPaint.Dark(m_BorderColor, -0.2f);
                m_BorderColorLight = ControlPaint.Light(m_BorderColor, 0.35f);
                m_BorderColorLightest = ControlPaint.Light(m_BorderColor, 0.5f);
                User32.RedrawWindow(Handle, IntPtr.Zero, IntPtr.Zero, 0x501);
            }
        }

        ///<summary>The style of the border.</summary>
        [
            Category("Appearance"),
            Description("The style of the border."),
            DefaultValue(BorderStyle.None)
        ]
        public virtual BorderStyle BorderStyle
        {
            get
            {
                return m_BorderStyle;
            }
            set
            {
                m_BorderStyle = value;
                // CreateParams is read only when a handle is created, so a style change shows only
                // after the handle is rebuilt.
                RecreateHandle();
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams Result = base.CreateParams;

                // Fixed3D and FixedSingle each set one style bit and clear the other, so switching
                // between them never leaves both set; None keeps the base styles as they are.
                if (BorderStyle == BorderStyle.Fixed3D)
                {
                    Result.Style &= ~0x800000;
                    Result.ExStyle |= 0x200;
                }
                else if (BorderStyle == BorderStyle.FixedSingle)
                {
                    Result.ExStyle &= ~0x200;
                    Result.Style |= 0x800000;
                }

                return Result;
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // With no border style, the frame message goes to the base class and the default frame
            // is used; every other message, the background erase included, goes there as well.
            switch (m.Msg)
            {
                case 0x85:
                    if (BorderStyle != BorderStyle.None)
                    {
                        // The original region is kept because DrawBorder may replace WParam, and
                        // only a replacement should be deleted afterwards.
                        IntPtr hRgn = m.WParam;
                        DrawBorder(ref m);
                        base.WndProc(ref m);
                        if (m.WParam != hRgn)
                        {
                            // Deleted only after base processing, which still needs the region
                            // DrawBorder created.
                            WELTETIX.Misc.Windows.GDI32.DeleteObject(m.WParam);
                        }
                    }
                    else
                    {
                        base.WndProc(ref m);
                    }
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        private void DrawBorder(ref System.Windows.Forms.Message msg)
        {
            IntPtr hRgn = msg.WParam;
            IntPtr hDC = WELTETIX.Misc.Windows.GDI32.GetDCEx(msg.HWnd, hRgn, 0x21);

            // If no device context is obtained, nothing is drawn and WParam and Result stay as
            // they came in.
            if (hDC != IntPtr.Zero)
            {
                using (Graphics g = Graphics.FromHdc(hDC))
                {
                    Rectangle r = new System.Drawing.Rectangle(0, 0, Width, Height);
                    Rectangle r2;
                    Pen p;
                    IntPtr hBorder;

                    if (BorderStyle == BorderStyle.Fixed3D)
                    {
                        // One less than the size, because the last pixel column and row sit at
                        // Width - 1 and Height - 1.
                        r2 = new Rectangle(0, 0, Width - 1, Height - 1);

                        p = new Pen(m_BorderColorLightest);
                        g.DrawLines(p, new Point[] { new Point(r2.Left, r2.Bottom), new Point(r2.Right, r2.Bottom), new Point(r2.Right, r2.Top) });
                        p.Dispose();

                        p = new Pen(m_BorderColorDark);
                        g.DrawLines(p, new Point[] { new Point(r2.Left, r2.Bottom), new Point(r2.Left, r2.Top), new Point(r2.Right, r2.Top) });
                        p.Dispose();

                        // The inner ring sits one pixel inside the outer one and uses the closer
                        // shades.
                        r2.Inflate(-1, -1);

                        p = new Pen(m_BorderColorLight);
                        g.DrawLines(p, new Point[] { new Point(r2.Left, r2.Bottom), new Point(r2.Right, r2.Bottom), new Point(r2.Right, r2.Top) });
                        p.Dispose();

                        p = new Pen(m_BorderColorDarkest);
                        g.DrawLines(p, new Point[] { new Point(r2.Left, r2.Bottom), new Point(r2.Left, r2.Top), new Point(r2.Right, r2.Top) });
                        p.Dispose();

                        // Two rings of frame leave the inner area; for a 100 by 50 control that is
                        // the rectangle from (2,2) to (98,48).
                        r.Inflate(-2, -2);
                    }
                    else
                    {
                        // The single border uses BorderColor itself, not the derived shades, and
                        // is one pixel wide, so a 100 by 50 control keeps (1,1) to (99,49).
                        ControlPaint.DrawBorder(g, r, BorderColor, ButtonBorderStyle.Solid);
                        r.Inflate(-1, -1);
                    }

                    hBorder = WELTETIX.Misc.Windows.GDI32.CreateRectRgn(r.Left, r.Top, r.Right, r.Bottom);

                    // When WParam holds 1 instead of a region, the inner rectangle becomes the
                    // message's region outright; WndProc then sees a changed WParam and deletes
                    // it.
                    if (hRgn == (IntPtr)1)
                    {
                        msg.WParam = hBorder;
                    }
                    else
                    {
                        // The incoming region is combined with the inner rectangle in place, so
                        // the temporary rectangle region can be deleted at once.
                        WELTETIX.Misc.Windows.GDI32.CombineRgn(hRgn, hRgn, hBorder, 1);
                        WELTETIX.Misc.Windows.GDI32.DeleteObject(hBorder);
                    }
                }

                msg.Result = (IntPtr)1;
                // Released only after the using block has disposed the Graphics built on this
                // device context.
                WELTETIX.Misc.Windows.GDI32.ReleaseDC(msg.HWnd, hDC);
            }
        }
    }
}
