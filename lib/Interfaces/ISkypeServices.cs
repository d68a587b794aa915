/*
 * Maps a number, searches contacts with results passed to a callback, and starts IM by URI.
 */
using System;

namespace Interfaces
{
    public interface ISkypeServices
    {
        string GetSkypeNumber(string number);
        void SearchContact(string number, Action<SkypeContact> onResults);
        void TryStartIm(string contactUri);
    }
}
