namespace WELTETIX.Misc.DirectShow
{
	/// <summary>
	/// Raised by a graph object around ResolveFilter.
	/// </summary>
	public delegate void GraphObjectEventHandler(object sender);

	/// <summary>
	/// An end of a graph that GraphWizard builds: it resolves its filter when added to the
	/// wizard and destroys it when the graph is destroyed.
	/// </summary>
	public interface IGraphObject
	{
		event GraphObjectEventHandler WillResolveFilter;
		event GraphObjectEventHandler FilterResolved;

		Filter Filter { get; set; }
		string Name { get; set; }

		bool ResolveFilter(GraphWizard wizard);
		void DestroyFilter(GraphWizard wizard);
	}

	/// <summary>
	/// A source end: its filter's output pins are rendered.
	/// </summary>
	public interface IGraphSourceObject : IGraphObject
	{
		object Source { get; }
	}

	/// <summary>
	/// A render end: its filter's input pins receive the sources.
	/// </summary>
	public interface IGraphDestinationObject : IGraphObject
	{
	}
}
