namespace Welsarex.PopUp
{
    /// <summary>
    /// Identity of a notice: a newer notice replaces the one with the same identity, except None.
    /// </summary>
    public enum PopupMessageType
    {
        None,
        std_network_connection_error,
        std_voice_mail
    }
}
