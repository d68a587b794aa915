/*
 * Event data for a notice to show: id, title, message, tooltip, link, and a verb list that starts
 * empty, not null.
 */
using System;
using System.Collections.Generic;

namespace Welsarex.PopUp
{
    public class AddPopupMessageArgs : EventArgs
    {
        public PopupMessageType Id { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public string ToolTip { get; set; }

        public string Link { get; set; }

        public List<PopupMessageVerb> Verbs { get; set; } = new List<PopupMessageVerb>();
    }
}
