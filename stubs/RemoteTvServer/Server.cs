// Part of the stand-in remote TV server (see Program.cs): the HTTP side (service list, favourite
// lists, channels, profiles, programme guide, scheduled recordings, the channel stream and the UPnP
// device description) and the SSDP side (answers M-SEARCH, sends ssdp:byebye on Stop).
// Start/Stop also run it inside another process, e.g. a test.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

namespace RemoteTvServer
{
	public class Server
	{
		public const string DeviceType = "urn:schemas-upnp-org:device:StreamingServer:1";
		public const string FavoritesPath = "favorites.php";
		public const string ProfilesPath = "profiles.php";
		public const string EpgPath = "epg.php";
		public const string SchedulesPath = "schedules.php";
		const string DescriptionPath = "description.xml";
		const string StreamPath = "PMS2/PSP";

		TvData mData;
		string mName;
		int mPort;
		string mUdn;
		HttpListener mListener;
		UdpClient mSsdp;
		List<IPEndPoint> mSearchers = new List<IPEndPoint>();
		Thread mHttpThread;
		Thread mSsdpThread;

		// The Data folder beside the program, or beside a test assembly that references this project.
		public static string DefaultDataFolder
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"); }
		}

		/// <summary>
		/// Serves HTTP on 127.0.0.1:port and SSDP on 127.0.0.1:ssdpPort; the device's friendly name
		/// is "name:port".
		/// </summary>
		public static Server Start(string dataFolder, int port, int ssdpPort, string name)
		{
			Server server = new Server();
			server.mData = new TvData(dataFolder);
			server.mName = name;
			server.mPort = port;
			byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(name + ":" + port));
			server.mUdn = "uuid:" + new Guid(hash);

			server.mListener = new HttpListener();
			server.mListener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			server.mListener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
			server.mListener.Start();
			server.mSsdp = new UdpClient(new IPEndPoint(IPAddress.Loopback, ssdpPort));

			server.mHttpThread = new Thread(server.ServeHttp);
			server.mHttpThread.IsBackground = true;
			server.mHttpThread.Start();
			server.mSsdpThread = new Thread(server.ServeSsdp);
			server.mSsdpThread.IsBackground = true;
			server.mSsdpThread.Start();
			Console.WriteLine("Serving http://127.0.0.1:{0}/ and SSDP on 127.0.0.1:{1} as {2}:{0}", port, ssdpPort, name);
			return server;
		}

		public void Stop()
		{
			lock (mSearchers)
			{
				byte[] byebye = Encoding.ASCII.GetBytes(string.Format(
					"NOTIFY * HTTP/1.1\r\nHOST: {0}\r\nNT: {1}\r\nNTS: ssdp:byebye\r\nUSN: {2}::{1}\r\n\r\n",
					mSsdp.Client.LocalEndPoint, DeviceType, mUdn));
				foreach (IPEndPoint searcher in mSearchers)
				{
					mSsdp.Send(byebye, byebye.Length, searcher);
					Console.WriteLine("SSDP byebye to {0}", searcher);
				}
			}
			mSsdp.Close();
			mListener.Close();
			mSsdpThread.Join();
			mHttpThread.Join();
		}

		#region SSDP

		void ServeSsdp()
		{
			while (true)
			{
				IPEndPoint remote = null;
				string message;
				try
				{
					message = Encoding.ASCII.GetString(mSsdp.Receive(ref remote));
				}
				catch (Exception)
				{
					return;	// closed by Stop
				}
				// Only a search whose ST is exactly the device type is answered; a UPnP device
				// also answers ssdp:all and upnp:rootdevice.
				if (!message.StartsWith("M-SEARCH * HTTP/1.1") || GetHeader(message, "ST") != DeviceType)
					continue;

				Console.WriteLine("SSDP M-SEARCH from {0}", remote);
				lock (mSearchers)
				{
					if (!mSearchers.Contains(remote))
						mSearchers.Add(remote);
				}
				byte[] reply = Encoding.ASCII.GetBytes(string.Format(
					"HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nEXT:\r\nLOCATION: http://127.0.0.1:{0}/{1}\r\nSERVER: RemoteTvServer UPnP/1.0\r\nST: {2}\r\nUSN: {3}::{2}\r\n\r\n",
					mPort, DescriptionPath, DeviceType, mUdn));
				mSsdp.Send(reply, reply.Length, remote);
			}
		}

		static string GetHeader(string message, string name)
		{
			foreach (string line in message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
			{
				int colon = line.IndexOf(':');
				if (colon > 0 && string.Compare(line.Substring(0, colon).Trim(), name, true) == 0)
					return line.Substring(colon + 1).Trim();
			}
			return null;
		}

		#endregion

		#region HTTP

		void ServeHttp()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = mListener.GetContext();
				}
				catch (Exception)
				{
					return;	// closed by Stop
				}
				HttpListenerRequest request = context.Request;
				int status = 200;
				string contentType = "text/xml";
				byte[] body;
				try
				{
					body = Serve(request, ref contentType);
					if (body == null)
					{
						status = 404;
						contentType = "text/plain";
						body = Encoding.UTF8.GetBytes("Not Found");
					}
				}
				catch (Exception exc)
				{
					status = 400;
					contentType = "text/plain";
					body = Encoding.UTF8.GetBytes(exc.Message);
				}
				Console.WriteLine("{0} {1} -> {2}", request.HttpMethod, request.RawUrl, status);

				try
				{
					HttpListenerResponse response = context.Response;
					response.StatusCode = status;
					response.ContentType = contentType;
					response.ContentLength64 = body.Length;
					response.KeepAlive = false;
					response.OutputStream.Write(body, 0, body.Length);
					response.Close();
				}
				catch (Exception exc)
				{
					Console.WriteLine("{0} {1}: {2}", request.HttpMethod, request.RawUrl, exc.Message);	// client went away
				}
			}
		}

		// The reply body, or null for a path or item this server does not have.
		byte[] Serve(HttpListenerRequest request, ref string contentType)
		{
			NameValueCollection query = request.QueryString;
			string path = request.Url.AbsolutePath.TrimStart('/');
			byte[] body = null;

			if (path == "DistanTV.php")
				body = WriteXml(WriteServices);
			else if (path == FavoritesPath && query["list"] == null)
				body = WriteXml(WriteFavoriteListNames);
			else if (path == FavoritesPath)
			{
				KeyValuePair<string, List<string>> list = mData.Favorites.Find(delegate(KeyValuePair<string, List<string>> l) { return Uri.EscapeDataString(l.Key) == query["list"]; });
				if (list.Key != null)
					body = WriteXml(delegate(XmlWriter writer) { WriteFavoriteList(writer, list); });
			}
			else if (path == ProfilesPath && mData.Profiles != null)
			{
				contentType = "text/plain";
				body = Encoding.UTF8.GetBytes(mData.Profiles);
			}
			else if (path == EpgPath && mData.Epg != null)
			{
				DateTime start = query["start"] == null ? DateTime.UtcNow : ParseTime(query["start"]);
				DateTime stop = query["stop"] == null ? start : ParseTime(query["stop"]);
				body = WriteXml(delegate(XmlWriter writer) { WriteEpg(writer, query["channel"], start, stop); });
			}
			else if (path == SchedulesPath && mData.HasSchedules)
				body = WriteXml(WriteSchedules);
			else if (path == DescriptionPath)
				body = WriteXml(WriteDescription);
			else if (path == StreamPath && mData.GetChannel(query["ID"]) != null && mData.GetVideoSection(query["Profile"]) != null)
			{
				contentType = "video/mp2t";
				body = CreateStream(mData.GetVideoSection(query["Profile"]));
			}
			return body;
		}

		// Times come and go as ISO 8601 local times with offset; a time without offset is local.
		static DateTime ParseTime(string s)
		{
			return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal);
		}

		static string FormatTime(DateTime utc)
		{
			return utc.ToLocalTime().ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
		}

		// A finite MPEG transport stream, so the client's GET completes: one packet of the video PID
		// 0x100 starts a PES packet (stream_id 0xE0, with a PTS) holding the MPEG-2 video sequence
		// header of the profile's video section (width, height, bitrate; aspect "16:9" or "4:3", else
		// the nearer one to width:height; 25 frames/s), the rest are null packets.
		static byte[] CreateStream(Dictionary<string, string> video)
		{
			byte[] stream = new byte[188 * 100];
			for (int i = 0; i < stream.Length; i += 188)
			{
				for (int j = 4; j < 188; j++)
					stream[i + j] = 0xff;
				stream[i] = 0x47;
				stream[i + 1] = 0x1f;
				stream[i + 2] = 0xff;
				stream[i + 3] = 0x10;
			}

			int width = int.Parse(video["width"]);
			int height = int.Parse(video["height"]);
			int bitRate = (int.Parse(video["bitrate"]) + 399) / 400;
			string aspect;
			video.TryGetValue("aspect", out aspect);
			int aspectCode = aspect == "16:9" || aspect != "4:3" && width * 9 > height * 14 ? 3 : 2;	// 14:9 lies midway
			byte[] pes = {
				0x00, 0x00, 0x01, 0xe0, 0x00, 0x00, 0x80, 0x80, 0x05, 0x21, 0x00, 0x01, 0x00, 0x01,
				0x00, 0x00, 0x01, 0xb3,
				(byte)(width >> 4), (byte)(width << 4 | height >> 8), (byte)height,
				(byte)(aspectCode << 4 | 3),
				(byte)(bitRate >> 10), (byte)(bitRate >> 2), (byte)(bitRate << 6 | 0x20 | 112 >> 5), (112 & 0x1f) << 3 };	// vbv_buffer_size 112 x 16 kbit
			// Adaptation field stuffing fills the packet in front of the payload.
			stream[1] = 0x41;
			stream[2] = 0x00;
			stream[3] = 0x30;
			stream[4] = (byte)(188 - 5 - pes.Length);
			stream[5] = 0x00;
			pes.CopyTo(stream, 188 - pes.Length);
			return stream;
		}

		static byte[] WriteXml(Action<XmlWriter> write)
		{
			MemoryStream stream = new MemoryStream();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = new UTF8Encoding(false);
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartDocument();
				write(writer);
				writer.WriteEndDocument();
			}
			return stream.ToArray();
		}

		static void WriteEmptyElement(XmlWriter writer, string name, params string[] attributes)
		{
			writer.WriteStartElement(name);
			for (int i = 0; i < attributes.Length; i += 2)
				writer.WriteAttributeString(attributes[i], attributes[i + 1]);
			writer.WriteEndElement();
		}

		void WriteServices(XmlWriter writer)
		{
			writer.WriteStartElement("distantv");
			writer.WriteStartElement("services");
			WriteEmptyElement(writer, "service", "name", "favorites", "path", FavoritesPath);
			if (mData.Profiles != null)
				WriteEmptyElement(writer, "service", "name", "profiles", "path", ProfilesPath);
			if (mData.Epg != null)
				WriteEmptyElement(writer, "service", "name", "epg", "path", EpgPath);
			if (mData.HasSchedules)
				WriteEmptyElement(writer, "service", "name", "schedules", "path", SchedulesPath);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		void WriteFavoriteListNames(XmlWriter writer)
		{
			writer.WriteStartElement("favoritelistnames");
			foreach (KeyValuePair<string, List<string>> list in mData.Favorites)
				WriteEmptyElement(writer, "favoritelistname", "name", Uri.EscapeDataString(list.Key));
			writer.WriteEndElement();
		}

		void WriteFavoriteList(XmlWriter writer, KeyValuePair<string, List<string>> list)
		{
			writer.WriteStartElement("favoritelists");
			writer.WriteStartElement("favoritelist");
			writer.WriteAttributeString("name", Uri.EscapeDataString(list.Key));
			foreach (string id in list.Value)
			{
				TvData.Channel channel = mData.GetChannel(id);
				WriteEmptyElement(writer, "channel", "name", Uri.EscapeDataString(channel.Name), "id", channel.Id, "type", channel.Type);
			}
			writer.WriteFullEndElement();
			writer.WriteEndElement();
		}

		void WriteEpg(XmlWriter writer, string channelId, DateTime start, DateTime stop)
		{
			DateTime now = DateTime.UtcNow;
			List<TvData.ScheduledRecording> recordings = mData.GetScheduledRecordings(now);
			writer.WriteStartElement("epg");
			foreach (TvData.Channel channel in mData.Channels)
			{
				if (channelId != null && channel.Id != channelId)
					continue;
				foreach (TvData.EpgEntry entry in mData.GetEntries(channel, start, stop))
				{
					WriteEmptyElement(writer, "epgentry",
						"id", entry.Id,
						"channel", channel.Id,
						"start", FormatTime(entry.Start),
						"stop", FormatTime(entry.Stop),
						"title", Uri.EscapeDataString(entry.Programme.Title),
						"short", Uri.EscapeDataString(entry.Programme.ShortDescription),
						"extended", Uri.EscapeDataString(entry.Programme.ExtendedDescription),
						"recording", mData.GetRecordingState(entry, recordings, now));
				}
			}
			writer.WriteEndElement();
		}

		void WriteSchedules(XmlWriter writer)
		{
			writer.WriteStartElement("schedules");
			foreach (TvData.ScheduledRecording recording in mData.GetScheduledRecordings(DateTime.UtcNow))
			{
				WriteEmptyElement(writer, "schedule",
					"title", Uri.EscapeDataString(recording.Entry.Programme.Title),
					"channel", Uri.EscapeDataString(recording.Entry.Channel.Name),
					"channelid", recording.Entry.Channel.Id,
					"start", FormatTime(recording.Entry.Start),
					"stop", FormatTime(recording.Entry.Stop),
					"recordstart", FormatTime(recording.RecordStart),
					"recordstop", FormatTime(recording.RecordStop),
					"repeat", recording.RepeatMode);
			}
			writer.WriteEndElement();
		}

		void WriteDescription(XmlWriter writer)
		{
			// The description has only specVersion, URLBase, deviceType, friendlyName and UDN;
			// UPnP also requires manufacturer and modelName in the device element.
			writer.WriteStartElement("root", "urn:schemas-upnp-org:device-1-0");
			writer.WriteStartElement("specVersion");
			writer.WriteElementString("major", "1");
			writer.WriteElementString("minor", "0");
			writer.WriteEndElement();
			writer.WriteElementString("URLBase", string.Format("http://127.0.0.1:{0}/", mPort));
			writer.WriteStartElement("device");
			writer.WriteElementString("deviceType", DeviceType);
			writer.WriteElementString("friendlyName", mName + ":" + mPort);
			writer.WriteElementString("UDN", mUdn);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		#endregion
	}
}
