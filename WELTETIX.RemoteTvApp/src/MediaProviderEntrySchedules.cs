/*
 * Shows the server's scheduled recordings in a table that is built on first selection and then
 * reused. WasSelected has SetupTableView configure the table once, binds the provider's scheduled
 * entries and makes the table the current view. The registered table style sets widths and
 * captions for five entry properties. While the table creates columns, OnColumnCreating swaps in a
 * DateTimeRangeCell and a ColumnInfo for the two time-range properties. DateTimeRangeCell then
 * shows each range as a start time and a duration.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using System.ComponentModel;

using WELTETIX.BaseControls;
using WELTETIX.BaseControls.GCellView;
using WELTETIX.BaseControls.TableView;
using WELTETIX.Misc.Util;
using WELTETIX.RemoteTv;
using WELTETIX.QUASL;

namespace WELTETIX.RemoteTvApp
{
    /// <summary>
    /// Shows the server's scheduled recordings as a table with one column per entry property.
    /// </summary>
    public class MediaProviderEntrySchedules : MediaProviderEntry
    {
        private GalrozaTableView mTableView;
        private IScheduledRecordingMediaProvider mProvider;

        public MediaProviderEntrySchedules(IExternalServices services, IMediaProvider provider, string displayName, Image image)
            : base(services, provider, displayName, image)
        {
            // The as-cast gives null when the provider does not implement the scheduled-recording
            // interface.
            this.mProvider = provider as IScheduledRecordingMediaProvider;
        }

        public override void WasSelected()
        {
            SetupTableView();
            // DataSource is assigned again on every selection, so the table shows the provider's
            // current list rather than the one bound the first time.
            if (mTableView != null)
                mTableView.DataSource = mProvider.ScheduledEntries;
            CurrentView = mTableView;
        }

        public void SetupTableView()
        {
            // The table is only configured once, so later selections do not attach
            // OnColumnCreating again or add a second table style.
            if (mTableView == null)
            {
                mTableView = new GalrozaTableView();
                mTableView.HeaderHeight = 20;
                mTableView.HeaderFont = new Font("Verdana", 8, FontStyle.Bold);
                mTableView.CellHeight = 24;
                mTableView.CellFont = new Font("Verdana", 8);
                mTableView.HeaderBackColor = Color.WhiteSmoke;
                mTableView.HeaderVariationBackColor = Color.LightBlue;
                mTableView.HeaderVisualStyle = CellVisualStyle.vs3dLight;

                // Subscribed before the table style is added and before any data is bound, so the
                // handler is in place when the table creates its columns.
                mTableView.ColumnCreating += new WELTETIX.BaseControls.TableView.ColumnCreatingHandler(OnColumnCreating);

                TableStyle tableStyle = new TableStyle();
                // Must match the name of the list item type for the column styles to apply.
                tableStyle.MappingName = "IScheduledRecordingEntry";

                GalrozaColumnStyle cStyle;
                cStyle = new GalrozaColumnStyle();
                cStyle.MappingName       = "Title";
                cStyle.DisplayName       = "Title";
                cStyle.UseListDisplayName = false;
                cStyle.Width             = 200;
                tableStyle.ColumnStyles.Add(cStyle);

                // TimeRange and RecordingTimeRange set no display name here because their header
                // text comes from the header cells built in OnColumnCreating.
                cStyle = new GalrozaColumnStyle();
                cStyle.MappingName = "TimeRange";
                cStyle.Width = 200;
                tableStyle.ColumnStyles.Add(cStyle);

                cStyle = new GalrozaColumnStyle();
                cStyle.MappingName = "RecordingTimeRange";
                cStyle.Width = 200;
                tableStyle.ColumnStyles.Add(cStyle);

                cStyle = new GalrozaColumnStyle();
                cStyle.MappingName = "ChannelName";
                cStyle.DisplayName       = "Channel";
                cStyle.UseListDisplayName = false;
                tableStyle.ColumnStyles.Add(cStyle);

                cStyle = new GalrozaColumnStyle();
                cStyle.MappingName = "RepeatMode";
                cStyle.DisplayName = "Repeat";
                cStyle.UseListDisplayName = false;
                tableStyle.ColumnStyles.Add(cStyle);

                mTableView.TableStyles.Add(tableStyle);
            }
        }

        private void OnColumnCreating(object sender, WELTETIX.BaseControls.TableView.ColumnCreatingEventArgs e)
        {
            // The two time range columns get a custom cell and header; every other column keeps
            // the defaults.
            PTrace.D1(e.MappingName);

            if (e.MappingName == "TimeRange" || e.MappingName == "RecordingTimeRange")
            {
                // For example, "TimeRange" gives the header "Time" and "RecordingTimeRange" gives
                // "Recording Time".
                string headerText = e.MappingName == "TimeRange" ? "Time" : "Recording Time";
                e.ColumnInfo = CreateColumnInfo();
                e.DataCell = new DateTimeRangeCell(e.List, e.PropertyDescriptor);
                e.HeaderCell = new WELTETIX.BaseControls.TableView.HeaderCell(headerText, false);
                // These flags stop the table from building its own cells, which would replace the
                // ones set above.
                e.CreatingFlag = ColumnCreatingEventArgs.CreatingFlags.NoDataCell | ColumnCreatingEventArgs.CreatingFlags.NoHeaderCell;
            }
        }

        /// <summary>
        /// Each call returns a new ColumnInfo, so the two range columns do not share one. Its width
        /// of 200 matches those columns' styles, and it can be resized down to 50 but not sorted or
        /// moved.
        /// </summary>
        private ColumnInfo CreateColumnInfo()
        {
            ColumnInfo ci = new ColumnInfo();
            ci.Width = 200;
            ci.MinWidth = 50;
            ci.Hideable = true;
            ci.Moveable = false;
            ci.Resizeable = true;
            ci.Sortable = false;
            ci.AutoSizeMode = WELTETIX.BaseControls.TableView.AutoSizeMode.None;
            ci.Visible = true;
            return ci;
        }
    }


    class DateTimeRangeCell : DbTextCell
    {
        /// <summary>
        /// The base DbTextCell reads the row's value from List through Desc, and GetValue reformats
        /// that value as text.
        /// </summary>
        public DateTimeRangeCell(System.Collections.IList List, System.ComponentModel.PropertyDescriptor Desc)
            : base(List, Desc)
        {
            // Editing uses a string text box that starts on a row click.
            Data = new EditTextBox(typeof(String));
            Data.StartEditMode = WELTETIX.BaseControls.StartEditMode.RowClick;
            Data.EnableEdit = true;
            Visual.TextAlignment = ContentAlignment.MiddleLeft;
            Behaviors.Add(new BehaviorBase());
        }

        /// <summary>
        /// Renders a Range&lt;DateTime&gt; as a start time plus duration, e.g. today 20:15 for 90
        /// minutes gives "Today 20:15  ( 1:30 )".
        /// </summary>
        public override object GetValue(Position Position)
        {            
            // A row at or past the end of the list, such as row 3 of a three-item list, is only
            // logged and yields null.
            if (List.Count > Position.Row)
            {                
                // The cast assumes a Range<DateTime> value, which holds for the two range columns
                // this cell is created for.
                Range<DateTime> range = (Range<DateTime>)base.GetValue(Position);
                // Only hours and minutes are shown, so 25 hours shows as 1:00 and a range of a day
                // or more reads short.
                TimeSpan duration = range.End.Subtract(range.Start);
                DateTime dt       = range.Start;
                // For today the hour is not padded, so 9:05 gives "Today 9:05". Other days use the
                // culture's general "g" format, which also shows the date.
                if (dt.Date == DateTime.Today)
                    return string.Format("Today {0}:{1}  ( {2}:{3} )",
                        dt.Hour, dt.Minute.ToString("D2"), duration.Hours, duration.Minutes.ToString("D2"));
                else
                    return string.Format("{0}  ( {1}:{2} )", dt.ToString("g"), duration.Hours, duration.Minutes.ToString("D2"));
            }
            else
                PTrace.DERR("Invalid position, list is empty.");
            return null; // Data result is null, if List is empty.
        }
    }
}
