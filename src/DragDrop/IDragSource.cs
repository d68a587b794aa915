namespace Welsarex.Lync.CI.Manager.DragDrop
{
  /// <summary>
  /// Provides methods for dragging items.
  /// </summary>
  public interface IDragSource
  {
    /// <summary>
    /// Initiates a drag-and-drop operation.
    /// </summary>
    /// <param name="dragInfo">
    /// Information about the drag.
    /// </param>
    void StartDrag(IDragInfo dragInfo);

    /// <summary>
    /// Called after the drag operation has completed.
    /// Source object can perform the "MOVE" operation here.
    /// </summary>
    /// <param name="dropInfo">
    /// Information about the drop.
    /// </param>
    void Dropped(IDropInfo dropInfo);
  }
}
