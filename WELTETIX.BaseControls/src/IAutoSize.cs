namespace WELTETIX.BaseControls
{
	/// <summary>
	/// A control that can size itself after its renderer.
	/// </summary>
	public interface IAutoSize
	{
		bool AutoSize { get; }
		AutoSizeHelper AutoSizeHelper { get; }
	}
}
