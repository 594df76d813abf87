/*
 * Constant key strings, with a nested class for the assembly attributes (name, version, culture,
 * public key token); some values are lowercase and others capitalized.
 */
namespace WELTETIX.BaseControls.XmlResource
{
	public sealed class Keywords
	{
		public const string ControlId = "ControlID";
		public const string Name = "Name";
		public const string Using = "Using";
		public const string UsingId = "UsingId";
		public const string Class = "Class";
		public const string Mapping = "mapping";
        
        public sealed class Assembly
		{
			public const string Name = "name";
			public const string Version = "version";
			public const string Culture = "culture";
			public const string PublicKeyToken = "PublicKeyToken";
		}
	}
}
