/*
 * Event arguments that carry the machine whose state changed, its new state and an optional
 * message, which the two-argument constructor leaves null; the getters only read them back.
 */
using System;

namespace S3GLib.Machine
{
    public class MachineStateChangeEvent : EventArgs
    {
        private MachineInterface source;
        private MachineState current; // old state is ignored
        private String message;

        public MachineStateChangeEvent(MachineInterface source, MachineState current) 
        {
	        this.source = source;
	        this.current = current;
            this.message = null;
        }

        public MachineStateChangeEvent(MachineInterface source, MachineState current, String message) 
        {
	        this.source = source;
	        this.current = current;
	        this.message = message;
        }

        public MachineInterface getSource()
        {
            return source;
        }

        public MachineState getState()
        {
            return current;
        }

        public String getMessage()
        {
            return message;
        }
    }
}
