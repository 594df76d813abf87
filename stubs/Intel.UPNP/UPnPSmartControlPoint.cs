// Replacement for Intel's managed UPnP library (Intel.UPNP, in no package registry): the control
// point the program creates, with the members it calls. It sends the SSDP M-SEARCH for the filter's
// device type to the address in the environment variable UPNP_SSDP_ADDRESS ("host:port", default
// 127.0.0.1:1900) every SearchInterval, fetches each new device's description from its LOCATION and
// raises OnAddedDevice once per device; OnRemovedDevice follows an ssdp:byebye or three search
// intervals without an answer. Events are raised on the control point's own threads.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace Intel.UPNP
{
	public sealed class UPnPSmartControlPoint
	{
		public delegate void DeviceHandler(UPnPSmartControlPoint sender, UPnPDevice device);

		public event DeviceHandler OnAddedDevice;
		public event DeviceHandler OnRemovedDevice;

		static readonly TimeSpan SearchInterval = TimeSpan.FromSeconds(5);

		public UPnPSmartControlPoint(DeviceHandler onAddedDeviceSink, string devicePartialMatchFilter)
		{
			if (onAddedDeviceSink != null)
				OnAddedDevice += onAddedDeviceSink;
			mFilter = devicePartialMatchFilter;

			string address = Environment.GetEnvironmentVariable("UPNP_SSDP_ADDRESS");
			if (string.IsNullOrEmpty(address))
				address = "127.0.0.1:1900";
			int colon = address.LastIndexOf(':');
			mSearchAddress = new IPEndPoint(IPAddress.Parse(address.Substring(0, colon)), int.Parse(address.Substring(colon + 1)));

			mSocket = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
			Thread receiver = new Thread(Receive);
			receiver.IsBackground = true;
			receiver.Start();
			mSearchTimer = new Timer(Search, null, TimeSpan.Zero, SearchInterval);
		}

		void Search(object state)
		{
			byte[] search = Encoding.ASCII.GetBytes(string.Format(
				"M-SEARCH * HTTP/1.1\r\nHOST: {0}\r\nMAN: \"ssdp:discover\"\r\nMX: 1\r\nST: {1}\r\n\r\n", mSearchAddress, mFilter));
			mSocket.Send(search, search.Length, mSearchAddress);

			// Devices that have not answered the last three searches are gone.
			List<UPnPDevice> lost = new List<UPnPDevice>();
			lock (mDevices)
			{
				foreach (UPnPDevice device in mDevices.Values)
				{
					if (DateTime.UtcNow - device.mLastSeen > SearchInterval + SearchInterval + SearchInterval)
						lost.Add(device);
				}
				foreach (UPnPDevice device in lost)
					mDevices.Remove(device.mUdn);
			}
			foreach (UPnPDevice device in lost)
				Removed(device);
		}

		void Receive()
		{
			while (true)
			{
				IPEndPoint remote = null;
				string message;
				try
				{
					message = Encoding.ASCII.GetString(mSocket.Receive(ref remote));
				}
				catch (SocketException)
				{
					continue;	// e.g. an ICMP "port unreachable" left by a search nobody answered
				}
				string usn = GetHeader(message, "USN");
				if (usn == null)
					continue;
				string udn = usn.Split(new string[] { "::" }, StringSplitOptions.None)[0];

				if (message.StartsWith("NOTIFY") && GetHeader(message, "NTS") == "ssdp:byebye")
				{
					UPnPDevice device;
					lock (mDevices)
					{
						if (mDevices.TryGetValue(udn, out device))
							mDevices.Remove(udn);
					}
					if (device != null)
						Removed(device);
				}
				else if (message.StartsWith("HTTP/1.1 200") && (GetHeader(message, "ST") ?? string.Empty).StartsWith(mFilter))
				{
					UPnPDevice device;
					lock (mDevices)
					{
						if (mDevices.TryGetValue(udn, out device))
							device.mLastSeen = DateTime.UtcNow;
					}
					// A device found before anyone listens is left for a later search.
					if (device == null && OnAddedDevice != null)
						Add(udn, GetHeader(message, "LOCATION"));
				}
			}
		}

		void Add(string udn, string location)
		{
			UPnPDevice device;
			try
			{
				XmlDocument description = new XmlDocument();
				description.Load(location);
				XmlNamespaceManager ns = new XmlNamespaceManager(description.NameTable);
				ns.AddNamespace("d", "urn:schemas-upnp-org:device-1-0");
				XmlNode urlBase = description.SelectSingleNode("/d:root/d:URLBase", ns);
				Uri baseUrl = urlBase != null ? new Uri(urlBase.InnerText) : new Uri(new Uri(location), "/");
				device = new UPnPDevice(udn, baseUrl, description.SelectSingleNode("/d:root/d:device/d:friendlyName", ns).InnerText);
			}
			catch (Exception)
			{
				return;		// tried again on the next answer
			}
			device.mLastSeen = DateTime.UtcNow;
			lock (mDevices)
			{
				mDevices[udn] = device;
			}
			if (OnAddedDevice != null)
				OnAddedDevice(this, device);
		}

		void Removed(UPnPDevice device)
		{
			if (OnRemovedDevice != null)
				OnRemovedDevice(this, device);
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

		string mFilter;
		IPEndPoint mSearchAddress;
		UdpClient mSocket;
		Timer mSearchTimer;
		Dictionary<string, UPnPDevice> mDevices = new Dictionary<string, UPnPDevice>();
	}
}
