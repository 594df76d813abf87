namespace WELTETIX.Misc.Util
{
	/// <summary>
	/// Implemented by a view object that stands for another object, which it hands out.
	/// </summary>
	public interface IWrappedObjectProvider
	{
		object WrappedObject { get; }
	}
}
