using System;

namespace Belraren.Cloud
{
    /// <summary>
    /// Event data that carries one LanConnectionState; the state is set only through the
    /// constructor.
    /// </summary>
    public class LanConnectionEventArgs : EventArgs
    {
        public LanConnectionState State { get; private set; }

        public LanConnectionEventArgs(LanConnectionState state)
        {
            State = state;
        }
    }

    /// <summary>
    /// The member name Disconected is used as spelled, so renaming it changes the enum name.
    /// </summary>
    public enum LanConnectionState
    {
        Disconected,
        Operational,
        Printing,
        Paused,
        PrinterError,
        FormatError,
        ConnectionError
    }
}
