namespace Welsarex.Lync.CI.Manager.DragDrop
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Handles the Drag from an item.
    /// </summary>
    public class DefaultDragHandler : IDragSource
    {
        #region Public Methods and Operators

        /// <summary>
        /// The drag initialized.
        /// </summary>
        /// <param name="dragInfo">The drag event info.</param>
        public virtual void StartDrag(IDragInfo dragInfo)
        {
            // Starting from None means a drag without a contact view is refused.
            dragInfo.Effects = DragDropEffects.None;

            //we only accept contact view items
            if (dragInfo.ContactView == null)
            {
                return;
            }

            dragInfo.Data = dragInfo.ContactView; 
            // The contact view itself becomes the drag data that a drop target receives.
            dragInfo.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// The dropped.
        /// </summary>
        /// <param name="dropInfo">The drop info.</param>
        public virtual void Dropped(IDropInfo dropInfo)
        {
            
        }
        #endregion
    }
}
