using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welsarex.Lync.CI.Manager.DragDrop
{
  /// <summary>
  /// Interface that defines methods for dropping data.
  /// </summary>
  public interface IDropInfo
  {
    /// <summary>
    /// Get the data to be dropped.
    /// </summary>
    object Data { get; }

    /// <summary>
    /// Get the effects accepted by the target.
    /// </summary>
    DragDropEffects Effects { get; set; }

    /// <summary>
    /// Gets the drag info.
    /// </summary>
    IDragInfo DragInfo { get; }

    /// <summary>
    /// Get the drop position relative to the drop target.
    /// </summary>
    Point DropPosition { get; }

    /// <summary>
    /// Gets or sets the drop target adorner type.
    /// </summary>
    Type DropTargetAdorner { get; set; }

    /// <summary>
    /// Get the visual target.
    /// </summary>
    UIElement VisualTarget { get; }

    /// <summary>
    /// The contact view linked to this drop. Unlike the positional members, it can also be set.
    /// </summary>
    UserControl ContactView { get; set; }
  }
}
