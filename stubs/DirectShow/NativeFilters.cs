// Stand-in for the declarations of the maker's native DirectShow filters: the COM interfaces the
// code calls on them, as plain C# interfaces with only the members it calls. The filter objects
// themselves are in GalrozaStreamingClient.cs and Unavailable.cs.
using System.Text;

namespace WELTETIX.Misc.DirectShow
{
	/// <summary>
	/// Receives the notifications of the streaming client (types: GalrozaStreamingClient.NotifyType),
	/// possibly on another thread.
	/// </summary>
	public interface IPspClientFilterCallback
	{
		void Notify(int type, int param);
	}

	/// <summary>
	/// The streaming client's own interface: callbacks, time-shift and positions in ms
	/// (origin of SetPosition: 0 start, 1 current, 2 end).
	/// </summary>
	public interface IPspClientFilter
	{
		int Register(IPspClientFilterCallback callback);
		int UnRegister(IPspClientFilterCallback callback);
		int GetTimeshift(out int timeshift);
		int SetTimeshift(int timeshift);
		int GetPositions(out int min, out int cur, out int max);
		int SetPosition(int offset, int origin);
	}

	/// <summary>
	/// Generic numeric and string parameters of the maker's filters; GetStrParam takes the
	/// buffer's capacity in len and gives back the length written.
	/// </summary>
	public interface IGetSetParam
	{
		int SetLParam(int id, int value);
		int GetLParam(int id, out int value);
		int SetStrParam(int id, string value);
		int GetStrParam(int id, StringBuilder value, ref uint len);
	}
}
