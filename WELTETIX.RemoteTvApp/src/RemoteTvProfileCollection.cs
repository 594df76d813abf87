using System.Collections.Generic;

using WELTETIX.RemoteTv;

namespace WELTETIX.RemoteTvApp
{
  /// <summary>
  /// An implementation of a collection of profiles used by the RemoteTv Application.
  /// </summary>
  public class RemoteTvProfileCollection : List<IStreamProfile>, IStreamProfileCollection
  {

  }
}
