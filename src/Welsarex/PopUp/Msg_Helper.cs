/*
 * AddMessage and DelMessage both go through Raise, which queues while _pending is non-null and
 * otherwise raises the matching event with a null sender on the calling thread. Replay keeps
 * request order, so an add then a delete of one id before Start still ends removed.
 */
using System;
using System.Collections.Generic;

namespace Welsarex.PopUp
{
    /// <summary>
    /// Raises the notices to show and to remove. Those requested before Start are raised at Start.
    /// </summary>
    public static class Msg_Helper
    {
        private static List<EventArgs> _pending = new List<EventArgs>();

        public static event EventHandler<AddPopupMessageArgs> OnPopUpMessageAdd;
        public static event EventHandler<DeletePopupMessageArgs> OnPopUpMessageDel;

        public static void Start()
        {
            var pending = _pending;
            // Nulling the field before replaying makes Raise hand the queued items to handlers
            // instead of queuing them again; Start must run only once, since a second call finds
            // no list.
            _pending = null;
            pending.ForEach(Raise);
        }

        public static void AddMessage(PopupMessageType id, string title, string message, string toolTip)
        {
            Raise(new AddPopupMessageArgs { Id = id, Title = title, Message = message, ToolTip = toolTip });
        }

        public static void DelMessage(PopupMessageType id)
        {
            Raise(new DeletePopupMessageArgs { Id = id });
        }

        private static void Raise(EventArgs e)
        {
            if (_pending != null)
            {
                _pending.Add(e);
            }
            else if (e is AddPopupMessageArgs add)
            {
                OnPopUpMessageAdd?.Invoke(null, add);
            }
            else
            {
                // Only add and delete arguments are ever raised, so anything that is not an add is
                // a delete.
                OnPopUpMessageDel?.Invoke(null, (DeletePopupMessageArgs)e);
            }
        }
    }
}
