/*
 * Records, at mouse-press time, where a possible drag began: the position relative to the window,
 * the button, the pressed element and its nearest enclosing UserControl. Data and Effects start
 * empty and None, and the drag handler fills them in before a drag is allowed to start.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Ink;

namespace Welsarex.Lync.CI.Manager.DragDrop
{
    public class DragInfo : IDragInfo
    {
        public DragInfo(Object sender, MouseButtonEventArgs e)
        {
            DragStartPosition = e.GetPosition(null);
            Effects = DragDropEffects.None;
            MouseButton = e.ChangedButton;
            VisualSource = sender as UIElement;
            ContactView = FindVisualParent<UserControl>(sender as UIElement);
        }

        /// <summary>
        /// Checks the element itself first, then walks up the visual tree; the walk stops and
        /// returns null at the root or at any parent that is not a UIElement.
        /// </summary>
        private T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            while (element != null)
            {
                if (element is T)
                    return (T)element;

                element = VisualTreeHelper.GetParent(element) as UIElement;
            }

            return null;
        }

        public Object Data { get; set; }

        public UserControl ContactView { get; set; }

        public Point DragStartPosition { get; private set; }

        public DragDropEffects Effects { get; set; }

        public MouseButton MouseButton { get; private set; }

        public UIElement VisualSource { get; private set; }
    }
}
