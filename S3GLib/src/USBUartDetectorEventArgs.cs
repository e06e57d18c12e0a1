/*
 * Event arguments carrying one Cancel flag, a read-write property over a private bool that starts
 * false. The DriveDetectorEventHandler delegate takes this type as its second parameter.
 */
using System;
using Microsoft.Win32;
using S3GLib;

namespace S3GLib
{
    #region USBUartDetectorEventArgs class \\
    public class USBUartDetectorEventArgs : EventArgs
    {
        #region Fields \\
        bool cancel;
        #endregion

        #region Properties \\
        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }
        #endregion

    }
    #endregion
}
