namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Nachircht über Änderung der Scroll-Position 
	/// </summary>
	public delegate void ScrollPositionChangedEventHandler(object sender, ScrollPositionChangedEventArgs e);
} // WELTETIX.BaseControls
