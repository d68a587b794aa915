// Stands in for the message-pipe library through which other programs command this one.
namespace Prilefen.MsgPipe
{
    public enum Cmd
    {
        Version,
        Dial,
        Hangup,
        CallHold,
        SetCallIvrRedirection,
        CallLogGet,
        SetLanguage
    }
}
