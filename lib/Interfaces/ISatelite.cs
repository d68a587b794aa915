namespace Interfaces
{
    /// <summary>
    /// One phone line of the backend (SIP softphone or CTI desk phone) and what it supports.
    /// </summary>
    public interface ISatelite
    {
        string ID { get; }
        bool IsCTI { get; }
        bool IsLoggedIn { get; }
        bool IsSupportsCallAccept { get; }
        bool IsSupportsCallRedirect { get; }
        bool IsSupportsDTMF { get; }
        bool IsSupportsLiftHandset { get; }
        bool IsSupportsCallVideo { get; }
        bool IsSupportsCallGroup { get; }
        bool IsSupportsCallConference { get; }

        void CallRedirect(string callId, string number);
    }
}
