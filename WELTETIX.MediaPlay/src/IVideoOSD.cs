using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.MediaPlay
{
    /// <summary>
    /// Sets the size mode of the video renderer OSD or overlay
    /// </summary>
    public enum OSDSizeMode
    {
        /// <summary>
        /// Source bitmap is resized to fit into OSD rendering size
        /// </summary>
        FitInto,
        /// <summary>
        /// OSD rendering size is resized to fit into bitmap
        /// </summary>
        Fill,
        /// <summary>
        /// OSD rendering size is set to native size of the source bitmap,
        /// bitmap is not resized
        /// </summary>
        KeepSize,
        /// <summary>
        /// OSD rendering size is set to native size of the source bitmap,
        /// no operation if OSD would be enlarged
        /// </summary>
        KeepSizeAllowScaleDown,
        /// <summary>
        /// Like Fill, but the bitmap keeps its aspect ratio inside the OSD rendering size
        /// </summary>
        KeepSizeDoNotAllowAlterAspectRatio
    }

    /// <summary>
    /// Interface for WELTETIX OSD, will be optionally supported by IMediaPlayers, if implementation is incompatible
    /// to the current renderer, will be null.
    /// </summary>
    public interface IVideoOSD
    {
        /// <summary>
        /// Sets the way to handle different bitmap and renderings sizes.
        /// </summary>
        OSDSizeMode OSDSizeMode { get; set; }

        /// <summary>
        /// Horizontal and vertical alignment of the bitmap relative to the
        /// OSD rectangle. 
        /// 
        /// Note: Alignment is only relevant, if bitmap size
        /// is different from OSD size. That is, unless size mode is set to KeepSize
        /// or KeepSizeAllowScaleDown
        /// 
        /// Normal alignment displays bitmaps bottom centered.
        /// </summary>
        ContentAlignment Alignment { get; set; }

        /// <summary>
        /// Return native rendering size of bitmap, that is depending
        /// on OSDsizeMode and source bitmap size, whether full draw rectangle or part of it. If no bitmap at all is
        /// currently set, size will be 0x0
        /// </summary>
        Size NativeSize { get; }

        /// <summary>
        /// Value between 0.0 - 1.0
        /// </summary>
        double Opacity { get; set; }

        /// <summary>
        /// Bitmap currently set to the OSD or <code>null</code> if no bitmap is set. Setting to <code>null</code>
        /// removes any OSD.
        /// </summary>
        Bitmap Bitmap { get; set; }

        /// <summary>
        /// Get key color, that will be removed from bitmap
        /// </summary>
        Color KeyColor { get; }
    }
}
