/*
 * Wraps one connection and build state of a machine and answers questions about it: whether a
 * build is running, whether the machine is connected, and whether it may start a print or be
 * reconfigured. The state is fixed at construction; Clone copies it and equals compares only it.
 */
using System;

namespace S3GLib.Machine
{
    public class MachineState : ICloneable
    {
        public enum State
        {
            NOT_ATTACHED,
            CONNECTING,
            READY,
            BUILDING,
            BUILDING_OFFLINE,
            PAUSED,
            ERROR,
        }
        private State state;

        public MachineState(State state)
        {
	        this.state = state;
        }

        public State getState()
        {
            return state;
        }

        public bool isBuilding()
        {
            // Covers the same three states as isPrinting, so a paused or offline build still
            // counts as building.
            return state == State.BUILDING || state == State.PAUSED || state == State.BUILDING_OFFLINE;
        }

        public bool isConnected()
        {
            // NOT_ATTACHED, CONNECTING and BUILDING_OFFLINE count as not connected, while ERROR
            // counts as connected.
            return state == State.READY || state == State.BUILDING || state == State.PAUSED || state == State.ERROR;
        }

        public bool canPrint()
        {
            // Windows can't do offline building. Don't allow "attached" to mean "is doing offline build"
            return state == State.READY;
        }

        public bool isPrinting()
        {
            return state == State.BUILDING || state == State.BUILDING_OFFLINE || state == State.PAUSED;
        }

        public bool isPaused()
        {
            return state == State.PAUSED;
        }

        public bool isConfigurable()
        {
            // True only for READY and ERROR, the connected states that are not printing.
            return isConnected() && !isPrinting();
        }

        public bool equals(MachineState other)
        {
            // Throws NullReferenceException when other is null.
            return other.state == state;
        }


        public Object Clone()
        {
            try
            {
                // A shallow copy, which is complete here because the enum is the only field.
                return MemberwiseClone();
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
