namespace WELTETIX.BaseControls.XmlResource
{
	/// <summary>
	/// Benachrichtigt, dass ein Objekt nach dem Erzeugen durch den Resource-Loader nochmals bearbeitet werden kann
	/// </summary>
	public delegate void PostCreateObjectEventHandler(object sender, PostCreateObjectEventArgs e);
}
