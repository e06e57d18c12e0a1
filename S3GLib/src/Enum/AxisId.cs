namespace S3GLib.Enum
{
    /// <summary>
    /// The machine's axes in stepper order: G130 sends (int)AxisId as the stepper id.
    /// </summary>
    public enum AxisId
    {
        X,
        Y,
        Z,
        A,
        B
    }
}
