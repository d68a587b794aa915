namespace Interfaces
{
    /// <summary>
    /// Presence of a line. Every name but UNKNOWN is a Microsoft.Lync.Model.ContactAvailability
    /// name, as CoreManager converts it by name, with Lync's number, as LyncComManager hands it on.
    /// </summary>
    public enum AVAILABILITY
    {
        UNKNOWN = 0,
        Free = 3500,
        FreeIdle = 5000,
        Busy = 6500,
        BusyIdle = 7500,
        DoNotDisturb = 9500,
        TemporarilyAway = 12500,
        Away = 15500,
        Offline = 18500
    }
}
