/// <summary>
/// Logging categories numbered upward from zero; each one is switched on or off separately through
/// getLogLevel and setLogLevel.
/// </summary>
public enum LOG_LEVEL
{
    SYSTEM=0,
    SSDP,
    DATABASE,
    HTTP,
    CLIENT,
    UPNP_EVENTING,
    XML,
    PLUGINS,
    FILE_SCANNER,
}
