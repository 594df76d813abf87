namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Common properties of the Galroza controls; containers pass Opacity and Redraw on to
	/// their children through it.
	/// </summary>
	public interface IGalrozaControl
	{
		double Opacity { get; set; }
		double OpacityForeground { get; set; }
		string ControlID { get; set; }
		bool Redraw { get; set; }
	}
}
