using System;
using System.Globalization;
using System.Text;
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

    public delegate void ERROREventHandler(object sender, PortErrorEventArgs e);
    public delegate void InputEventHandler(object sender, PortInputEventArgs e);

    /// <summary>
    /// Serial port of the device. The internal port (PortType false) is the master of the boards:
    /// parcels ":addr;cmd;data;" out, answers "!addr;data;" back, each line ended by CR LF. The
    /// external port (PortType true) answers an outside master in the same ASCII protocol or in
    /// MODBUS RTU, or polls external modules as a MODBUS RTU master. Numbers travel as the hex of
    /// their bytes in memory order, least significant first.
    /// </summary>
    public class COM_port
    {
        public string Name = "";
        public bool PortType;                   // false - внутренний порт, true - внешний
        public int BaudRate;
        public int Timeout;                     // ожидание ответа, мс
        public byte Parity;                     // 0 - нет, 1 - нечёт, 2 - чёт, 3 - маркер, 4 - пробел
        public byte StopBits;                   // 0 - 1, 1 - 2
        public ProtocolType Protocol = ProtocolType.ZalvorioASCII;
        public int MaxRecieveRepeated = 3;      // число повторов запроса без ответа
        public int CryticalErrorCount;          // ошибок передачи подряд
        public bool DSR = true, CTS = true;
        public string[] Error = { "Нет ошибок", "Порт не открыт", "Ошибка передачи", "Нет ответа",
            "Ошибка формата посылки", "Ошибка контрольной суммы", "Ответ другого устройства", "Устройство ответило ошибкой MODBUS" };

        public event ERROREventHandler ErrorEvent;
        public event InputEventHandler InputEvent;
        public event InputEventHandler ReceiveEvent;    // пришли данные (аргументы null)

        private Port port;
        private string rx = "";                 // принятый, ещё не разобранный текст
        private string LastParcel = "";
        private const int FrameGap = 50;        // пауза, завершающая кадр MODBUS RTU, мс
        private static Encoding Enc = Encoding.GetEncoding(1251);
        private static ushort[] CRCTable = new ushort[256];

        static COM_port()
        {
            for (int i = 0; i < 256; i++)
            {
                ushort c = (ushort)i;
                for (int j = 0; j < 8; j++) c = (ushort)((c & 1) != 0 ? (c >> 1) ^ 0xA001 : c >> 1);
                CRCTable[i] = c;
            }
        }

        public bool Open(string PortName, int BaudRate, int Timeout)
        {
            lock (this)
            {
                Close();
                Name = PortName;
                this.BaudRate = BaudRate;
                this.Timeout = Timeout;
                Port p = new Port(PortName);
                if (!p.Open() || !p.SetLine(BaudRate, Parity, StopBits))
                {
                    p.Close();
                    SetError(1, PortName);
                    return false;
                }
                p.DataReceived += new EventHandler(OnDataReceived);
                p.SignalsChanged += new EventHandler(OnSignalsChanged);
                port = p;
                rx = "";
                DSR = p.DSR;
                CTS = p.CTS;
                return true;
            }
        }

        public void Close()
        {
            lock (this)
            {
                if (port != null) port.Close();
                port = null;
            }
        }

        /// <summary>
        /// Reopens the port (a lost USB adapter comes back) and sets the protocol.
        /// </summary>
        public bool ReLoadPort(ProtocolType Protocol)
        {
            lock (this)
            {
                Close();
                if (!Open(Name, BaudRate, Timeout)) return false;
                return SetPortActiveProtocol(Protocol);
            }
        }

        public bool SetPortActiveProtocol(ProtocolType Protocol)
        {
            lock (this)
            {
                if (port == null || !port.SetLine(BaudRate, Parity, StopBits)) return false;
                this.Protocol = Protocol;
                ClrRxBuffer();
                return true;
            }
        }

        public bool SetBaudRate(int BaudRate)
        {
            lock (this)
            {
                if (port == null || !port.SetLine(BaudRate, Parity, StopBits)) return false;
                this.BaudRate = BaudRate;
                return true;
            }
        }

        public void RefreshSignals()
        {
            Port p = port;
            if (p == null) return;
            bool c = p.CTS, d = p.DSR;
            if (c != CTS)
            {
                CTS = c;
                if (InputEvent != null) InputEvent(this, new PortInputEventArgs(InputSignals.CTS, c));
            }
            if (d != DSR)
            {
                DSR = d;
                if (InputEvent != null) InputEvent(this, new PortInputEventArgs(InputSignals.DSR, d));
            }
        }

        public void Set_DTR()
        {
            if (port != null) port.DTR = true;
        }

        public void Clr_DTR()
        {
            if (port != null) port.DTR = false;
        }

        public void ClrRxBuffer()
        {
            lock (this)
            {
                rx = "";
                if (port != null) port.Purge();
            }
        }

        /// <summary>
        /// Sends a text parcel with CR LF. The internal port first drops unread input, so a late
        /// answer is not taken for the next one. Returns 0, or the Error[] code.
        /// </summary>
        public int Transmit(string Parcel)
        {
            lock (this)
            {
                if (!PortType) ClrRxBuffer();
                LastParcel = Parcel;
                return Write(Enc.GetBytes(Parcel + "\r\n"));
            }
        }

        /// <summary>
        /// Waits Timeout ms for an answer line and returns it from its '!', or "".
        /// </summary>
        public string Receive()
        {
            lock (this)
            {
                string s = ReceiveSimple();
                if (s == "")
                {
                    SetError(3, LastParcel);
                    return "";
                }
                if (s.IndexOf('!') < 0)
                {
                    SetError(4, s);
                    return "";
                }
                return s.Substring(s.IndexOf('!'));
            }
        }

        /// <summary>
        /// The next received line as it came, or "" after Timeout ms.
        /// </summary>
        public string ReceiveSimple()
        {
            lock (this)
            {
                if (port == null) return "";
                string s = ReadLine(Timeout);
                return s == null ? "" : s;
            }
        }

        /// <summary>
        /// The next request already received for address Addr or for all (address 0), from its
        /// ':'; "" when there is none. Does not wait.
        /// </summary>
        public string ReceiveExt(byte Addr)
        {
            lock (this)
            {
                if (port == null) return "";
                string s;
                int a;
                while ((s = ReadLine(0)) != null)
                {
                    if (s.IndexOf(':') < 0) continue;
                    s = s.Substring(s.IndexOf(':'));
                    if (s.IndexOf(';') > 1 && int.TryParse(s.Substring(1, s.IndexOf(';') - 1), out a) && (a == Addr || a == 0))
                        return s;
                }
                return "";
            }
        }

        /// <summary>
        /// Splits an answer "!addr;data;". Returns 0 if it is malformed.
        /// </summary>
        public int ParcelAnalize(string Parcel, ref byte Addr, ref string Data)
        {
            int p1 = Parcel.IndexOf(';'), p2 = Parcel.LastIndexOf(';');
            if (Parcel.Length < 4 || Parcel[0] != '!' || p1 < 2 || p2 <= p1 || !byte.TryParse(Parcel.Substring(1, p1 - 1), out Addr))
            {
                SetError(4, Parcel);
                return 0;
            }
            Data = Parcel.Substring(p1 + 1, p2 - p1 - 1);
            return 1;
        }

        /// <summary>
        /// Splits a request ":addr;cmd;[data1;[data2;[data3;]]]". Returns 0 if it is malformed.
        /// </summary>
        public int ReqestAnalize(string Reqest, ref byte Addr, ref byte Command, ref string Data1, ref string Data2, ref string Data3)
        {
            string[] f = Reqest.Length > 0 && Reqest[0] == ':' ? Reqest.Substring(1).Split(';') : new string[0];
            if (f.Length < 3 || f[f.Length - 1] != "" || !byte.TryParse(f[0], out Addr) || !byte.TryParse(f[1], out Command))
            {
                SetError(4, Reqest);
                return 0;
            }
            Data1 = f.Length > 3 ? f[2] : "";
            Data2 = f.Length > 4 ? f[3] : "";
            Data3 = f.Length > 5 ? f[4] : "";
            return 1;
        }

        /// <summary>
        /// MODBUS RTU slave: the frame received so far (ended by a pause), CRC included; null if none.
        /// </summary>
        public byte[] RECIEVE()
        {
            lock (this)
            {
                if (port == null) return null;
                byte[] f = ReadFrame(0, 0);
                return f.Length > 0 ? f : null;
            }
        }

        /// <summary>
        /// Sends a MODBUS RTU frame, adding its CRC. Returns 0, or the Error[] code.
        /// </summary>
        public unsafe int TRANSMIT(byte[] Data)
        {
            byte[] b = new byte[Data.Length + 2];
            Array.Copy(Data, b, Data.Length);
            ushort crc;
            fixed (byte* p = b) crc = CRC16Table((ushort)Data.Length, p);
            b[Data.Length] = (byte)crc;
            b[Data.Length + 1] = (byte)(crc >> 8);
            lock (this) return Write(b);
        }

        /// <summary>
        /// MODBUS CRC16 of Len bytes at p; sent low byte first.
        /// </summary>
        public unsafe ushort CRC16Table(ushort Len, byte* p)
        {
            ushort crc = 0xFFFF;
            for (; Len > 0; Len--, p++) crc = (ushort)((crc >> 8) ^ CRCTable[(crc ^ *p) & 0xFF]);
            return crc;
        }

        /// <summary>
        /// MODBUS function 04: reads input registers; null with Err set on failure.
        /// </summary>
        public ushort[] ReadRegisters04(byte Addr, ushort Reg, ushort Count, ref byte Err)
        {
            byte[] a = ModbusExchange(new byte[] { Addr, 0x04, (byte)(Reg >> 8), (byte)Reg, (byte)(Count >> 8), (byte)Count }, 5 + 2 * Count, ref Err);
            if (a == null) return null;
            ushort[] r = new ushort[a[2] / 2];
            for (int i = 0; i < r.Length; i++) r[i] = (ushort)((a[3 + 2 * i] << 8) | a[4 + 2 * i]);
            return r;
        }

        /// <summary>
        /// MODBUS function 10: writes Count registers from Data; false with Err set on failure.
        /// </summary>
        public bool WriteRegisters10(byte Addr, ushort Reg, ushort Count, ushort[] Data, ref byte Err)
        {
            byte[] q = new byte[7 + 2 * Count];
            q[0] = Addr; q[1] = 0x10; q[2] = (byte)(Reg >> 8); q[3] = (byte)Reg;
            q[4] = (byte)(Count >> 8); q[5] = (byte)Count; q[6] = (byte)(2 * Count);
            for (int i = 0; i < Count; i++)
            {
                q[7 + 2 * i] = (byte)(Data[i] >> 8);
                q[8 + 2 * i] = (byte)Data[i];
            }
            return ModbusExchange(q, 8, ref Err) != null;
        }

        public string DecryptError(byte Err)
        {
            return Err < Error.Length ? Error[Err] : "Ошибка " + Err.ToString();
        }

        /// <summary>
        /// Reads Count numbers of Size hex characters each from Str into memory at p (the bytes in
        /// memory order, least significant first). False if Str is shorter or not hex.
        /// </summary>
        public unsafe bool StrToHex(byte* p, string Str, int Size, int Count)
        {
            if (Str == null || Str.Length < Size * Count) return false;
            byte b;
            for (int n = 0; n < Count; n++)
                for (int i = 0; i < Size / 2; i++)
                {
                    if (!byte.TryParse(Str.Substring(n * Size + 2 * i, 2), NumberStyles.AllowHexSpecifier, null, out b)) return false;
                    p[n * Size / 2 + i] = b;
                }
            return true;
        }

        /// <summary>
        /// Writes Count bytes at p into Str as hex, in memory order.
        /// </summary>
        public unsafe void HexToStr(byte* p, ref string Str, int Count)
        {
            Str = "";
            for (int i = 0; i < Count; i++) Str += p[i].ToString("X2");
        }

        private unsafe byte[] ModbusExchange(byte[] Req, int Length, ref byte Err)
        {
            lock (this)
            {
                ClrRxBuffer();
                Err = (byte)TRANSMIT(Req);
                if (Err != 0) return null;
                byte[] a = ReadFrame(Timeout > 0 ? Timeout : 1000, Length);
                ushort crc = 0;
                if (a.Length > 4) fixed (byte* p = a) crc = CRC16Table((ushort)(a.Length - 2), p);
                if (a.Length == 0) Err = 3;
                else if (a.Length < 5) Err = 4;
                else if (crc != (a[a.Length - 2] | (a[a.Length - 1] << 8))) Err = 5;
                else if (a[0] != Req[0]) Err = 6;
                else if (a[1] == (Req[1] | 0x80)) Err = 7;
                else if (a[1] != Req[1] || a.Length != (Req[1] == 0x04 ? 5 + a[2] : 8)) Err = 4;
                if (Err == 0) return a;
                SetError(Err, "MODBUS адр. " + Req[0].ToString() + ", функция " + Req[1].ToString() + (Err == 7 ? ", код " + a[2].ToString() : ""));
                return null;
            }
        }

        // Bytes until Length are in (0 - any) or a pause; waits Wait ms for the first.
        private byte[] ReadFrame(int Wait, int Length)
        {
            byte[] b = new byte[256];
            int n = 0, r;
            while (n < b.Length && (Length == 0 || n < Length))
            {
                r = port.Read(b, n, (Length == 0 ? b.Length : Length) - n, n == 0 ? Wait : FrameGap);
                if (r == 0) break;
                n += r;
            }
            Array.Resize(ref b, n);
            return b;
        }

        // A line up to LF without CR LF; null if none came within Wait ms.
        private string ReadLine(int Wait)
        {
            int end = Environment.TickCount + Wait, n;
            byte[] b = new byte[256];
            while (rx.IndexOf('\n') < 0)
            {
                n = port.Read(b, 0, b.Length, Math.Max(0, end - Environment.TickCount));
                if (n == 0) return null;
                rx += Enc.GetString(b, 0, n);
            }
            string s = rx.Substring(0, rx.IndexOf('\n')).TrimEnd('\r');
            rx = rx.Substring(rx.IndexOf('\n') + 1);
            return s;
        }

        private int Write(byte[] Data)
        {
            if (port == null)
            {
                CryticalErrorCount++;
                SetError(1, Name);
                return 1;
            }
            try
            {
                port.Write(Data, Data.Length);
                CryticalErrorCount = 0;
                return 0;
            }
            catch (Exception e)
            {
                CryticalErrorCount++;
                SetError(2, e.Message);
                return 2;
            }
        }

        private void SetError(uint Code, string Parcel)
        {
            if (ErrorEvent != null) ErrorEvent(this, new PortErrorEventArgs(Code, Parcel));
        }

        private void OnDataReceived(object sender, EventArgs e)
        {
            if (ReceiveEvent != null) ReceiveEvent(this, null);
        }

        private void OnSignalsChanged(object sender, EventArgs e)
        {
            RefreshSignals();
        }
    }
}
