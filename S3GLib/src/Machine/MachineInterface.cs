namespace S3GLib.Machine
{
    /// <summary>
    /// The machine that raises a MachineStateChangeEvent; the host program implements it.
    /// </summary>
    public interface MachineInterface
    {
    }
}
