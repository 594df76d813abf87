/*
 * Shows a provider's TV channels as a single-column grid of rows, each with a channel label and
 * the programme airing now. On selection the view is built once, given a data source and made the
 * current view. The data source is the first favourite list when the provider offers channel
 * lists, and otherwise its EPG channels. ChannelCell paints each row and splits double clicks by
 * horizontal position. A click on the label plays the channel through the external services, and a
 * click on the programme opens a details dialog centred on the mouse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using WELTETIX.BaseControls;
using WELTETIX.BaseControls.Themes;
using WELTETIX.BaseControls.GCellView;
using WELTETIX.EpgControls;

using WELTETIX.RemoteTv;
using WELTETIX.MediaPlay;
using WELTETIX.Misc.Drawing;

namespace WELTETIX.RemoteTvApp
{
    using IEpgChannel = WELTETIX.EpgControls.IEpgChannel;
    using IEpgChannelEntry = WELTETIX.EpgControls.IEpgChannelEntry;

    public class MediaProviderEntryTvNowPlaying : MediaProviderEntry
    {
        private GalrozaGroupCellView mCellView;
        private ChannelCell mChannelCell;
        private IEpgDataProvider mEpgDataProvider;
        private ITvChannelMediaProvider mTvChannelMediaProvider;

        public MediaProviderEntryTvNowPlaying(IExternalServices services, IMediaProvider provider, string displayName, Image image)
            : base(services, provider, displayName, image)
        {
            // Both fields come from the one provider via "as" casts, so either may be null and
            // both may be set when the provider implements both interfaces.
            this.mEpgDataProvider        = provider as IEpgDataProvider;
            this.mTvChannelMediaProvider = provider as ITvChannelMediaProvider;
        }

        public virtual WELTETIX.EpgControls.IEpgDataProvider   EpgDataProvider   { get { return mEpgDataProvider; } }
        public virtual WELTETIX.RemoteTv.ITvChannelMediaProvider TvChannelMediaProvider { get { return mTvChannelMediaProvider; } }

        public override void WasSelected()
        {
            // SetupCellView does nothing after its first successful run, so the view and its event
            // handlers exist once, while the data source below is reassigned on every selection.
            SetupCellView();
            if (mCellView != null)
            {
                // The channel-list check comes first, so a provider of both kinds shows its first
                // favourite list even though SetupCellView gave the cell the EPG provider.
                if (IsTvChannelMediaProvider)
                {
                    IList<string> names = TvChannelMediaProvider.FavoriteListNames;
                    // A null or empty list of favourite names leaves the view with no data source,
                    // so it shows no rows.
                    if (names != null && names.Count > 0)
                        mCellView.DataSource = TvChannelMediaProvider.GetTvChannelsForName(names[0]);
                    else
                        mCellView.DataSource = null;
                }
                else if (IsEpgDataProvider)
                {
                    mCellView.DataSource = EpgDataProvider.EpgChannels;
                }
            }
            // This runs even when no view could be built, in which case CurrentView becomes null.
            CurrentView = mCellView;
        }

        public void SetupCellView()
        {
            if (mCellView != null)
                return;

            // An EPG provider wins when the provider is both kinds, matching the order of the
            // cell's constructors.
            if (mEpgDataProvider != null)
                mChannelCell = new ChannelCell(mEpgDataProvider);
            else if (mTvChannelMediaProvider != null)
                mChannelCell = new ChannelCell(mTvChannelMediaProvider);
            // If the provider is neither kind, no cell or view is built and the view stays null.
            else
                return;
            // These subscriptions happen only on the single pass that creates the cell, so each
            // double click reaches one handler.
            mChannelCell.ChannelDoubleClicked += OnChannelDoubleClicked;
            mChannelCell.EpgDataDoubleClicked += OnEpgDataDoubleClicked;

            mCellView = new GalrozaGroupCellView();
            mCellView.FixedColumns = 1;
            mCellView.DynamicCellWidth = true;
            mCellView.DataCell = mChannelCell;
            // Zero margins and zero cell distance let the rows touch each other and the view
            // edges.
            mCellView.DataCellAreaMargins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
            mCellView.DataCellDistance = new Size(0, 0);
            mCellView.AllowDrop = false;
            mCellView.EnableFastMouseScroll = true;
            mCellView.Selection.AllowMultipleSelection = false;
        }

        private void OnEpgDataDoubleClicked(WELTETIX.EpgControls.IEpgChannel channel, IEpgChannelEntry entry)
        {
            // The dialog gets the channel and entry only, with a null provider.
            EpgEntryDetailsForm dlg = new EpgEntryDetailsForm((IEpgDataProvider)null, channel, entry);
            dlg.MaximizeBox = false;
            dlg.MinimizeBox = false;
            dlg.StartPosition = FormStartPosition.Manual;
            Point pt = Control.MousePosition;
            Rectangle rcScreen;
            // Shifting the pointer by half the dialog size centres the dialog on it; a 400x300
            // dialog at pointer (1000,500) gets its top-left corner at (800,350).
            pt.Offset(-dlg.Size.Width/2, -dlg.Size.Height/2);
            // The centred rectangle and the screen's working area go through
            // DrawingHelper.MoveInto, and the dialog is placed at the location that comes back.
            rcScreen = DrawingHelper.MoveInto(new Rectangle(pt, dlg.Size), SystemInformation.WorkingArea);
            dlg.Location = rcScreen.Location;
            dlg.ShowDialog();
        }

        private void OnChannelDoubleClicked(object channel)
        {
            // The item passed is the row object itself, an IEpgChannel or ITvChannel depending on
            // the data source, played with the device's player type and the combined view-mode
            // flags.
            ExternalServices.PlaySource(channel, MediaProvider.RemoteDevice.PlayerType, VideoViewMode.KeepCurrent | VideoViewMode.Window);
        }

        private bool IsTvChannelMediaProvider { get { return mTvChannelMediaProvider != null; } }
        private bool IsEpgDataProvider        { get { return mEpgDataProvider != null; } }
    }


    /// <summary>
    /// Paints one channel row and raises typed events for double clicks, keeping the provider it
    /// was built with as an untyped object.
    /// </summary>
    class ChannelCell : GCell
    {
        public event ChannelDoubleClickedEventHandler ChannelDoubleClicked;
        public event EpgDataDoubleClickedEventHandler EpgDataDoubleClicked;

        /// <summary>
        /// The channel part of a row is this width minus the drop shadow, so with these values the
        /// label box is 100 px and the shadow fills the next 10 px.
        /// </summary>
        private int  mChannelWidth    = 110;
        private int  mDropShadowWidth = 10;
        protected Font mFontIndex       = new Font("Verdana", 7, FontStyle.Bold);
        protected Font mFontName        = new Font("Verdana", 7, FontStyle.Bold);
        protected Font m_TitleFont      = new Font("Verdana", 8, FontStyle.Bold);
        protected Font m_DescriptionFont= new Font("Verdana", 7);

        protected Color mTextColor      = Color.Black;

        /// <summary>
        /// Holds whichever provider was set last; each typed property casts it back and returns
        /// null when it is the other kind.
        /// </summary>
        private object  mProvider;
        protected IAreaRenderer  mBackground;
        protected IAreaRenderer  mBackgroundHighlight;
        protected IAreaRenderer  mDropShadow;
        protected StringFormat   mFormatIndex;
        protected StringFormat   mFormatName;
        protected IAreaRenderer           m_BackgroundEpg;

        protected StringFormat m_FormatTitle;
        protected StringFormat m_FormatDescription;

        public ChannelCell()
        {
            Size = new Size(200, 50);
            mBackground          = new AreaRenderer(AreaRendererStyle.hsv_v, Color.White, Color.LightCyan, 180);
            mBackgroundHighlight = new AreaRenderer(AreaRendererStyle.hsv_v, Color.White, Color.LightBlue, 180);
            // The shadow gradient runs from semi-transparent black to fully transparent.
            mDropShadow          = new AreaRenderer(AreaRendererStyle.hsv_v, Color.FromArgb(60,0,0,0), Color.FromArgb(0,0,0,0), 0);
            mFormatIndex       = new StringFormat(StringFormat.GenericDefault);
            mFormatIndex.Alignment     = StringAlignment.Far;
            mFormatIndex.LineAlignment = StringAlignment.Center;
            mFormatIndex.FormatFlags   = StringFormatFlags.NoWrap;
            mFormatName          = new StringFormat(StringFormat.GenericDefault);
            mFormatName.Alignment     = StringAlignment.Center;
            mFormatName.LineAlignment = StringAlignment.Center;
            mFormatName.FormatFlags   = 0;
            mFormatName.Trimming      = StringTrimming.EllipsisCharacter;
            m_BackgroundEpg = new AreaRenderer(WELTETIX.BaseControls.Themes.AreaRendererStyle.hsv_v, Color.White, Color.WhiteSmoke, 90);
            m_FormatTitle = new StringFormat(StringFormat.GenericDefault);
            m_FormatTitle.Alignment = StringAlignment.Near;
            m_FormatTitle.LineAlignment = StringAlignment.Near;
            m_FormatTitle.FormatFlags = StringFormatFlags.NoWrap;
            m_FormatTitle.Trimming = StringTrimming.EllipsisCharacter;
            m_FormatDescription = new System.Drawing.StringFormat(StringFormat.GenericDefault);
            m_FormatDescription.Alignment = StringAlignment.Near;
            m_FormatDescription.LineAlignment = StringAlignment.Near;
            m_FormatDescription.Trimming = StringTrimming.EllipsisCharacter;
        }

        public ChannelCell(WELTETIX.EpgControls.IEpgDataProvider provider) : this()
        {
            mProvider = provider;
        }

        public ChannelCell(WELTETIX.RemoteTv.ITvChannelMediaProvider provider) : this()
        {
            mProvider = provider;
        }

        public WELTETIX.EpgControls.IEpgDataProvider EpgDataProvider
        {
            get { return mProvider as IEpgDataProvider; }
            set { mProvider = value; }
        }

        public WELTETIX.RemoteTv.ITvChannelMediaProvider TvChannelMediaProvider
        {
            get { return mProvider as ITvChannelMediaProvider; }
            set { mProvider = value; }
        }

        #region GCell
        /// <summary>
        /// Paints the EPG part first and the channel label part on top.
        /// </summary>
        public override void Draw(PaintEventArgs e, int index, DrawState aDrawState, Rectangle drawRect)
        {
            Brush textBrush = new SolidBrush(mTextColor);
            Rectangle rect = drawRect;
            Rectangle rectEpg = drawRect;
            Rectangle rcAdjusted;

            IEpgChannel epgChannel = List[index] as IEpgChannel;

            // With a 500 px drawRect the label box is min(110,500)-10 = 100 px, the EPG part
            // starts at X+101 and is 500-100 = 400 px wide; with a 60 px row the label box is 50
            // px and the EPG part 10 px, too narrow for text.
            rect.Width    = Math.Min(mChannelWidth, drawRect.Width);
            rect.Width   -= mDropShadowWidth;
            rectEpg.X     = rect.Right + 1;
            rectEpg.Width = Math.Max(drawRect.Width - rect.Width, 0);

            // Only IEpgChannel rows get an EPG part; ITvChannel rows show just the label.
            if (epgChannel != null)
            {
                // get current item
                int entryIdx = epgChannel.GetIndexForTime(DateTime.Now, false);

                // draw entry
                if (entryIdx >= 0 && rectEpg.Width > 0)
                {
                    // A negative index from GetIndexForTime means no entry covers the present
                    // time, and the EPG area is then left unpainted.
                    IEpgChannelEntry entry = epgChannel.EpgChannelEntries[entryIdx];
                    if (m_BackgroundEpg != null)
                        m_BackgroundEpg.Draw(e, rectEpg, 1.0);
                    Graphics g = e.Graphics;
                    g.DrawRectangle( Pens.LightGray, rectEpg);

                    // name
                    if (rectEpg.Width >= 30)
                    {
                        // The title box is inset 3 px on each side and one title-font line high.
                        rcAdjusted = new Rectangle(rectEpg.Left + 3, rectEpg.Top + 3, rectEpg.Width - 6, m_TitleFont.Height);

                        if (rcAdjusted.Width > 0)
                        {
                            // The "t" format is the current culture's short time, giving text like
                            // start and stop time followed by the title.
                            string text = string.Format("{0} - {1}  {2}", entry.StartTime.ToString("t"), entry.StopTime.ToString("t"), entry.Title);
                            g.DrawString(text, m_TitleFont, textBrush, rcAdjusted, m_FormatTitle);

                            text = entry.ShortDescription;
                            if (text != null)
                            {
                                // The description starts 2 px under the title and fills the rest
                                // of the row, less 2 px at the bottom.
                                rcAdjusted.Y = rcAdjusted.Bottom + 2;
                                rcAdjusted.Height = drawRect.Bottom - rcAdjusted.Top - 2;
                                g.DrawString(text, m_DescriptionFont, textBrush, rcAdjusted, m_FormatDescription);
                            }
                        }
                    }
                }
            }

            rcAdjusted = rect;

            // The highlight draw state picks the light blue gradient; otherwise the light cyan one
            // is used.
            if ((aDrawState & DrawState.Highlight) != 0)
            {
                mBackgroundHighlight.Draw(e, rcAdjusted, 1.0);
                e.Graphics.DrawRectangle(Pens.LightGray, rcAdjusted);
            }
            else
            {
                mBackground.Draw(e, rcAdjusted, 1.0);
                e.Graphics.DrawRectangle(Pens.LightGray, rcAdjusted);
            }

            if (mDropShadow != null)
            {
                // The shadow sits just right of the label box, in the 10 px taken off its width
                // earlier.
                rcAdjusted.X      = rcAdjusted.Right;
                rcAdjusted.Width  = mDropShadowWidth;
                mDropShadow.Draw(e, rcAdjusted, 1.0);
            }

            rcAdjusted        = rect;
            // A 20 px box holds the 1-based row number, right-aligned, so index 0 shows "1".
            rcAdjusted.Width  = 20;
            e.Graphics.DrawString((index + 1).ToString(), mFontIndex, textBrush, rcAdjusted, mFormatIndex);

            // The name box follows the number box; in the 100 px example it spans 20 to 100, so it
            // is 80 px wide.
            rcAdjusted.X     += rcAdjusted.Width;
            // The name takes the rest of the channel part, up to its right edge.
            rcAdjusted.Width  = rect.Right - rcAdjusted.X;
            if (epgChannel != null)
            {
                e.Graphics.DrawString(epgChannel.Name, mFontName, textBrush, rcAdjusted, mFormatName);
            }
            else
            {
                // Rows from a channel list are ITvChannel objects; an item of neither type gets no
                // name.
                ITvChannel tvChannel = List[index] as ITvChannel;
                if (tvChannel != null)
                {
                    e.Graphics.DrawString(tvChannel.Name, mFontName, textBrush, rcAdjusted, mFormatName);
                }
            }

            // A new brush is made on each paint and released here.
            if (textBrush != null)
                textBrush.Dispose();
        }

        public override void OnDoubleClick(IndexMouseEventArgs e)
        {
            object item = List[e.Index];
            // The threshold equals the label box width Draw uses for rows at least 110 px wide, so
            // a click there raises ChannelDoubleClicked and a click on the shadow or programme
            // goes to the EPG branch.
            if (e.CellPoint.X <= mChannelWidth - mDropShadowWidth)
            {
                if (ChannelDoubleClicked != null)
                    ChannelDoubleClicked(item);
            }
            else
            {
                IEpgChannel epgChannel = item as IEpgChannel;
                if (epgChannel != null)
                {
                    // The current entry is looked up again at click time, the same way Draw chose
                    // the one it shows.
                    int idx = epgChannel.GetIndexForTime(DateTime.Now, false);
                    if (idx >= 0 && EpgDataDoubleClicked != null)
                    {
                        IEpgChannelEntry entry = epgChannel.EpgChannelEntries[idx];
                        EpgDataDoubleClicked(epgChannel, entry);
                    }
                }
            }
        }
        #endregion
    }
}
