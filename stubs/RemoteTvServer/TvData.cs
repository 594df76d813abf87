// Part of the stand-in remote TV server (see Program.cs): the channels, favourite lists, profiles,
// programme guide and scheduled recordings, read from the plain text files of the data folder.
// The guide repeats a per-channel cycle of programmes counted from a fixed epoch, so any time,
// "now" included, has entries; scheduled recordings take the next matching programme.
using System;
using System.Collections.Generic;
using System.IO;

namespace RemoteTvServer
{
	public class TvData
	{
		public class Channel
		{
			public string Id;
			public string Type;
			public string Name;
		}

		public class Programme
		{
			public int Minutes;
			public string Title;
			public string ShortDescription;
			public string ExtendedDescription;
		}

		public class EpgEntry
		{
			public Channel Channel;
			public DateTime Start;	// UTC
			public DateTime Stop;	// UTC
			public Programme Programme;

			public string Id
			{
				get { return Channel.Id + "@" + Start.ToString("yyyyMMddHHmm"); }
			}
		}

		public class ScheduledRecording
		{
			public EpgEntry Entry;
			public string RepeatMode;

			public DateTime RecordStart
			{
				get { return Entry.Start - RecordBefore; }
			}

			public DateTime RecordStop
			{
				get { return Entry.Stop + RecordAfter; }
			}
		}

		// Recordings start this much before the programme and end this much after it.
		public static readonly TimeSpan RecordBefore = TimeSpan.FromMinutes(2);
		public static readonly TimeSpan RecordAfter = TimeSpan.FromMinutes(5);

		static readonly DateTime sEpoch = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public List<Channel> Channels = new List<Channel>();
		public List<KeyValuePair<string, List<string>>> Favorites;
		public string Profiles;
		// profiles.ini by section and key, both case-insensitive as the client's INI reader takes them.
		Dictionary<string, Dictionary<string, string>> mProfileSections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
		public Dictionary<string, List<Programme>> Epg;
		List<string[]> mSchedules;

		public TvData(string folder)
		{
			foreach (string line in ReadLines(Path.Combine(folder, "channels.txt")))
			{
				string[] fields = line.Split(';');
				Channel channel = new Channel();
				channel.Id = fields[0];
				channel.Type = fields[1];
				channel.Name = fields[2];
				Channels.Add(channel);
			}
			Favorites = ReadSections(Path.Combine(folder, "favorites.txt"));

			string path = Path.Combine(folder, "profiles.ini");
			if (File.Exists(path))
			{
				Profiles = File.ReadAllText(path);
				Dictionary<string, string> section = null;
				foreach (string line in File.ReadAllLines(path))
				{
					string text = line.Trim();
					int equals = text.IndexOf('=');
					if (text.StartsWith("[") && text.EndsWith("]"))
						mProfileSections[text.Substring(1, text.Length - 2)] = section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					else if (section != null && equals > 0 && !text.StartsWith(";"))
						section[text.Substring(0, equals).Trim()] = text.Substring(equals + 1).Trim();
				}
			}

			path = Path.Combine(folder, "epg.txt");
			if (File.Exists(path))
			{
				Epg = new Dictionary<string, List<Programme>>();
				foreach (KeyValuePair<string, List<string>> section in ReadSections(path))
				{
					List<Programme> cycle = new List<Programme>();
					foreach (string line in section.Value)
					{
						string[] fields = line.Split(';');
						Programme programme = new Programme();
						programme.Minutes = int.Parse(fields[0]);
						programme.Title = fields[1];
						programme.ShortDescription = fields[2];
						programme.ExtendedDescription = fields[3];
						cycle.Add(programme);
					}
					Epg.Add(section.Key, cycle);
				}
			}

			path = Path.Combine(folder, "schedules.txt");
			if (Epg != null && File.Exists(path))
			{
				mSchedules = new List<string[]>();
				foreach (string line in ReadLines(path))
					mSchedules.Add(line.Split(';'));
			}
		}

		public bool HasSchedules
		{
			get { return mSchedules != null; }
		}

		/// <summary>
		/// The video section of a profile of [Profiles], of the one flagged "default" for null; null
		/// when there is no such profile.
		/// </summary>
		public Dictionary<string, string> GetVideoSection(string profile)
		{
			Dictionary<string, string> profiles, section, video = null;
			if (!mProfileSections.TryGetValue("Profiles", out profiles))
				return null;
			foreach (KeyValuePair<string, string> entry in profiles)
			{
				if (profile == null ? string.Equals(entry.Value, "default", StringComparison.OrdinalIgnoreCase) : string.Equals(entry.Key, profile, StringComparison.OrdinalIgnoreCase))
				{
					if (mProfileSections.TryGetValue(entry.Key, out section) && section.ContainsKey("video"))
						mProfileSections.TryGetValue(section["video"], out video);
					break;
				}
			}
			return video;
		}

		public Channel GetChannel(string id)
		{
			return Channels.Find(delegate(Channel c) { return c.Id == id; });
		}

		/// <summary>
		/// The entries of a channel that overlap [from, to]; from == to gives the one running then.
		/// </summary>
		public List<EpgEntry> GetEntries(Channel channel, DateTime from, DateTime to)
		{
			List<EpgEntry> entries = new List<EpgEntry>();
			List<Programme> cycle;
			if (!Epg.TryGetValue(channel.Id, out cycle))
				return entries;

			long cycleMinutes = 0;
			foreach (Programme programme in cycle)
				cycleMinutes += programme.Minutes;

			long minutes = (long)Math.Floor((from - sEpoch).TotalMinutes);
			DateTime start = sEpoch.AddMinutes(minutes - (minutes % cycleMinutes + cycleMinutes) % cycleMinutes);
			for (int i = 0; start <= to; i = (i + 1) % cycle.Count)
			{
				EpgEntry entry = new EpgEntry();
				entry.Channel = channel;
				entry.Start = start;
				entry.Stop = start.AddMinutes(cycle[i].Minutes);
				entry.Programme = cycle[i];
				if (entry.Stop > from)
					entries.Add(entry);
				start = entry.Stop;
			}
			return entries;
		}

		/// <summary>
		/// Each line of schedules.txt gives the next programme of that title on that channel (the
		/// one running now included) within a week; a line with no such programme gives none.
		/// </summary>
		public List<ScheduledRecording> GetScheduledRecordings(DateTime now)
		{
			List<ScheduledRecording> recordings = new List<ScheduledRecording>();
			if (mSchedules == null)
				return recordings;

			foreach (string[] fields in mSchedules)
			{
				Channel channel = GetChannel(fields[0]);
				if (channel == null)
					continue;
				EpgEntry entry = GetEntries(channel, now, now.AddDays(7)).Find(delegate(EpgEntry e) { return e.Programme.Title == fields[1]; });
				if (entry == null)
					continue;
				ScheduledRecording recording = new ScheduledRecording();
				recording.Entry = entry;
				recording.RepeatMode = fields[2];
				recordings.Add(recording);
			}
			return recordings;
		}

		/// <summary>
		/// Recording while now is within the recording time of a scheduled recording of this
		/// programme, Scheduled before that, otherwise None.
		/// </summary>
		public string GetRecordingState(EpgEntry entry, List<ScheduledRecording> recordings, DateTime now)
		{
			foreach (ScheduledRecording recording in recordings)
			{
				if (recording.Entry.Channel == entry.Channel && recording.Entry.Start == entry.Start)
					return recording.RecordStart <= now && now < recording.RecordStop ? "Recording" : "Scheduled";
			}
			return "None";
		}

		// Lines that are neither empty nor '#' comments.
		static List<string> ReadLines(string path)
		{
			List<string> lines = new List<string>();
			foreach (string line in File.ReadAllLines(path))
			{
				string text = line.Trim();
				if (text.Length > 0 && !text.StartsWith("#"))
					lines.Add(text);
			}
			return lines;
		}

		// "[name]" lines, each followed by the lines that belong to it, in file order.
		static List<KeyValuePair<string, List<string>>> ReadSections(string path)
		{
			List<KeyValuePair<string, List<string>>> sections = new List<KeyValuePair<string, List<string>>>();
			foreach (string line in ReadLines(path))
			{
				if (line.StartsWith("[") && line.EndsWith("]"))
					sections.Add(new KeyValuePair<string, List<string>>(line.Substring(1, line.Length - 2), new List<string>()));
				else
					sections[sections.Count - 1].Value.Add(line);
			}
			return sections;
		}
	}
}
