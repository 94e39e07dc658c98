using System;
using System.Runtime.InteropServices;

// WinCE: CreateFile, DeviceIoControl

namespace GPIO_PORT
{
    public class GPIO
    {
        // --------------------------------
        // Variable
        // --------------------------------
        private IntPtr GPIO_handle = IntPtr.Zero;

        // --------------------------------
        // IOCONTROL value in devcon.h(include in WinCE)
        // I just mimic it!! ( Developers should care this value! Olny SW developer )
        // --------------------------------
        static internal int FILE_DEVICE_HAL = 0x101;
        static internal int METHOD_BUFFERED = 0;						// offset$4 - offset$5
        static internal int FILE_ANY_ACCESS = 0;						// offset$3
        /// <summary>
        /// Statics initialise in textual order and these are not const, so each building value must
        /// be declared above the code that uses it. Here FILE_DEVICE_HAL &lt;&lt; 16 = 0x1010000
        /// and 15 &lt;&lt; 2 = 0x3C, giving 0x101003C.
        /// </summary>
        static internal int IOCTL_HAL_REBOOT =    ((FILE_DEVICE_HAL) << 16)    |  (FILE_ANY_ACCESS << 14) | ( 15 << 2 ) | (METHOD_BUFFERED);
        /// <summary>
        /// Direction values go in the second int of the SETMODE request. The flags below are each a
        /// distinct single bit.
        /// </summary>
        static internal int GPIO_DIR_OUTPUT      =0;
        static internal int GPIO_DIR_INPUT       =1;
        static internal int GPIO_INT_LOW_HIGH    =2;
        static internal int GPIO_INT_HIGH_LOW    =4;
        static internal int GPIO_INT_LOW         =8;
        static internal int GPIO_INT_HIGH        =16;
        static internal int GPIO_DEBOUNCE_ENABLE =32;
        static internal int FILE_DEVICE_UNKNOWN = 0x22;
        /// <summary>
        /// Layout is DeviceType &lt;&lt; 16 | Access &lt;&lt; 14 | Function &lt;&lt; 2 | Method.
        /// For example, 0x22 &lt;&lt; 16 = 0x220000 and 0x300 &lt;&lt; 2 = 0xC00, giving 0x220C00.
        /// CLRBIT gives 0x220C04 and SETMODE gives 0x220C10.
        /// </summary>
        static internal int IOCTL_GPIO_SETBIT = ((FILE_DEVICE_UNKNOWN) << 16) | (FILE_ANY_ACCESS << 14) | ((0x0300) << 2) | (METHOD_BUFFERED);
        static internal int IOCTL_GPIO_CLRBIT = ((FILE_DEVICE_UNKNOWN) << 16) | (FILE_ANY_ACCESS << 14) | ((0x0301) << 2) | (METHOD_BUFFERED);
        static internal int IOCTL_GPIO_GETBIT = ((FILE_DEVICE_UNKNOWN) << 16) | (FILE_ANY_ACCESS << 14) | ((0x0303) << 2) | (METHOD_BUFFERED);
        static internal int IOCTL_GPIO_SETMODE = ((FILE_DEVICE_UNKNOWN) << 16) | (FILE_ANY_ACCESS << 14) | ((0x0304) << 2) | (METHOD_BUFFERED);
        static internal int IOCTL_GPIO_GETMODE = ((FILE_DEVICE_UNKNOWN) << 16) | (FILE_ANY_ACCESS << 14) | ((0x0305) << 2) | (METHOD_BUFFERED);
        static internal int IOCTL_GPIO_GETIRQ = ((FILE_DEVICE_UNKNOWN) << 16) | (FILE_ANY_ACCESS << 14) | ((0x0306) << 2) | (METHOD_BUFFERED);

        // ------------------------------------
        // Flag used for CreateFile of CE underlying layer
        // ------------------------------------
        static internal uint GENERIC_READ = 0x80000000;
        static internal uint GENERIC_WRITE = 0x40000000;
        /// <summary>
        /// CreateFile returns -1 on failure. Cast to IntPtr when compared with the handle.
        /// </summary>
        static internal int INVALID_HANDLE_VALUE = -1;
        static internal uint OPEN_EXISTING = 3;

        // --------------------------------
        // Using functions of kernel
        // --------------------------------
        // Error value ( If Nothing, 0 will be returned.
        [DllImport("coredll.dll")]
        public static extern uint GetLastError();

        // -------------------------------
        // This API call specified Device.
        // CE device : 'COM1:' , 'SPI1:' like this
        // IOControl const value depend on SW developer
        // -------------------------------
        [DllImport("coredll.dll", SetLastError=true)]
        public static extern bool DeviceIoControl
            ( IntPtr hDevice , uint dwIoControlCode , int[] lpInBuffer , int nInBufferSize , ref uint lpOutBuffer , int nOutBufferSize , uint lpBytesReturned , IntPtr lpOverlapped );

        // -------------------------------
        // Get a handle of device.Specify the device name
        // -------------------------------
        [DllImport("coredll.dll", SetLastError=true)]
        public static extern IntPtr CreateFile
            (string FileName,                    // file name
             uint DesiredAccess,                 // access mode
             uint ShareMode,                     // share mode
             uint SecurityAttributes,            // SD
             uint CreationDisposition,           // how to create
             uint FlagsAndAttributes,            // file attributes
             int hTemplateFile                   // handle to template file
           );

        // ---------------------------------
        // Close CE device.
        // ---------------------------------
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool CloseHandle ( IntPtr hObject );

        // -------------------------------
        // Architecture Dependence GPIO
        // 
        // If change the architecture dependence GPIO, just only change signiture.
        // -------------------------------
        [DllImport("SX_GPIO.dll")]
        public static extern void SetPortDir ( int nPort , byte dbDir );

        /// <summary>
        /// These vendor routines take a port number, not a pin. They do not use GPIO_handle, so
        /// they run whether or not the port is open.
        /// </summary>
        [DllImport("SX_GPIO.dll")]
        public static extern byte GetPortDir ( int nPort );

        [DllImport("SX_GPIO.dll")]
        public static extern byte ReadPort (int nPort);

        [DllImport("SX_GPIO.dll")]
        public static extern  void WritePort ( int nPort , byte dbValue );

        // ---------------------------
        // GPIO Open Flag
        // ---------------------------
        private bool pGPIO_opened = false;
        /// <summary>
        /// Read-only. Only Open_GPIO_port and Close_GPIO_port change it.
        /// </summary>
        public bool GPIO_opened { get { return pGPIO_opened; } }

        // --------------------------------
        // Open GPIO Port:API call required"GIO1: device Id
        // --------------------------------
        public bool Open_GPIO_port ()
        {
            // Get GIO device handle
            GPIO_handle
               = CreateFile ( "GIO1:" ,
                      ( GENERIC_READ | GENERIC_WRITE ) ,  // desired access: read & write
                      0 ,                                 // Share mode:No share
                      (uint)0 ,                           // SD:Non
                      OPEN_EXISTING ,                     // Already exist
                      (uint)0 ,
                      0);

            // A zero handle and -1 are both treated as failure.
            if ( GPIO_handle == IntPtr.Zero || GPIO_handle == (IntPtr)INVALID_HANDLE_VALUE )
            {
                pGPIO_opened = false; // can't open
            }
            else
            {
                pGPIO_opened = true;  // can open!
            }
            return pGPIO_opened;
        }

        // -------------------------------
        // Configuration I/O direction
        // Default is INPUT!!
        // -------------------------------
        public void Set_GPIO_OutMode ( int PinId )
        {
            // When the port is not open the call does nothing and reports nothing.
            if ( GPIO_opened )
            {
                uint lpOutBuffer = 0;
                // Request layout is two ints, 8 bytes: pin id, then direction.
                int[] lpInBuffer = new int [2];
                lpInBuffer[0] = PinId;
                lpInBuffer[1] = GPIO_DIR_OUTPUT;
                // The size passed must match the array, 4 * 2 = 8. The output size is 0, so
                // lpOutBuffer stays 0. The return value is ignored, so a failure is silent;
                // GetLastError can be read because SetLastError is true.
                DeviceIoControl ( GPIO_handle ,
                      (uint)IOCTL_GPIO_SETMODE ,
                      lpInBuffer ,
                      4 * 2 ,        // Entire buffer size for IOcontrol request
                      ref lpOutBuffer ,
                      0 ,            // Entire buffer size for IOcontrol result
                      (uint)0 ,      // can't find usage of this parameter
                      IntPtr.Zero ); // disable overlapped function
            }

        }

        // ------------------------------
        // GPIO High Control
        // ------------------------------
        public void Pin_GPIO_Set ( int PinId )
        {
            if ( GPIO_opened )
            {
                // One int, 4 bytes: the pin id alone.
                int[] lpInBuffer = new int[1];
                lpInBuffer[0] = PinId;

                uint lpOutBuffer = 0;
                // Drives the pin high. It only has an effect after Set_GPIO_OutMode has switched
                // the pin to output, since the default is input.
                DeviceIoControl ( GPIO_handle ,
                               (uint)IOCTL_GPIO_SETBIT ,
                               lpInBuffer ,
                               4 ,                        // Entire buffer size for IOcontrol request
                               ref lpOutBuffer ,
                               0 ,                        // Entire buffer size for IOcontrol result
                               (uint)0 ,                  // can't find usage of this parameter
                               IntPtr.Zero );             // disable overlapped function
            }

        }

        // ------------------------------
        // GPIO Low Control
        // ------------------------------
        public void Pin_GPIO_Clr ( int PinId )
        {
            if ( GPIO_opened )
            {
                int[] lpInBuffer = new int[1];
                lpInBuffer[0] = PinId;

                uint lpOutBuffer = 0;
                // Drives the pin low. The same rules apply as for Pin_GPIO_Set: the result is
                // ignored and the pin must be in output mode.
                DeviceIoControl ( GPIO_handle ,
                               (uint)IOCTL_GPIO_CLRBIT ,
                               lpInBuffer ,
                               4 ,                        // Entire buffer size for IOcontrol request
                               ref lpOutBuffer ,
                               0 ,                        // Entire buffer size for IOcontrol result
                               (uint)0 ,                  // can't find usage of this parameter
                               IntPtr.Zero );             // disable overlapped function
            }

        }



        /// <summary>
        /// The port is opened here, so check GPIO_opened after construction.
        /// </summary>
        public GPIO ( )
        {
            Open_GPIO_port ();
        }


        /// <summary>
        /// Runs on the finalizer thread whenever the object is collected. It only closes the handle
        /// if it is still open.
        /// </summary>
        ~GPIO ( )
        {
            Close_GPIO_port ();
        }

        public void Close_GPIO_port ()
        {
            // The flag is cleared after closing, so a second call, or the finalizer after an
            // explicit close, does nothing.
            if ( GPIO_opened )
            {
                CloseHandle ( GPIO_handle );
                pGPIO_opened = false;
            }
        }

    }
}
