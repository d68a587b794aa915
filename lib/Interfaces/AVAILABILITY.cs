namespace Interfaces
{
    /// <summary>
    /// Presence of a line. Every name but UNKNOWN is a Microsoft.Lync.Model.ContactAvailability
    /// name, as CoreManager converts it by name.
    /// </summary>
    public enum AVAILABILITY
    {
        UNKNOWN,
        Free,
        FreeIdle,
        Busy,
        BusyIdle,
        DoNotDisturb,
        TemporarilyAway,
        Away,
        Offline
    }
}
