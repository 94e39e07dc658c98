/*
 * Sets the device time zone from a fixed position in the time-zone list, turns on the clock's
 * daylight-saving registry flags, then starts a program from the storage card.
 */
using OpenNETCF;
using OpenNETCF.Diagnostics;
using OpenNETCF.Win32;


namespace Starter
{
	class ClockDstLauncher
	{
		static void Main(string[] args)
		{
			TimeZoneCollection tc = new TimeZoneCollection();
			tc.Initialize();

			// The zone chosen depends on the order of the list that Initialize filled.
			DateTimeEx.SetTimeZoneInformation((TimeZoneInformation)tc[54]);

			RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Clock");
			key.SetValue("AutoDST", 1);
			key.SetValue("HomeDST", 1);
			key.Close();


			ProcessStartInfo psi = new ProcessStartInfo();

            psi.FileName = @"\Storage Card\PMT59.exe";

            Process.Start(psi);
            

        }
	}
}
