namespace RouterGuard.Model.Enums
{
    /// <summary>
    /// UnknownWifi is used when only the parent access point is known, for example behind a
    /// repeater.
    /// </summary>
    public enum DeviceConnectionType
    {
        GuestWifi,
        Wifi24,
        Wifi5,
        Cable,
        // used for repeaters when only parent ap ip is known
        UnknownWifi,
    }
}
