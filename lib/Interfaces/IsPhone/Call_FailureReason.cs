/*
 * Nine failure reasons; UNDEFINED comes first, so an unset value reads as UNDEFINED.
 */
namespace IsPhone.Phone
{
    public enum Call_FailureReason
    {
        UNDEFINED,
        NORMAL,
        REMOTEREJECTED,
        WRONGNUMBER,
        USERNOTREGISTERED,
        NOREPLY,
        CALLREJECTED,
        UNSUPPORTED_MEDIA,
        INTERNAL_SERVER_ERROR
    }
}
