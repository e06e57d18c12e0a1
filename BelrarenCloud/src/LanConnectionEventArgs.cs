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
    /// Disconected keeps its spelling, since callers use the member by that name.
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
