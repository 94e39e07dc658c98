/*
 * Reboots the device once the watchdog is armed by SetTimer and a ProceedWatchDog check finds no
 * PinTimer call since the previous check; StopTimer disarms it. Each passing check clears Pinned,
 * so PinTimer must be called at least once per check interval. Every flag change and check takes
 * lock(this).
 */
using System;
using System.Threading;
using SELVETIX.MainForm;
using SELVETIX.Variables;
namespace SELVETIX
{
	public class WatchDogClass
	{
		public bool Active;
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
				if (Active)
				{
					if (Pinned) Pinned = false;
					else
					{
						RestartDevice();
					}
				}
			}
		}

		/// <summary>
		/// Clears the run flags of three worker threads, reports the restart through the error
		/// event, waits 5 s, then asks the kernel to reboot with IOCTL_HAL_REBOOT.
		/// </summary>
		public void RestartDevice()
		{
			Threads.ArhivationThread.tRunning = false;
			Threads.General_thread.tRunning = false;
			Threads.PenEmulThread.tRunning = false;
			SELVETIX.Variables.Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(">> WatchDog сработал. Прибор перезагрузится через 5 сек.",0));
			Thread.Sleep(5000);
			int intReturned=0;
			byte []inBuf  = new byte[1];
			SysCore.wCE_Api.KernelIoControl( SysCore.wCE_Api.IOCTL_HAL_REBOOT,
				IntPtr.Zero, 0,
				inBuf, 0, ref intReturned
				);
			Thread.Sleep(10000);
		}


		public WatchDogClass()
		{
			Active = false;
			// Starting pinned lets the first check after SetTimer pass.
			Pinned = true;
		}
         
	}
}
