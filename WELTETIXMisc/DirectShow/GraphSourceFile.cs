using System.IO;

namespace WELTETIX.Misc.DirectShow
{
	/// <summary>
	/// A media file as graph source, read by the file source filter.
	/// </summary>
	public class GraphSourceFile : GraphObjectBase, IGraphSourceObject
	{
		private string mFile;

		public GraphSourceFile(string file)
		{
			mFile = file;
			Name = Path.GetFileName(file);
		}

		public object Source
		{
			get { return mFile; }
		}

		protected override bool ResolveFilterCore(GraphWizard wizard)
		{
			AsyncReader reader = new AsyncReader();

			// A file that cannot be opened throws here.
			DsError.ThrowExceptionForHR(((IFileSourceFilter)reader).Load(mFile, null));

			Filter = new Filter((IBaseFilter)reader, Name);
			return true;
		}
	}
}
