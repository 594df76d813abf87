using System;
using System.Collections.Generic;

namespace WELTETIX.RemoteTv
{
  [Flags]
  public enum ProfileFlag
  {
    None = 0,
    Default = 1
  }

  /// <summary>
  /// A streaming profile of the server; Id is what the stream URL carries.
  /// </summary>
  public interface IStreamProfile
  {
    string Id { get; }
    string Name { get; }
    string Description { get; }
    ProfileFlag Flags { get; }
  }

  public interface IStreamProfileCollection : IList<IStreamProfile>
  {
  }
}
