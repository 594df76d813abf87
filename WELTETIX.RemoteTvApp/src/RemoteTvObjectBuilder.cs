/*
 * Requests an object from the remote TV service and builds typed data from the reply according to
 * its content type. GetObject appends a parameter string to the service URI and sends a single
 * HTTP request. A plain-text reply is read as an INI-style profile list through a temporary file
 * and the Win32 profile functions. An XML reply goes through a chain of parsers, each checking for
 * its own root element, and the first non-null result is returned. Any exception during request or
 * parsing is traced and yields null, as does a content type matching neither branch.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Net;

using WELTETIX.EpgControls;
using WELTETIX.Misc.IO;
using WELTETIX.Misc.Util;
using WELTETIX.RemoteTv;
using WELTETIX.Translation;
using WELTETIX.QUASL;

namespace WELTETIX.RemoteTvApp
{
    class RemoteTvObjectBuilder
    {
        // Permissive creation of objects from an URI
        public static object GetObject(Uri uri, string param)
        {
            object obj = null;

            WebResponse response = null;
            StreamReader streamReader = null;
            XmlReader xmlReader = null;

            try
            {
                // The parameter is joined to the absolute URI as raw text, so it must carry its
                // own path or query characters.
                Uri uriRequest = new Uri(uri.AbsoluteUri + param);
                // A URI that does not create an HttpWebRequest yields null here, and the property
                // access below then throws into the catch block, so GetObject returns null.
                HttpWebRequest request = (WebRequest.Create(uriRequest) as HttpWebRequest);

                // timeout for any possible answer from the remote TV service
                request.Timeout = 15000;
                // The connection is not kept open for later requests.
                request.KeepAlive = false;

                // send request to the remote TV service
                response = request.GetResponse();

                // The content type is compared as an exact string, so a value with extra
                // parameters matches neither branch and obj stays null.
                if (response.ContentType == MimeTypes.Text)
                {
                    streamReader = new StreamReader(response.GetResponseStream());
                    obj = ParseText(uri, streamReader);
                }
                else if (response.ContentType == MimeTypes.Text_XML)
                {
                    xmlReader = XmlReader.Create(response.GetResponseStream());
                    obj = ParseXml(uri, xmlReader);
                }
            }
            catch (Exception exc)
            {
                // The full request string is traced before the exception so the failing call can
                // be identified.
                PTrace.DERR(uri.AbsoluteUri + param);
                PTrace.DERR(exc);
            }
            finally
            {
                // Each resource is closed only if it was created before a failure.
                if (streamReader != null)
                    streamReader.Close();
                if (xmlReader != null)
                    xmlReader.Close();
                if (response != null)
                    response.Close();
            }
            return obj;
        }

        #region Text Parser
        /// <summary>
        /// Every text reply is treated as a profile list.
        /// </summary>
        static object ParseText(Uri uri, StreamReader reader)
        {
            return ParseText_Profiles(uri, reader);
        }

        static object ParseText_Profiles(Uri uri, StreamReader reader)
        {
            // The reply is written to a temporary file because the Win32 profile functions read
            // from a file path.
            string name_temp = Path.GetTempFileName();
            StreamWriter writer = new StreamWriter(name_temp);
            string profiles = reader.ReadToEnd();
            writer.Write(profiles);
            writer.Close();

            RemoteTvProfileCollection tvProfiles = new RemoteTvProfileCollection();

            // Each entry of the Profiles section has the form name=value, where the name also
            // names a section of the same file and the value "default" marks the default profile.
            System.Collections.Specialized.StringCollection sectionEntries = Kernel32.GetPrivateProfileSection("Profiles", name_temp);
            foreach (string sectionEntry in sectionEntries)
            {
                // An entry without '=' gives a one-element array, so keyValue[1] below throws and
                // the whole parse ends in GetObject's catch.
                string[] keyValue = sectionEntry.Split('=');

                string name           = keyValue[0];
                string displayName    = TranslatorHelper.Localize("SettingsGeneral.Profiles." + name, name);
                string displayValue   = string.Empty;

                // The profile section's "video" key names another section holding the video
                // settings; "audio" is looked up the same way.
                string sectionName = Kernel32.GetPrivateProfileString(keyValue[0], "video", String.Empty, name_temp);
                System.Int32 isNative = Kernel32.GetPrivateProfileInt(sectionName, "native", 0, name_temp);

                // Native profiles get no display text and are kept only if an MPEG-2 decoder can
                // be created; the decoder is released at once, as it is only a probe.
                if (isNative != 1)
                {
                    // video
                    Int32 bitrateVideo = Kernel32.GetPrivateProfileInt(sectionName, "bitrate", 0, name_temp);
                    Int32 isVBR = Kernel32.GetPrivateProfileInt(sectionName, "vbr", 0, name_temp);
                    // Missing width, height or bitrate keys read as 0, and a vbr value above 0
                    // appends "VBR".
                    displayValue = string.Format("Video: {0}x{1} @ {2} {3}\n",
                        Kernel32.GetPrivateProfileInt(sectionName, "width", 0, name_temp),
                        Kernel32.GetPrivateProfileInt(sectionName, "height", 0, name_temp),
                        TranslatorHelper.Bitrate2String(bitrateVideo, "f0", 1000),
                        isVBR > 0 ? "VBR" : "");

                    // audio
                    sectionName = Kernel32.GetPrivateProfileString(keyValue[0], "audio", String.Empty, name_temp);
                    Int32 bitrateAudio = Kernel32.GetPrivateProfileInt(sectionName, "bitrate", 0, name_temp);
                    isVBR = Kernel32.GetPrivateProfileInt(sectionName, "vbr", 0, name_temp);
                    Int32 sampleRate = Kernel32.GetPrivateProfileInt(sectionName, "samplerate", 0, name_temp);
                    // A missing channel count defaults to 2, so audio is shown as stereo unless
                    // the count is below 2.
                    Int32 channelCount = Kernel32.GetPrivateProfileInt(sectionName, "channels", 2, name_temp);
                    displayValue += string.Format("Audio: {0} {1} @ {2} {3}",
                        TranslatorHelper.Samplerate2String(sampleRate, "f0", 1000),
                        (channelCount < 2 ? "mono" : "stereo"),
                        TranslatorHelper.Bitrate2String(bitrateAudio, "f0", 1000),
                        (isVBR > 0 ? "VBR" : ""));
                }
                else
                {
                    // native
                    object decoder = RemoteTvPlayer.CreateDecoderMPEG2();
                    if (decoder == null)
                        continue;
                    Marshal.ReleaseComObject(decoder);
                }

                // The comparison with "default" ignores case; any other value gives no flag.
                ProfileFlag flags = (string.Compare(keyValue[1], "default", true) == 0) ? ProfileFlag.Default : ProfileFlag.None;
                tvProfiles.Add(new RemoteTvProfile(name, displayName, displayValue, flags));
            }

            // The temporary file is deleted only after all entries have been read.
            File.Delete(name_temp);

            return tvProfiles;
        }
        #endregion

        #region Xml Parser
        /// <summary>
        /// Each parser first checks the current start element and returns null without moving the
        /// reader when it is not its own, so only the matching parser consumes the document.
        /// </summary>
        static object ParseXml(Uri uri, XmlReader reader)
        {
            object obj = null;
            if (obj == null)
                obj = ParseXml_ServerInfo(uri, reader);
            if (obj == null)
                obj = ParseXml_ChannelLists(uri, reader);
            if (obj == null)
                obj = ParseXml_Channels(uri, reader);
            if (obj == null)
                obj = ParseXml_Epg(uri, reader);
            if (obj == null)
                obj = ParseXml_Schedules(uri, reader);
            return obj;
        }

        static object ParseXml_ServerInfo(Uri uri, XmlReader reader)
        {
            // Builds a dictionary from service name to path, taken from the service elements
            // inside services.
            if (!reader.IsStartElement("distantv"))
                return null;

            Dictionary<string, string> serverInfo = new Dictionary<string, string>();

            // Read moves from the root start element to its first child.
            reader.Read();

            while (reader.IsStartElement("services"))
            {
                reader.Read();
                while (reader.IsStartElement("service"))
                {
                    string name = reader.GetAttribute("name");
                    string path = reader.GetAttribute("path");
                    // A duplicate or missing service name makes Add throw, so GetObject returns
                    // null for the whole reply.
                    serverInfo.Add(name, path);
                    // Read steps to the next sibling only when the service element is empty, as
                    // these elements are expected to be.
                    reader.Read();
                }
            }

            // A root with no services gives null, letting the later parsers try.
            if (serverInfo.Count == 0)
                return null;

            return serverInfo;
        }

        static object ParseXml_ChannelLists(Uri uri, XmlReader reader)
        {
            // Unlike the server info, an empty name list is returned as an empty list, not null.
            if (!reader.IsStartElement("favoritelistnames"))
                return null;

            List<string> channelListNames = new List<string>();

            reader.Read();

            while (reader.IsStartElement("favoritelistname"))
            {
                string name = reader.GetAttribute("name");
                channelListNames.Add(name);
                reader.Read();
            }

            return channelListNames;
        }

        /// <summary>
        /// Returns one TvChannelCollection per favourite list, named after the list, filled with
        /// its channels.
        /// </summary>
        static object ParseXml_Channels(Uri uri, XmlReader reader)
        {
            if (!reader.IsStartElement("favoritelists"))
                return null;

            List<TvChannelCollection> tuners = new List<TvChannelCollection>();

            reader.Read();

            while (reader.IsStartElement("favoritelist"))
            {
                string listName = reader.GetAttribute("name");
                TvChannelCollection channels = new TvChannelCollection(listName);
                tuners.Add(channels);

                reader.Read();

                while (reader.IsStartElement("channel"))
                {
                    string channelName = reader.GetAttribute("name");
                    // UnescapeDataString throws on a missing name attribute, which makes the whole
                    // reply yield null.
                    channelName = System.Uri.UnescapeDataString(channelName);

                    string channelEpgKey = reader.GetAttribute("id");
                    string tunerTypeStr = reader.GetAttribute("type");
                    // Enum.Parse accepts an enum name or a number string; an unknown value throws.
                    // Tuner types not listed below get no suffix, and Satellite and SSource share
                    // "(S)".
                    Interop.TaldeVel._TunerType tunerType = (Interop.TaldeVel._TunerType) Enum.Parse(typeof(Interop.TaldeVel._TunerType), tunerTypeStr);
                    switch (tunerType)
                    {
                        case Interop.TaldeVel._TunerType.AirAnalog: channelName += " (A)"; break;
                        case Interop.TaldeVel._TunerType.CableDigital: channelName += " (C)"; break;
                        case Interop.TaldeVel._TunerType.Satellite: channelName += " (S)"; break;
                        case Interop.TaldeVel._TunerType.SSource: channelName += " (S)"; break;
                        case Interop.TaldeVel._TunerType.Terrestrial: channelName += " (T)"; break;
                        case Interop.TaldeVel._TunerType.IPTV: channelName += " (I)"; break;
                    }

                    // Each channel keeps the service URI it came from, together with its EPG key
                    // from the id attribute.
                    RemoteTvChannel channel = new RemoteTvChannel(channelEpgKey, channelName, uri);
                    channels.Add(channel);

                    reader.Read();
                }
            }

            return tuners;
        }

        static object ParseXml_Epg(Uri uri, XmlReader reader)
        {
            if (!reader.IsStartElement("epg"))
                return null;

            List<RemoteTvEpgChannelEntry> entries = new List<RemoteTvEpgChannelEntry>();

            reader.Read();

            // A missing start or stop attribute throws in DateTime.Parse, and an unknown recording
            // value throws in Enum.Parse, both ending the parse.
            while (reader.IsStartElement("epgentry"))
            {
                // Texts arrive URI-escaped; the channel is the id of a channel of the lists.
                RemoteTvEpgChannelEntry entry = new RemoteTvEpgChannelEntry(
                    reader.GetAttribute("id"),
                    reader.GetAttribute("channel"),
                    GetAttributeDateTime(reader, "start"),
                    GetAttributeDateTime(reader, "stop"),
                    System.Uri.UnescapeDataString(reader.GetAttribute("title")),
                    System.Uri.UnescapeDataString(reader.GetAttribute("short")),
                    System.Uri.UnescapeDataString(reader.GetAttribute("extended")),
                    (RecordingState)GetAttributeEnum(reader, "recording", typeof(RecordingState)));
                entries.Add(entry);

                reader.Read();
            }

            return entries;
        }

        static object ParseXml_Schedules(Uri uri, XmlReader reader)
        {
            if (!reader.IsStartElement("schedules"))
                return null;

            TypedBindingList<IScheduledRecordingEntry> schedules = new TypedBindingList<IScheduledRecordingEntry>();

            reader.Read();

            while (reader.IsStartElement("schedule"))
            {
                // The first range is the broadcast time, the second the recording window. The
                // channel here is an unescaped name, unlike the id used by EPG entries.
                RemoteTvScheduledRecordingEntry schedule = new RemoteTvScheduledRecordingEntry(
                    System.Uri.UnescapeDataString(reader.GetAttribute("title")),
                    new Range<DateTime>(GetAttributeDateTime(reader, "start"), GetAttributeDateTime(reader, "stop")),
                    new Range<DateTime>(GetAttributeDateTime(reader, "recordstart"), GetAttributeDateTime(reader, "recordstop")),
                    System.Uri.UnescapeDataString(reader.GetAttribute("channel")),
                    (RepeatMode)GetAttributeEnum(reader, "repeat", typeof(RepeatMode)));
                schedules.Add(schedule);

                reader.Read();
            }

            return schedules;
        }
        #endregion

        #region Helpers
        static DateTime GetAttributeDateTime(XmlReader reader, string name)
        {
            string s = reader.GetAttribute(name);
            // The text is parsed with the current culture's date rules; a missing attribute
            // throws.
            return DateTime.Parse(s);
        }

        /// <summary>
        /// A missing or non-numeric attribute makes int.Parse throw.
        /// </summary>
        static int GetAttributeInt(XmlReader reader, string name)
        {
            string s = reader.GetAttribute(name);
            return int.Parse(s);
        }

        /// <summary>
        /// Returns the boxed enum value, which callers cast to the concrete enum type.
        /// </summary>
        static object GetAttributeEnum(XmlReader reader, string name, Type type)
        {
            string s = reader.GetAttribute(name);
            return Enum.Parse(type, s);
        }

        //e the physical channel ID is encoded into the hight word of the channel ID
        static long GetAttributeChannelId(XmlReader reader, string name)
        {
            string s = reader.GetAttribute(name);
            string[] values = s.Split('_');
            // The part before '_' goes into the high 32 bits and the part after into the low bits;
            // "3_17" gives (3 << 32) | 17 = 12884901905.
            return (Int64.Parse(values[0]) << 32) | Int64.Parse(values[1]);
        }
        #endregion
    }
}
