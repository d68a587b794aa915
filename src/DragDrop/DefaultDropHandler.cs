namespace Welsarex.Lync.CI.Manager.DragDrop
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Default IDropTarget implementation.
    /// </summary>
    public class DefaultDropHandler : IDropTarget
    {
        #region Public Methods and Operators

        /// <summary>
        /// Defines whether the data object is acceptable.
        /// </summary>
        /// <param name="dropInfo">The drop target event info.</param>
        public virtual void DragOver(IDropInfo dropInfo)
        {
            if (CanAcceptData(dropInfo))
            {
                // The effect is set only for acceptable data; otherwise whatever effect the drop
                // info already holds is kept.
                dropInfo.Effects = DragDropEffects.Link;
            }
        }

        /// <summary>
        /// Drop Event Handler.
        /// </summary>
        /// <param name="dropInfo">The drop target event info.</param>
        public virtual void Drop(IDropInfo dropInfo)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Checks if a drag can be accepted.
        /// </summary>
        /// <param name="dropInfo">Information about the drop target.</param>
        /// <returns>
        /// True if the given drag operation can be accepted.
        /// </returns>
        protected static bool CanAcceptData(IDropInfo dropInfo)
        {
            // Any UserControl is accepted as drag data, so the contact views passed by the drag
            // handler qualify when they are UserControls.
            if (dropInfo.Data is System.Windows.Controls.UserControl)
            {
                return true;
            }

            return false;
        }
        #endregion

    }
}
