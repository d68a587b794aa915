// Stands in for the phone backend's sound: whether the ringer is muted.
namespace IsPhone.Phone
{
    public static class AmsipSound
    {
        public static bool IsMuteRinger { get; set; }
    }
}
