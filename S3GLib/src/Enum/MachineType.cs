namespace S3GLib.Enum
{
    /// <summary>
    /// The machine families, told apart by the prefix of the descriptor's name.
    /// </summary>
    public enum MachineType
    {
        Daldanix,
        Norrirel
    }
}
