namespace IsPhone.Number
{
    /// <summary>
    /// Splits a SIP URI: "sip:+4930123@host;user=phone" gives the user "+4930123".
    /// </summary>
    public class Spliter
    {
        public string SipUriUser { get; private set; }

        public static Spliter Parse(string sipUri)
        {
            string user = sipUri.Split('@')[0];
            return new Spliter { SipUriUser = user.Substring(user.IndexOf(':') + 1).Split(';')[0] };
        }
    }
}
