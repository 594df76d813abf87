/*
 * Keeps one shared list of remote TV devices, found by UPnP discovery or added by host and port,
 * and tracks which one is selected. When RemoteTv discovery is allowed, a UPnP control point
 * reports StreamingServer devices. Each friendly name is parsed into host, port and name, and a
 * RemoteTvDevice is built and connected before it is listed. Names are matched ignoring case, so
 * each name is listed once. Adding, removing and selecting raise events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.ObjectModel;

using Intel.UPNP;

using WELTETIX.QUASL;
using WELTETIX.Misc.App;

using WELTETIX.RemoteTv;
using WELTETIX.MediaPlay;

namespace WELTETIX.RemoteTvApp
{
	public class DeviceDiscovery : IDisposable
	{
		/// <summary>
		/// Read only by the constructor, so it must be set before GlobalInstance is first read;
		/// later changes neither start nor stop discovery.
		/// </summary>
		public static AllowedDevices Allowed
		{
			get { return sAllowed; }
			set { sAllowed = value; }
		}

		[Flags]
		public enum AllowedDevices : uint
		{
			None = 0,
			LibTv = 0x01,
			Pvr = 0x02,
			RemoteTv = 0x04,
			All = 0xffffffff
		}

		private DeviceDiscovery()
		{
			mDevices = new BindingList<IRemoteDevice>();

			if ((Allowed & AllowedDevices.RemoteTv) != 0)
			{
				mUPnPControlPoint = new UPnPSmartControlPoint(null,
					"urn:schemas-upnp-org:device:StreamingServer:1");
				mUPnPControlPoint.OnAddedDevice += OnAddedDevice;
				mUPnPControlPoint.OnRemovedDevice += OnRemovedDevice;
			}
		}

		// IDisposable Implementation

		public void Dispose()
		{
			// Disconnects every listed device and empties the list without raising
			// RemoteDeviceRemoved or clearing CurrentDevice.
			foreach (IRemoteDevice device in mDevices)
			{
				device.Disconnect();
			}
			mDevices.Clear();
		}

		#region Event Handling

		public event RemoteDeviceChangedEventHandler RemoteDeviceAdded;
		public event RemoteDeviceChangedEventHandler RemoteDeviceRemoved;
		public event RemoteDeviceChangedEventHandler RemoteDeviceSelected;

		#endregion

		#region GlobalInstance

		private static DeviceDiscovery sGlobal = null;

		public static DeviceDiscovery GlobalInstance
		{
			get
			{
				if (sGlobal == null)
				{
					sGlobal = new DeviceDiscovery();
				}
				return sGlobal;
			}
		}
		#endregion

		public ReadOnlyCollection<IRemoteDevice> Devices
		{
			// A read-only wrapper over the live list, so it reflects later additions and removals.
			get { return new ReadOnlyCollection<IRemoteDevice>(mDevices); }
		}

		public IRemoteDevice CurrentDevice
		{
			get { return mCurrentDevice; }
			set
			{
				// Setting the same device again raises no RemoteDeviceSelected event.
				if (mCurrentDevice == value)
					return;

				PTrace.D1(value == null ? "null" : value.HostName);

				mCurrentDevice = value;
				if (RemoteDeviceSelected != null)
				{
					RemoteDeviceSelected(this, mCurrentDevice);
				}
			}
		}

		public static string DefaultPort
		{
			get { return "8000"; }
		}

		public IRemoteDevice AddDevice(string host, string port, string hostName)
		{
			// Returns the already listed device with this name instead of a new one; if Connect
			// fails the result is null.
			IRemoteDevice device = GetDevice(hostName);
			if (device != null)
			{
				return device;
			}

			Uri LocationUri = new Uri(string.Format("http://{0}:{1}", host, port));
			device = new RemoteTvDevice(LocationUri, hostName);
			if (!AddDevice(device))
				return null;

			return device;
		}

		#region Service Methods

		private bool AddDevice(IRemoteDevice device)
		{
			// Connecting happens outside the lock, so the name is checked again under it; if the
			// same name was listed meanwhile, this reports success without adding or raising
			// events.
			if (!device.Connect())
				return false;

			lock (mDevices)
			{
				IRemoteDevice device2 = GetDevice(device.HostName);
				if (device2 != null)
					return true;

				mDevices.Add(device);
			}

			if (RemoteDeviceAdded != null)
			{
				RemoteDeviceAdded(this, device);
			}

			// Only while nothing is selected: the saved Application/Host setting is compared
			// ignoring case, so the last used device is selected again as soon as it appears.
			if (mCurrentDevice == null)
			{
				string lastUsedHostName = ((IReadOnlyProfile)UserSettings.Global).GetValue("Application", "Host", null);
				if (string.Compare(lastUsedHostName, device.HostName, true) == 0)
				{
					PTrace.D1("Restoring: {0}", device == null ? "null" : device.HostName);
					CurrentDevice = device;
				}
			}

			return true;
		}

		private IRemoteDevice GetDevice(string hostName)
		{
			lock (mDevices)
			{				
				foreach (IRemoteDevice device in mDevices)
				{
					if (string.Compare(device.HostName, hostName, true) == 0)
						return device;
				}
			}
			return null;
		}

		#endregion

		#region Private Members

		private BindingList<IRemoteDevice> mDevices;
		private IRemoteDevice mCurrentDevice;

		#endregion

		#region UPnP specific stuff

		private UPnPSmartControlPoint mUPnPControlPoint;

		private void OnAddedDevice(UPnPSmartControlPoint sender, UPnPDevice device)
		{
			PTrace.D1("{0} ({1})", device.BaseURL.Host, device.FriendlyName);

			string host = GetHost(device);
			string port = GetPort(device);
			string hostName = GetName(device);
			AddDevice(host, port, hostName);
		}

		private void OnRemovedDevice(UPnPSmartControlPoint sender, UPnPDevice device)
		{
			PTrace.D1("{0} ({1})", device.BaseURL.Host, device.FriendlyName);

			string hostName = GetName(device);
			IRemoteDevice remoteDevice = GetDevice(hostName);
			if (remoteDevice == null)
			{
				return;
			}

			// The selection is cleared first, raising RemoteDeviceSelected with null before the
			// device leaves the list and RemoteDeviceRemoved fires.
			if (mCurrentDevice == remoteDevice)
			{
				CurrentDevice = null;
			}

			lock (mDevices)
			{
				mDevices.Remove(remoteDevice);
			}

			if (RemoteDeviceRemoved != null)
			{
				RemoteDeviceRemoved(this, remoteDevice);
			}
		}

		private static string GetHost(UPnPDevice device)
		{
			return device.BaseURL.Host;
		}

		private static string GetPort(UPnPDevice device)
		{
			// A friendly name with exactly one colon is read as name:port, e.g. "Living:8001"
			// gives port 8001; no colon or several colons fall back to DefaultPort.
			string[] friendlyName = device.FriendlyName.Split(':');
			if (friendlyName.Length == 2)
			{
				return friendlyName[1];
			}
			return DefaultPort;
		}

		private static string GetName(UPnPDevice device)
		{
			// Same split as GetPort: "Living:8001" gives the name Living; otherwise the host of
			// the base URL becomes the name.
			string[] friendlyName = device.FriendlyName.Split(':');
			if (friendlyName.Length == 2)
			{
				return friendlyName[0];
			}
			return device.BaseURL.Host;
		}
		#endregion

		private static AllowedDevices sAllowed = AllowedDevices.All;
	}
}
