/*
 * Create must run before any other member, because all of them use the icons and submenus it
 * stores in static fields. It shows the main icon at once and builds the voicemail icon hidden
 * until ShowVoicemail(true). SetOutputs and SetPresence rebuild their submenus from scratch on
 * each call, with all items sharing one click handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Interfaces;
using Welsarex.Language;

namespace Welsarex.Lync.CI.Manager
{
    /// <summary>
    /// The tray icon with its menu, and a second icon shown while there is voicemail; both use
    /// system icons. CoreManager attaches its handlers.
    /// </summary>
    internal static class SystemTray
    {
        private static NotifyIcon _icon;
        private static NotifyIcon _voicemailIcon;
        private static ToolStripMenuItem _outputs;
        private static ToolStripMenuItem _presence;

        internal static void Create(EventHandler doubleClick, EventHandler voicemailDoubleClick, CancelEventHandler opening)
        {
            _icon = new NotifyIcon { Icon = SystemIcons.Application, Text = Interfaces.Properties.ProductName, ContextMenuStrip = new ContextMenuStrip(), Visible = true };
            _icon.DoubleClick += doubleClick;
            // The opening handler runs before each display of the menu and receives
            // CancelEventArgs, so it can still change items or cancel showing.
            _icon.ContextMenuStrip.Opening += opening;

            _voicemailIcon = new NotifyIcon { Icon = SystemIcons.Information, Text = LangManager.GetValue("LABEL_VM", "Voicemail") };
            _voicemailIcon.DoubleClick += voicemailDoubleClick;

            _outputs = new ToolStripMenuItem(LangManager.GetValue("MENU_OUTPUT", "Output"));
            _presence = new ToolStripMenuItem(LangManager.GetValue("MENU_PRESENCE", "Presence"));
            _icon.ContextMenuStrip.Items.Add(_outputs);
            _icon.ContextMenuStrip.Items.Add(_presence);
        }

        internal static void Add(string text, EventHandler click)
        {
            _icon.ContextMenuStrip.Items.Add(text, null, click);
        }

        internal static void AddLink(string header, string uri, EventHandler click)
        {
            // Output's index is taken at each call, so links keep their order above it while Add
            // items go last: links A then B turn Output, Presence into A, B, Output, Presence. Tag
            // keeps the URI for the shared handler.
            _icon.ContextMenuStrip.Items.Insert(_icon.ContextMenuStrip.Items.IndexOf(_outputs), new ToolStripMenuItem(header, null, click) { Tag = uri });
        }

        internal static void SetOutputs(IEnumerable<ISatelite> satelites, EventHandler click)
        {
            _outputs.DropDownItems.Clear();
            foreach (ISatelite satelite in satelites)
                _outputs.DropDownItems.Add(new ToolStripMenuItem(satelite.ID, null, click) { Tag = satelite });
        }

        internal static void SetPresence(List<System.Windows.Controls.MenuItem> presenceList, EventHandler click)
        {
            _presence.DropDownItems.Clear();
            foreach (System.Windows.Controls.MenuItem item in presenceList)
                _presence.DropDownItems.Add(new ToolStripMenuItem(Convert.ToString(item.Header), null, click) { Name = item.Name, Checked = item.IsChecked });
        }

        internal static void ShowVoicemail(bool visible)
        {
            _voicemailIcon.Visible = visible;
        }

        internal static void Dispose()
        {
            // The null checks make Dispose before Create do nothing; disposing takes the icons off
            // the tray.
            _icon?.Dispose();
            _voicemailIcon?.Dispose();
        }
    }
}
