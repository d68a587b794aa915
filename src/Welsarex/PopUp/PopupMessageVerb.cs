using System;

namespace Welsarex.PopUp
{
    /// <summary>
    /// A button of a notice: its text and what it does.
    /// </summary>
    public class PopupMessageVerb
    {
        public string Name { get; set; }

        public Action Action { get; set; }
    }
}
