using S3GLib.Enum;

namespace S3GLib.Machine
{
    /// <summary>
    /// The endstops of one axis: one at its minimum, one at its maximum, either or both.
    /// </summary>
    public class Endstops
    {
        public Endstops(bool min, bool max)
        {
            EndstopsType = min ? (max ? EndstopsType.BOTH : EndstopsType.MIN) : (max ? EndstopsType.MAX : EndstopsType.NONE);
        }

        public EndstopsType EndstopsType { get; set; }
    }
}
