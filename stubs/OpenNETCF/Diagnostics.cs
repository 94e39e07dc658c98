// Stand-in for OpenNETCF.Diagnostics: starts a program by its device path ("\Storage Card\X.exe" is "/Storage Card/X.exe", run by mono).
using System;
using System.ComponentModel;
using System.IO;

namespace OpenNETCF.Diagnostics
{
	public class ProcessStartInfo
	{
		public string FileName;
	}

	public class Process
	{
		public static System.Diagnostics.Process Start(ProcessStartInfo startInfo)
		{
			string file = startInfo.FileName.Replace('\\', '/');
			if (!File.Exists(file))
				throw new Win32Exception(2, "File not found: " + startInfo.FileName);
			System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(file);
			if (file.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
				psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + file + "\"");
			psi.UseShellExecute = false;
			return System.Diagnostics.Process.Start(psi);
		}
	}
}
