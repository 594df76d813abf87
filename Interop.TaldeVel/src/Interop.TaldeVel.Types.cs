using System;
using System.Runtime.InteropServices;

namespace Interop.TaldeVel
{
	#region Enums

	/// <summary>
	/// Kind of tuner a channel is received with. The remote TV server sends the member name as the
	/// channel's type.
	/// </summary>
	public enum _TunerType
	{
		AirAnalog = 0,
		AirDigital = 1,
		CableAnalog = 2,
		CableDigital = 3,
		Satellite = 4,
		SSource = 5,
		Terrestrial = 6,
		IPTV = 7,
	}

	public enum _MediaStreamType
	{
		Video = 0,
		Audio = 1,
	}

	#endregion // Enums
	#region Interfaces

	public interface IOutput
	{
		string Name { get; }
	}

	public interface IAudioSource
	{
	}

	public interface IAudioSources : System.Collections.IEnumerable
	{
	}

	public interface IAudioDestination
	{
	}

	public interface IAudioDestinations : System.Collections.IEnumerable
	{
	}

	#endregion // Interfaces
}
