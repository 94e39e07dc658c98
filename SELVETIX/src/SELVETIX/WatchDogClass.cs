/*
 * Software watchdog for a device. Once SetTimer arms it, each ProceedWatchDog call consumes the
 * pin that PinTimer sets and restarts the device if no pin arrived since the previous call. Every
 * change to the flags happens under a lock on the instance.
 */
using System.Threading;

using SELVETIX.Variables;

namespace SELVETIX
{
    public class WatchDogClass
    {
        public DeviceVariables ParentDev;
        public bool Active;
        /// <summary>
        /// Starts true in the constructor, so the first check after arming passes.
        /// </summary>
        bool Pinned;

        public void SetTimer()
        {
            lock (this)
            {
                Active = true;
            }
        }

        public void PinTimer()
        {
            lock (this)
            {
                Pinned = true;
            }
        }

        public void StopTimer()
        {
            lock (this)
            {
                Active = false;
            }
        }

        public void ProceedWatchDog()
        {
            lock (this)
            {
                if (Active == true)
                {
                    if (Pinned == true) Pinned = false;
                    else
                    {
                        RestartDevice();
                    }
                }
            }
        }

        /// <summary>
        /// Calls Threads.StopThreads_fast, passes an ErrorEventArgs of type 0 to
        /// Constants_Enums.SetErrorEvent, waits 5 seconds, requests a cold reboot and then sleeps
        /// 10 more seconds. When called from ProceedWatchDog, the lock is held the whole time.
        /// </summary>
        public void RestartDevice()
        {
            Threads.StopThreads_fast();
            Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(">> WatchDog сработал. Прибор перезагрузится через 5 сек.", 0));
            Thread.Sleep(5000);
            SysCore.wCE_Api.SetSystemPowerState("coldreboot", 0, 0);
            Thread.Sleep(10000);
        }

        public WatchDogClass(DeviceVariables Device)
        {
            ParentDev = Device;
            Active = false;
            Pinned = true;
        }

        ~WatchDogClass()
        {
        }
    }
}
