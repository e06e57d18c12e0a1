namespace S3GLib.Enum
{
    /// <summary>
    /// Which endstops an axis has; a descriptor's endstops attribute names one of these, in any case.
    /// </summary>
    public enum EndstopsType
    {
        NONE,
        MIN,
        MAX,
        BOTH
    }
}
