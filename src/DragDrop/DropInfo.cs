using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welsarex.Lync.CI.Manager.DragDrop
{
    /// <summary>
    /// A drag over a drop target, taken from the drag event and the drag in progress.
    /// </summary>
    public class DropInfo : IDropInfo
    {
        public DropInfo(Object sender, DragEventArgs e, DragInfo dragInfo)
        {
            DragInfo = dragInfo;
            Data = e.Data.GetData(DragDropHandler.DataFormat.Name);
            Effects = e.Effects;
            VisualTarget = sender as UIElement;
            DropPosition = e.GetPosition(VisualTarget);
            // The nearest UserControl at or above the target, possibly the target itself.
            for (DependencyObject element = VisualTarget; element != null && ContactView == null; element = VisualTreeHelper.GetParent(element))
            {
                ContactView = element as UserControl;
            }
        }

        public Object Data { get; private set; }

        public DragDropEffects Effects { get; set; }

        public IDragInfo DragInfo { get; private set; }

        public Point DropPosition { get; private set; }

        public Type DropTargetAdorner { get; set; }

        public UIElement VisualTarget { get; private set; }

        public UserControl ContactView { get; set; }
    }
}
