namespace WELTETIX.RemoteTv
{
  /// <summary>
  /// A channel of a device; Id is its identity on the server.
  /// </summary>
  public interface ITvChannel
  {
    string Id { get; }
    string Name { get; }
  }

  /// <summary>
  /// A named list of channels.
  /// </summary>
  public interface ITvChannelCollection
  {
    string Name { get; }
  }
}
