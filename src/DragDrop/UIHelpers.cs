using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace Welsarex.Lync.CI.Manager.DragDrop
{
    public static class UIHelpers
    {
        /// <summary>
        /// Recursive. The child itself is never tested, only its ancestors. Returns null when the
        /// tree runs out without a match.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child)
      where T : DependencyObject
        {
            // Get the parent object of the specified child object
            DependencyObject parentObject = GetParentObject(child);

            // Is the parent null?
            if (parentObject == null) return null;

            // Can we cast it to the known type?
            T parent = parentObject as T;
            if (parent != null)
            {
                // It's a match
                return parent;
            }
            else
            {
                // Not the correct type, perhaps it has a parent
                return TryFindParent<T>(parentObject);
            }
        }

        /// <summary>
        /// ContentElements are not Visuals, and VisualTreeHelper.GetParent throws for them. They go
        /// through ContentOperations first, then their logical Parent.
        /// </summary>
        public static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null)
                return null;

            // Changed to support using the function with children elements that
            // are ContentElements (e.g. Run for a TextBlock) as well
            ContentElement contentElement = child as ContentElement;
            if (contentElement != null)
            {
                // Supports ContentElement
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null)
                {
                    // Its parent is not null
                    return parent;
                }
                else
                {
                    // Fall back to the logical parent of a framework content element
                    FrameworkContentElement frameworkContentElement =
                        contentElement as FrameworkContentElement;
                    if (frameworkContentElement == null)
                    {
                        return null;
                    }
                    else
                    {
                        return frameworkContentElement.Parent;
                    }
                }
            }
            else
            {
                // Supports Visuals
                return VisualTreeHelper.GetParent(child);
            }
        }

        /// <summary>
        /// Pushes the current values of the given properties back to their binding sources on obj
        /// and every visual descendant, depth first. Properties without a binding are skipped.
        /// </summary>
        public static void UpdateBindingSources(DependencyObject obj, params DependencyProperty[] properties)
        {
            foreach (DependencyProperty dp in properties)
            {

                // get the binding expression from the control...
                BindingExpression be = BindingOperations.GetBindingExpression(obj, dp);
                if (be != null)
                {
                    be.UpdateSource();
                }
            }

            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; i++)
            {
                DependencyObject subObj = VisualTreeHelper.GetChild(obj, i);
                UpdateBindingSources(subObj, properties);
            }
        }

        /// <summary>
        /// The point is relative to reference. Unlike TryFindParent, the hit element itself is
        /// tested first. Returns null when nothing is hit.
        /// </summary>
        public static T TryFindFromPoint<T>(UIElement reference, Point point)
            where T : DependencyObject
        {
            DependencyObject element = reference.InputHitTest(point) as DependencyObject;
            if (element == null) return null;
            else if (element is T) return (T)element;
            else return TryFindParent<T>(element);
        }
    }
}
