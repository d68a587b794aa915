/*
 * Event data naming, by its id, the notice to remove.
 */
using System;

namespace Welsarex.PopUp
{
    public class DeletePopupMessageArgs : EventArgs
    {
        public PopupMessageType Id { get; set; }
    }
}
