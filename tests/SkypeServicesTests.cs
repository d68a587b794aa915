/*
 * Checks that GetSkypeNumber applies only UIConfAccessCode rules, in their order. It also checks
 * that SearchContact caches each hit under the number exactly as typed, so later directory changes
 * do not show up for that number.
 */
using System.Collections.Generic;
using Xunit;
using static Welsarex.DialPlan.DialPlanManager.Purpose;
using static Welsarex.Lync.CI.Manager.Tests.Shared;

namespace Welsarex.Lync.CI.Manager.Tests
{
    [Collection("Lync")]
    public class SkypeServicesTests
    {
        [Fact]
        public void SkypeNumberFollowsTheConferenceAccessRulesInOrder()
        {
            // "0123" becomes "+33123" and then "+33 123". The Search rule in between is skipped.
            Rules(Rule(UIConfAccessCode, "^0", "+33"), Rule(Search, @"^\+33", "0"), Rule(UIConfAccessCode, @"^\+33(\d)", "+33 $1"));

            Assert.Equal("+33 123", new SkypeServices().GetSkypeNumber("0123"));
        }

        [Fact]
        public void SearchContactAnswersFromItsCacheByTheNumberAsGiven()
        {
            Rules(Rule(Search, "^00", "+"));
            Add("sip:ned@x", "Ned", "Ray", Tel("+4477001"));
            var services = new SkypeServices();
            var found = new List<string>();

            services.SearchContact("004477001", c => found.Add(c.Name + " " + c.Uri));
            Add("sip:ned@x", "Ned", "Roy", Tel("+4477001"));
            services.SearchContact("004477001", c => found.Add(c.Name + " " + c.Uri));
            services.SearchContact("+4477001", c => found.Add(c.Name + " " + c.Uri));
            services.SearchContact("+4400000", c => found.Add("none expected"));

            // The second "004477001" search answers from the cache with the old last name.
            // "+4477001" is a new key, so it sees the update. "+4400000" finds no one and its
            // callback never runs.
            Assert.Equal(new[] { "Ned Ray sip:ned@x", "Ned Ray sip:ned@x", "Ned Roy sip:ned@x" }, found);
        }
    }
}
