/*
 * Static facade that sends contact searches to LyncComManager and re-raises its results with an
 * isFound flag; the static constructor subscribes once, the first time this class is used.
 */
using Microsoft.Lync.Model;
using System;

namespace Welsarex.Multimedia
{
    public class MSearchInterface
    {
        #region events and Delegates
        public delegate void ContactFoundHandler(bool isFound , string contactUri, string displayName, string searchId);
        public static event ContactFoundHandler OnContactFound;
        #endregion events and Delegates

        static MSearchInterface()
        {
            Welsarex.Lync.LyncComManager.OnContactFound += LyncComManager_OnContactFound;
        }

        public static void SearchContact(string number, string searchId)
        {
            Welsarex.Lync.LyncComManager.BeginSearch(number, searchId);
        }

        public static void SearchContact(string number, Action<Contact> onResults)
        {
            Welsarex.Lync.LyncComManager.BeginSearch(number, onResults);
        }

        /// <summary>
        /// isFound is derived only from the URI: an empty or null contactUri gives false, and any
        /// other value gives true; the other arguments are passed on unchanged.
        /// </summary>
        static void LyncComManager_OnContactFound(UnifiedCommunicationType contactType, string contactUri, string displayName, string searchId)
        {
            bool isFound = false;

            if (!string.IsNullOrEmpty(contactUri))
                isFound = true;

            if (OnContactFound != null)
            {
                OnContactFound(isFound,  contactUri, displayName, searchId);
            }
        }
    }
}
