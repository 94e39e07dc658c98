using System;
using OpenNETCF.IO.Serial;
using SELVETIX.Variables;
using System.Windows.Forms;

namespace SELVETIX
{
    /// <summary>
    /// Carries the error code and the related data string of a serial-port error.
    /// </summary>
    public class PortErrorEventArgs : System.EventArgs
    {
        public uint ErrorCode;
        public string ErrorParcel;

        public PortErrorEventArgs(uint ErrorCode, string ErrorParcel)
        {
            this.ErrorCode = ErrorCode;
            this.ErrorParcel = ErrorParcel;
        }
    }

    /// <summary>
    /// Carries which input signal changed and its new state.
    /// </summary>
    public class PortInputEventArgs : System.EventArgs
    {
        public InputSignals Signal;
        public bool State = false;

        public PortInputEventArgs(InputSignals Signal, bool State)
        {
            this.Signal = Signal;
            this.State = State;
        }
    }
}
