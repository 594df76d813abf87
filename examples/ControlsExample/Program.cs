/*
 * Builds one window that shows many library controls, each given a little sample data, with their
 * events writing a line to a log label on the right. Main scans the theme files in a Themes folder
 * next to the executable and loads one theme before the form is created. The constructor sets up
 * each control and then adds the top-level ones to the form in one call. GuideData feeds the TV
 * guide with two channels of 24 one-hour entries from midnight today. GuideChannel answers its
 * time queries by searching its entries, which are added in start order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WELTETIX.BaseControls;
using WELTETIX.EpgControls;
using WELTETIX.Misc.Util;

namespace ControlsExample
{
	/// <summary>
	/// One form with the library controls the program does not use, each given a little data.
	/// </summary>
	public class ExampleForm : Form
	{
		/// <summary>
		/// Holds the log with the newest line first; Log keeps it to 50 lines.
		/// </summary>
		private Label m_Log = new Label();

		public ExampleForm()
		{
			Text = "Controls example";
			ClientSize = new Size(1240, 900);
			Image picture = CreatePicture();

			GalrozaCellCalendarPanel calendar = new GalrozaCellCalendarPanel();
			calendar.SetBounds(10, 10, 440, 300);
			// The range runs from the first of this month to the last day of the next month: in
			// March, AddMonths(2) gives 1 May and AddDays(-1) gives 30 April.
			DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
			calendar.SetTimes(month, month.AddMonths(2).AddDays(-1));
			calendar.SelectionChanged += delegate
			{
				foreach (DateTimeRange r in calendar.SelectedDates)
					Log("Calendar: " + r.Start.ToShortDateString() + " - " + r.End.ToShortDateString());
			};

			TvGuideControl guide = new TvGuideControl();
			guide.SetBounds(460, 10, 500, 300);
			guide.EpgDataProvider = new GuideData();
			// This is called after the provider is set, and now lies inside
			// GuideData.AvailableTime, which covers today.
			guide.MakeTimeVisible(DateTime.Now, false);
			guide.TvGuideEntryCellClicked += delegate(object sender, TvGuideEntryCellClickedEventArgs e)
			{
				Log("Guide: " + e.EpgChannel.Name + ", " + e.EpgChannelEntry.Title);
			};

			GalrozaPropertyGrid grid = new GalrozaPropertyGrid();
			grid.SetBounds(970, 10, 260, 100);
			grid.DataSource = guide;
			// The grid shows only these three properties of the guide, because it is given guide
			// as its DataSource.
			grid.DataMembers = GalrozaPropertyDescriptor.GetProperties(guide, new string[] { "ChannelColumnWidth", "VisibleDay", "EnableScrollAnimation" });
			grid.ValueChanged += delegate(GalrozaPropertyEdit sender, object source, System.ComponentModel.PropertyDescriptor member, object oldValue, object newValue)
			{
				Log("Property grid: " + member.Name + " = " + newValue);
			};

			GalrozaScrollContainer treeContainer = new GalrozaScrollContainer();
			treeContainer.SetBounds(10, 320, 200, 200);
			GalrozaTreeView tree = new GalrozaTreeView();
			// Nodes.Add(string) returns the new node, so the three children go under "Favourites".
			tree.Nodes.Add("Favourites").Nodes.AddRange(new TreeNode[] { new TreeNode("News"), new TreeNode("Sport"), new TreeNode("Films") });
			tree.Nodes.Add("Radio").Nodes.Add("Music");
			// The tree is placed inside treeContainer, and only the container is added to the
			// form.
			tree.AddToScrollContainer(treeContainer);
			tree.AfterSelect += delegate(object sender, TreeViewEventArgs e) { Log("Tree: " + e.Node.FullPath); };

			GalrozaSplitContainer split = new GalrozaSplitContainer();
			split.SetBounds(220, 320, 230, 200);
			split.Panel1.BackColor = Color.LightSteelBlue;
			split.Panel2.BackColor = Color.Beige;
			split.Panel1.Controls.Add(new Label() { Text = "Left", AutoSize = true });
			split.Panel2.Controls.Add(new Label() { Text = "Right", AutoSize = true });
			split.SplitterMoved += delegate { Log("Splitter at " + split.SplitterDistance); };

			GalrozaPanel radios = new GalrozaPanel();
			radios.SetBounds(10, 530, 200, 90);
			foreach (string name in new string[] { "Small", "Medium", "Large" })
			{
				GalrozaRadioButton radio = new GalrozaRadioButton();
				radio.Text = name;
				// Controls.Count is read before this radio is added, so the rows land at y = 5, 32
				// and 59.
				radio.SetBounds(5, 5 + radios.Controls.Count * 27, 180, 24);
				// radio is declared inside the loop body, so each handler captures its own button.
				radio.CheckedChanged += delegate { if (radio.Checked) Log("Radio: " + radio.Text); };
				radios.Controls.Add(radio);
			}

			GalrozaCheckedMenuButton checkedMenu = new GalrozaCheckedMenuButton();
			checkedMenu.Text = "Lists";
			checkedMenu.SetBounds(220, 530, 110, 28);
			checkedMenu.Items.Add(new GalrozaCheckedMenuButtonItem("News", true, null));
			checkedMenu.Items.Add(new GalrozaCheckedMenuButtonItem("Sport", false, null));
			checkedMenu.Items.Add(new GalrozaCheckedMenuButtonItem("Films", false, null));
			checkedMenu.CheckedStateChanged += delegate
			{
				string text = "Checked:";
				// The whole list of checked items is rebuilt from all the items on every change.
				foreach (GalrozaCheckedMenuButtonItem item in checkedMenu.Items)
					if (item.IsChecked)
						text += " " + item.Text;
				Log(text);
			};

			GalrozaPictureBox pictureBox = new GalrozaPictureBox();
			pictureBox.SetBounds(460, 320, 240, 180);
			pictureBox.BackColor = Color.DimGray;
			pictureBox.Image = picture;

			GalrozaCycleButton cycle = new GalrozaCycleButton();
			cycle.SetBounds(220, 570, 180, 28);
			cycle.ShowItemText = true;
			PictureBoxSizeMode[] modes = { PictureBoxSizeMode.Normal, PictureBoxSizeMode.StretchImage, PictureBoxSizeMode.CenterImage, PictureBoxSizeMode.Zoom };
			cycle.DataSource = modes;
			cycle.SelectedIndexChanged += delegate
			{
				// SelectedIndex indexes modes because modes is also the DataSource, so the two
				// stay in step.
				pictureBox.SizeMode = modes[cycle.SelectedIndex];
				Log("Picture size mode: " + pictureBox.SizeMode);
			};

			GalrozaPseudoTransparentPanel glass = new GalrozaPseudoTransparentPanel();
			glass.ThemeItemID = "Glass";
			// These bounds are in pictureBox coordinates, because glass is added to pictureBox and
			// not to the form.
			glass.SetBounds(10, 130, 220, 40);
			glass.Controls.Add(new Label() { Text = "On the picture", AutoSize = true, BackColor = Color.Transparent, Location = new Point(5, 12) });
			pictureBox.Controls.Add(glass);

			GalrozaScrollContainer area = new GalrozaScrollContainer();
			area.SetBounds(710, 420, 250, 180);
			area.AutoScroll = true;
			// The content is the picture at its full 640 x 360, larger than the 250 x 180 area, so
			// AutoScroll has room to scroll.
			area.Controls.Add(new PictureBox() { Image = picture, Size = picture.Size });
			GalrozaNavigator navigator = new GalrozaNavigator();
			navigator.SetBounds(710, 320, 120, 90);
			// The navigator shows the same picture and is tied to area; moving it changes area's
			// scroll position, which the handler below logs.
			navigator.ScrollControl = area;
			navigator.Image = picture;
			navigator.OpacityForeground = 0.4;
			area.ScrollManager.ScrollPositionChanged += delegate { Log("Navigator moved to " + area.ScrollPosition); };

			GalrozaShuttleControl shuttle = new GalrozaShuttleControl();
			shuttle.SetBounds(10, 630, 200, 30);
			shuttle.Minimum = -5;
			shuttle.Maximum = 5;
			shuttle.ShuttleValueChanged += delegate { Log("Shuttle: " + shuttle.ShuttleValue); };

			GalrozaScrollLabel scrollLabel = new GalrozaScrollLabel();
			scrollLabel.SetBounds(10, 680, 300, 24);
			scrollLabel.TextItems.Add("Now: The evening news, then the weather for the week ahead and the late film");
			scrollLabel.TextItems.Add("Next: Football highlights");

			m_Log.SetBounds(970, 130, 260, 760);
			// tree, glass and the split panels' labels are missing from this list because they sit
			// inside other controls.
			Controls.AddRange(new Control[] { calendar, guide, grid, treeContainer, split, radios, checkedMenu, cycle, pictureBox, navigator, area, shuttle, scrollLabel, m_Log });
		}

		private void Log(string line)
		{
			// The text always ends in an empty element: the first call turns "a\n" into ["a", ""].
			// That element counts toward the 50, so at most 49 real lines are shown, and any '\n'
			// inside a line splits it too.
			string[] lines = (line + "\n" + m_Log.Text).Split('\n');
			m_Log.Text = string.Join("\n", lines, 0, Math.Min(lines.Length, 50));
		}

		private static Image CreatePicture()
		{
			Bitmap bitmap = new Bitmap(640, 360);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.SkyBlue);
				// Green ground fills the bottom 120 pixels, from y = 240 to 360.
				g.FillRectangle(Brushes.ForestGreen, 0, 240, 640, 120);
				g.FillEllipse(Brushes.Gold, 480, 40, 100, 100);
				// Draws the numbers 1 to 8 every 80 pixels: x = 0 gives 1, and x = 560 gives 8.
				for (int x = 0; x < 640; x += 80)
					g.DrawString((x / 80 + 1).ToString(), new Font("Verdana", 20f), Brushes.Navy, x + 20, 270);
			}
			return bitmap;
		}

		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			string themes = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Themes");
			// The themes are read from the Themes folder in the application's base directory.
			XmlThemeManager.GlobalInstance.ScanThemeInfos(themes, "App.xml");
			XmlThemeManager.GlobalInstance.LoadTheme("Example", true);
			Application.Run(new ExampleForm());
		}
	}

	/// <summary>
	/// Two channels with a programme every hour (the second starts half past), around today.
	/// </summary>
	public class GuideData : List<IEpgChannel>, IEpgDataProvider, IEpgChannelCollection
	{
		public event EventHandler DataChanged;

		public GuideData()
		{
			string[] titles = { "News", "Weather", "Documentary", "Quiz", "Film", "Sport", "Music" };
			for (int c = 0; c < 2; c++)
			{
				GuideChannel channel = new GuideChannel("Channel " + (c + 1));
				// Channel 2 (c = 1) starts at 00:30, and its titles are shifted by one, so it
				// opens with "Weather". Each entry ends where the next one starts.
				DateTime start = DateTime.Today.AddMinutes(c * 30);
				for (int i = 0; i < 24; i++, start = start.AddHours(1))
					channel.Entries.Add(new GuideEntry(titles[(i + c) % titles.Length], start, start.AddHours(1)));
				Add(channel);
			}
		}

		public Range<DateTime> AvailableTime
		{
			get { return new Range<DateTime>(DateTime.Today, DateTime.Today.AddDays(1)); }
		}

		public IEpgChannelCollection EpgChannels
		{
			get { return this; }
		}

		public IEpgChannelEntryCollection GetEpgChannelEntriesForChannel(object channel, DateTime startTime, DateTime endTime)
		{
			// Ignores startTime and endTime and always returns all of the channel's entries.
			return ((IEpgChannel)channel).EpgChannelEntries;
		}

		public IEpgChannelEntry GetEpgChannelEntryForId(string id)
		{
			// Looking up by id is not supported; the answer is always null.
			return null;
		}
	}

	public class GuideChannel : IEpgChannel
	{
		public GuideEntries Entries = new GuideEntries();
		private string m_Name;

		public GuideChannel(string name)
		{
			m_Name = name;
		}

		public object WrappedObject { get { return this; } }
		/// <summary>
		/// Id is the channel name, so two channels with the same name would share an id.
		/// </summary>
		public string Id { get { return m_Name; } }
		public string Name { get { return m_Name; } }
		public IEpgChannelEntryCollection EpgChannelEntries { get { return Entries; } }

		public Range<DateTime> AvailableTime
		{
			// Entries[0] throws on an empty list, so a channel needs at least one entry.
			get { return new Range<DateTime>(Entries[0].StartTime, Entries[Entries.Count - 1].StopTime); }
		}

		public int GetIndexForTime(DateTime time, bool allowNearestIndex)
		{
			// Takes the last entry starting at or before time. For channel 1 at 02:30 this gives
			// index 2, and for channel 2 at 00:10 it gives -1, because the first entry starts at
			// 00:30.
			int index = Entries.FindLastIndex(delegate(IEpgChannelEntry e) { return e.StartTime <= time; });
			// When nothing starts by time, allowNearestIndex gives 0. Otherwise, without it, a
			// time outside the found entry gives -1; for example, a time after the last stop gives
			// index 23 with it and -1 without.
			if (index < 0 || (!allowNearestIndex && !Entries[index].TimeRange.Contains(time)))
				return allowNearestIndex ? 0 : -1;
			return index;
		}

		public Range<int> GetIndexRangeForTimeRange(Range<DateTime> timeRange)
		{
			// Takes the first entry stopping after the start and the last entry starting before
			// the end. For channel 1 and 02:30 to 04:00 this gives 2 and 3, because the entry
			// starting at 04:00 is not before 04:00.
			int start = Entries.FindIndex(delegate(IEpgChannelEntry e) { return e.StopTime > timeRange.Start; });
			int end = Entries.FindLastIndex(delegate(IEpgChannelEntry e) { return e.StartTime < timeRange.End; });
			// When no entry overlaps the range, start is -1 or end is below start, and the result
			// is Range<int>.Empty.
			return (start < 0 || end < start) ? Range<int>.Empty : new Range<int>(start, end);
		}
	}

	public class GuideEntries : List<IEpgChannelEntry>, IEpgChannelEntryCollection
	{
	}

	public class GuideEntry : IEpgChannelEntry
	{
		private string m_Title;
		private DateTime m_Start, m_Stop;

		public GuideEntry(string title, DateTime start, DateTime stop)
		{
			m_Title = title;
			m_Start = start;
			m_Stop = stop;
		}

		/// <summary>
		/// Joins the title with the start's ticks, so two entries with the same title have
		/// different ids only if their starts differ.
		/// </summary>
		public string Id { get { return m_Title + m_Start.Ticks; } }
		public Range<DateTime> TimeRange { get { return new Range<DateTime>(m_Start, m_Stop); } }
		public DateTime StartTime { get { return m_Start; } }
		public DateTime StopTime { get { return m_Stop; } }
		public TimeSpan Duration { get { return m_Stop - m_Start; } }
		public string Title { get { return m_Title; } }
		public string ShortDescription { get { return null; } }
		public string ExtendedDescription { get { return null; } }
		public RecordingState RecordingState { get { return RecordingState.None; } }
	}
}
