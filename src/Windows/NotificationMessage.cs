/*
 * Turns AddPopupMessageArgs into a message for display. It copies title, message, tooltip and
 * link, and turns each verb into a ButtonInfo that holds the verb's name, its action and a
 * reference back to this message. OnButtonClicked raises ButtonClicked for listeners.
 */
using Welsarex.PopUp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
namespace Welsarex.Lync.CI.Manager.Windows
{
    public class NotificationMessage
    {
        public event EventHandler<EventArgs> ButtonClicked;

        internal void OnButtonClicked()
        {
            if (ButtonClicked != null)
                ButtonClicked(this, EventArgs.Empty);
        }

        public PopupMessageType Id { get; set; }

        public String Title { get; set; }

        public string Message { get; set; }

        public string ToolTip { get; set; }

        public string Link { get; set; }

        public List<ButtonInfo> Buttons { get; set; }

        public NotificationMessage(AddPopupMessageArgs e)
        {
            this.Id = e.Id;
            this.Title = e.Title;
            this.Message = e.Message;

            // A period is added unless the text already ends in one. For example, "Connection
            // lost" becomes "Connection lost.", and "Done!" becomes "Done!.". e.Message must not
            // be null.
            if (!this.Message.EndsWith("."))
                this.Message += ".";

            this.ToolTip = e.ToolTip;
            this.Link = e.Link;
            // ToList builds the button list once, at construction. e.Verbs must not be null.
            this.Buttons = e.Verbs.Select(v => new ButtonInfo(v.Name, v.Action, this)).ToList();
        }

        public class ButtonInfo
        {
            public string Text { get; set; }
            public Action Action { get; set; }
            public NotificationMessage Message { get; set; }

            public ButtonInfo(string text, Action action, NotificationMessage message)
            {
                this.Text = text;
                this.Action = action;
                this.Message = message;
            }
        }
    }
}
