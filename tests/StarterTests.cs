/*
 * Runs the Starter launcher's private Main through reflection. It checks that Main turns on
 * daylight saving in the Clock registry key and sets the time zone to system zone index 54 before
 * its program launch fails.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using OpenNETCF;
using Xunit;

public class StarterTests
{
	[Fact]
	public void MainSetsZone54AndDaylightSaving()
	{
		// Deleting the key first means the values read afterwards were written by Main.
		Registry.LocalMachine.DeleteSubKeyTree(@"Software\Microsoft\Clock", false);
		MethodInfo main = Assembly.Load("Starter").GetType("Starter.ClockDstLauncher").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
		// Without an installed "\Storage Card\PMT59.exe" the launch at the end fails, as Process.Start does.
		string exe = @"\Storage Card\PMT59.exe";
		bool installed = File.Exists(exe);
		// The exe is moved aside so the launch fails the same way on every run, and finally moves
		// it back.
		if (installed) File.Move(exe, exe + ".kept");
		TargetInvocationException e;
		try
		{
			// Reflection wraps Main's exception in TargetInvocationException, and the inner
			// exception is the failed launch.
			e = Assert.Throws<TargetInvocationException>(() => main.Invoke(null, new object[] { new string[0] }));
		}
		finally
		{
			if (installed) File.Move(exe + ".kept", exe);
		}
		Assert.Contains(exe, Assert.IsType<Win32Exception>(e.InnerException).Message);

		RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Clock");
		Assert.Equal(1, key.GetValue("AutoDST"));
		Assert.Equal(1, key.GetValue("HomeDST"));
		Assert.Equal(TimeZoneInfo.GetSystemTimeZones()[54].Id, DateTimeEx.CurrentTimeZone.Zone.Id);
	}
}
