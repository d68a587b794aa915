/*
 * Implements ISkypeServices by delegating to shared managers: numbers are converted with the
 * dial-plan rules for the UIConfAccessCode purpose, contact lookups go through MSearchInterface
 * with results cached by number, and instant messages are opened through CallManager.
 */
using Welsarex.DialPlan;
using Welsarex.Multimedia;
using Interfaces;
using System;
using System.Collections.Generic;

namespace Welsarex.Lync.CI.Manager
{
    public class SkypeServices : ISkypeServices
    {
        Dictionary<string, SkypeContact> cache;
        public SkypeServices()
        {
            cache = new Dictionary<string, SkypeContact>();
        }
        public string GetSkypeNumber(string number)
        {
            return CoreManager.LyncSearchRule.ConvertRules(number, DialPlanManager.Purpose.UIConfAccessCode);
        }

        /// <summary>
        /// A cached number is answered synchronously while the lock is held; a miss starts a search
        /// whose callback stores the display name and URI, then reports them. A number searched
        /// again before its first result arrives starts another search.
        /// </summary>
        public void SearchContact(string number, Action<SkypeContact> onResults)
        {
            lock (cache)
            {
                if (cache.ContainsKey(number))
                {
                    onResults(cache[number]);
                    return;
                }

                MSearchInterface.SearchContact(number, (contact) =>
                {
                    lock (cache)
                    {
                        cache[number] = new SkypeContact { Name = contact.GetContactInformation(Microsoft.Lync.Model.ContactInformationType.DisplayName).ToString(), Uri = contact.Uri };
                        onResults(cache[number]);
                    }
                });
            }
        }

        public void TryStartIm(string contactUri)
        {
            CallManager.OpenLyncCommunication(contactUri);
        }
    }
}
