// Stand-in for OpenNETCF.IO.StorageCard, backed by DriveInfo ("\Storage Card" is "/Storage Card").
using System.IO;

namespace OpenNETCF.IO
{
	public static class StorageCard
	{
		public struct DiskFreeSpace
		{
			public long TotalBytes;
			public long TotalFreeBytes;
		}

		public static DiskFreeSpace GetDiskFreeSpace(string path)
		{
			DriveInfo drive = new DriveInfo(path.Replace('\\', '/'));
			DiskFreeSpace space;
			space.TotalBytes = drive.TotalSize;
			space.TotalFreeBytes = drive.TotalFreeSpace;
			return space;
		}
	}
}
