namespace Welsarex.Lync.CI.Manager.DragDrop
{
  /// <summary>
  /// Methods for determining the target for a drop operation.
  /// </summary>
  public interface IDropTarget
  {
    /// <summary>
    /// Called when a drag source is draggin over the target.
    /// </summary>
    /// <param name="dropInfo">
    /// Information about the drop.
    /// </param>
    void DragOver(IDropInfo dropInfo);

    /// <summary>
    /// Called when the data is dropped.
    /// </summary>
    /// <param name="dropInfo">
    /// Information about the drop.
    /// </param>
    void Drop(IDropInfo dropInfo);
  }
}
