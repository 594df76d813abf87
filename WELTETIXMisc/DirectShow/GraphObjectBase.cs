/*
 * Subclasses supply ResolveFilterCore. FilterResolved is raised whatever it returns, but not when
 * it throws. DestroyFilter disposes the current Filter and clears it, so a second call does
 * nothing.
 */
namespace WELTETIX.Misc.DirectShow
{
	/// <summary>
	/// Base of graph objects: ResolveFilter raises WillResolveFilter, lets ResolveFilterCore set
	/// the Filter and raises FilterResolved.
	/// </summary>
	public abstract class GraphObjectBase : IGraphObject
	{
		/// <summary>
		/// Both events pass this object as their only argument.
		/// </summary>
		public event GraphObjectEventHandler WillResolveFilter;
		public event GraphObjectEventHandler FilterResolved;

		private Filter mFilter;
		private string mName;

		public Filter Filter
		{
			get { return mFilter; }
			set { mFilter = value; }
		}

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		public bool ResolveFilter(GraphWizard wizard)
		{
			if (WillResolveFilter != null)
				WillResolveFilter(this);

			bool resolved = ResolveFilterCore(wizard);

			if (FilterResolved != null)
				FilterResolved(this);

			return resolved;
		}

		protected abstract bool ResolveFilterCore(GraphWizard wizard);

		public virtual void DestroyFilter(GraphWizard wizard)
		{
			if (mFilter != null)
			{
				mFilter.Dispose();
				mFilter = null;
			}
		}
	}
}
