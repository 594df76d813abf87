/*
 * Shows a 24-bit bitmap over the video through a VMR-9 mixer bitmap interface. Assigning Bitmap
 * disables any old overlay, and then SetBitmap hands the image over through a temporary memory
 * device context. KeyColor and NativeSize push their changes through UpdateSettings. Both paths
 * place the overlay with GetDestRect, which gives a rectangle in fractions of the native size.
 * Opacity, size mode and alignment are only stored, and they apply at the next SetBitmap or
 * UpdateSettings call.
 */
using System;
using System.Drawing;
using WELTETIX.Misc.DirectShow;
using WELTETIX.Misc.Windows;
using WELTETIX.QUASL;

namespace WELTETIX.MediaPlay
{
	public class Vmr9VideoOSDForms : IVideoOSD
	{
		private IVMRMixerBitmap9 mIVMRMixerBitmap9;
		private OSDSizeMode mOSDSizeMode;
		private System.Drawing.ContentAlignment mAlignment;
		/// <summary>
		/// Sent to the mixer as fAlpha, where 1.0 is fully opaque.
		/// </summary>
		private double mOpacity = 0.8;
		private System.Drawing.Bitmap mBitmap;
		/// <summary>
		/// Pixels of this color are keyed out of the overlay through the SrcColorKey flag.
		/// </summary>
		private System.Drawing.Color mKeyColor = Color.Pink;
		private System.Drawing.Size mNativeSize;

		public Vmr9VideoOSDForms(IVMRMixerBitmap9 vmrMixerBitmap9)
		{
			mIVMRMixerBitmap9 = vmrMixerBitmap9;
		}

		public OSDSizeMode OSDSizeMode
		{
			get { return mOSDSizeMode; }
			set
			{
				mOSDSizeMode = value;
			}
		}

		public ContentAlignment Alignment
		{
			get { return mAlignment; }
			set
			{
				mAlignment = value;
			}
		}

		public double Opacity
		{
			get { return mOpacity; }
			set
			{
				mOpacity = value;
			}
		}

		public Bitmap Bitmap
		{
			get { return mBitmap; }
			set
			{
				// Assigning null clears the overlay; any other bitmap must be 24-bit RGB.
				if (value != null && value.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb)
				{
					throw new System.ArgumentException("Only PixelFormat.Format24bppRgb supported");
				}

				// Turns off the old overlay first. If Disable throws, mBitmap keeps the old
				// bitmap.
				if (mBitmap != null)
				{
					Disable();
				}

				mBitmap = value;

				// A null value stops here, so clearing leaves the overlay disabled and makes no
				// new SetAlphaBitmap call.
				if (mBitmap != null)
				{
					SetBitmap();
				}
			}
		}
		public Color KeyColor
		{
			get { return mKeyColor; }
			set
			{
				mKeyColor = value;
				UpdateSettings();
			}
		}
		public System.Drawing.Size NativeSize
		{
			get { return mNativeSize; }
			set
			{
				// Force resize policy
				mNativeSize = value;
				mNativeSize = new System.Drawing.Size(320, 240);
				
				UpdateSettings();
			}
		}

		/// <summary>
		/// Selects the bitmap into a memory DC compatible with the bitmap's own DC and passes that
		/// DC to the mixer with the rectangles, key color, filtering and opacity. A failure is only
		/// traced, and every handle created here is released before the method returns.
		/// </summary>
		private void SetBitmap()
		{
			IntPtr hdc = IntPtr.Zero;
			IntPtr hdcMem = IntPtr.Zero;
			IntPtr hBitmap = IntPtr.Zero;
			Graphics graph = null;
			Size bitmapSize = System.Drawing.Size.Empty;

			if (mBitmap != null)
			{
				bitmapSize = mBitmap.Size;
				graph = Graphics.FromImage(mBitmap);
				hdc = graph.GetHdc();
				hdcMem = GDI32.CreateCompatibleDC(hdc);
				hBitmap= mBitmap.GetHbitmap();
				GDI32.SelectObject(hdcMem, hBitmap);
			}

			// Set the picture
			VMR9AlphaBitmap alpha = new VMR9AlphaBitmap();
			alpha.dwFlags = (VMR9AlphaBitmapFlags.hDC |
				VMR9AlphaBitmapFlags.SrcColorKey |
				VMR9AlphaBitmapFlags.FilterMode
				);
			alpha.hdc = hdcMem;
			alpha.rSrc = new DsRect(0, 0, bitmapSize.Width, bitmapSize.Height);
			alpha.rDest = GetDestRect();
			alpha.clrSrcKey = ColorTranslator.ToWin32(KeyColor);
			alpha.dwFilterMode = VMRMixerPrefs.BiLinearFiltering;
			alpha.fAlpha = (float)mOpacity;

			
			int hr = mIVMRMixerBitmap9.SetAlphaBitmap( ref alpha );
			if (hr != 0)
			{
				PTrace.DERR("SetBitmap failed " + hr.ToString() );
			}

			

			if (hBitmap != IntPtr.Zero)
			{
				GDI32.DeleteObject (hBitmap);
			}
			if (hdcMem != IntPtr.Zero)
			{
				GDI32.DeleteDC (hdcMem);
			}
			if (hdc != IntPtr.Zero)
			{
				graph.ReleaseHdc (hdc);
			}
			if (graph != null)
			{
				graph.Dispose ();
			}
		}
		/// <summary>
		/// Sends no hDC, so the mixer keeps the image it already has and only updates its
		/// placement, key color and blending. With no bitmap, both rectangles are empty.
		/// </summary>
		private void UpdateSettings()
		{
			VMR9AlphaBitmap alpha = new VMR9AlphaBitmap();
			alpha.dwFlags = (VMR9AlphaBitmapFlags.SrcColorKey |
				VMR9AlphaBitmapFlags.SrcRect |
				VMR9AlphaBitmapFlags.FilterMode
				);
			Size srcSize = (mBitmap != null) ? mBitmap.Size : System.Drawing.Size.Empty;
			alpha.rSrc = new DsRect(0, 0, srcSize.Width, srcSize.Height);
			alpha.dwFilterMode = VMRMixerPrefs.BiLinearFiltering;
			alpha.rDest = GetDestRect();
			alpha.clrSrcKey = ColorTranslator.ToWin32(KeyColor);
			alpha.fAlpha = (float)mOpacity;

			int hr = mIVMRMixerBitmap9.UpdateAlphaBitmapParameters(ref alpha);
			if (hr != 0)
			{
				PTrace.DERR("SetBitmap failed " + hr.ToString() );
			}
		}
		/// <summary>
		/// Reads the current parameters back so that only the flags change to Disable. Unlike the
		/// other mixer calls here, a failure throws.
		/// </summary>
		private void Disable()
		{
			int hr = 0;
			VMR9AlphaBitmap alpha;

			hr = mIVMRMixerBitmap9.GetAlphaBitmapParameters(out alpha);
			DsError.ThrowExceptionForHR(hr);

			alpha.dwFlags = VMR9AlphaBitmapFlags.Disable;

			hr = mIVMRMixerBitmap9.UpdateAlphaBitmapParameters(ref alpha);
			DsError.ThrowExceptionForHR(hr);
		}

		/// <summary>
		/// Returns left, top, right and bottom as fractions of the native size. With no bitmap, it
		/// returns an empty rectangle at the origin.
		/// </summary>
		private NormalizedRect GetDestRect()
		{
			if( mBitmap == null )
				return new NormalizedRect(0f,0f,0f,0f);

			NormalizedRect rc;
			SizeF picRelSize;
			PointF picRel = new System.Drawing.PointF(0,0);
			Size bitmapSize = mBitmap.Size;
			System.Drawing.Size fillSize = NativeSize;

			// Fill and the aspect-keeping mode always start at the top-left corner and ignore
			// Alignment.
			if( mOSDSizeMode == OSDSizeMode.Fill || mOSDSizeMode == OSDSizeMode.KeepSizeDoNotAllowAlterAspectRatio )
			{
				if( mOSDSizeMode == OSDSizeMode.KeepSizeDoNotAllowAlterAspectRatio )
				{
					// Example: a 640x240 bitmap on a 320x240 surface gives 2.67 > 1.33, so
					// fillSize becomes 320x120 and the result is (0, 0, 1, 0.5).
					double srcRatio = (double)bitmapSize.Width / (double)bitmapSize.Height;
					double dstRatio = (double)mNativeSize.Width / (double)mNativeSize.Height;
					if( srcRatio > dstRatio )
					{
						// Bitmap is wider than surface
						fillSize = new Size(mNativeSize.Width,(int)((double)mNativeSize.Width / srcRatio));
					}
					else
					{
						// Bitmap is taller than surface
						fillSize = new Size((int)((double)mNativeSize.Height * srcRatio), mNativeSize.Height);
					}
				}
				return new NormalizedRect(0,0,(float)fillSize.Width/(float)mNativeSize.Width, (float)fillSize.Height/(float)mNativeSize.Height);
			}

			// The other modes keep the bitmap's pixel size relative to the surface, so 640x120 on
			// 320x240 gives 2 x 0.5.
			picRelSize = new SizeF( (float)bitmapSize.Width/(float)mNativeSize.Width, (float)bitmapSize.Height/(float)mNativeSize.Height);
			if( mOSDSizeMode == OSDSizeMode.KeepSizeAllowScaleDown )
			{
				// Shrinks only when a side exceeds the surface, and it keeps the proportions, so 2
				// x 0.5 becomes 1 x 0.25.
				float maxDim = Math.Max(picRelSize.Width, picRelSize.Height);
				if( maxDim > 1.0)
				{
					picRelSize.Width /= maxDim;
					picRelSize.Height /= maxDim;
				}
			}

			// Top alignments leave Y at 0. MiddleCenter with a relative height of 0.25 gives Y =
			// 0.375.
			if( mAlignment == ContentAlignment.MiddleCenter || mAlignment == ContentAlignment.MiddleLeft || mAlignment == ContentAlignment.MiddleRight)
			{
				picRel.Y = 0.5f - (picRelSize.Height/2.0f);
			}
			else if( mAlignment == ContentAlignment.BottomCenter || mAlignment == ContentAlignment.BottomLeft || mAlignment == ContentAlignment.BottomRight)
			{
				picRel.Y = 1.0f - (picRelSize.Height );
			}

			// Left alignments leave X at 0. Centered with a relative width of 0.5 gives X = 0.25,
			// and right-aligned gives X = 0.5.
			if( mAlignment == ContentAlignment.BottomCenter || mAlignment == ContentAlignment.MiddleCenter || mAlignment == ContentAlignment.TopCenter)
			{
				picRel.X = 0.5f - (picRelSize.Width/2.0f);
			}
			else if( mAlignment == ContentAlignment.BottomRight || mAlignment == ContentAlignment.MiddleRight|| mAlignment == ContentAlignment.TopRight  )
			{
				picRel.X =  1.0f - (picRelSize.Width );
			}

			rc = new NormalizedRect(picRel.X, picRel.Y,
				picRel.X + picRelSize.Width,
				picRel.Y + picRelSize.Height);

			return rc;
		}




	}
}
