using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welsarex.Lync.CI.Manager.DragDrop
{
  /// <summary>
  /// Interface for drag source data.
  /// </summary>
  public interface IDragInfo
  {
    /// <summary>
    /// Get or set the drag data;
    /// this data is presented to the drop target.
    /// </summary>
    object Data { get; set; }

    /// <summary>
    /// Get the drag start position relative to the drag source.
    /// </summary>
    Point DragStartPosition { get; }

    /// <summary>
    /// Get or set the effects accepted by the target.
    /// </summary>
    DragDropEffects Effects { get; set; }

    /// <summary>
    /// Get the mouse button used to initiate the drag operation.
    /// </summary>
    MouseButton MouseButton { get; }

    /// <summary>
    /// Get the visual source.
    /// </summary>
    UIElement VisualSource { get; }

    /// <summary>
    /// The contact view linked to this drag. Unlike the other members here, it can also be set.
    /// </summary>
    UserControl ContactView { get; set; }
  }
}
