// Stand-in for HookKbdDLL.UserActivityHook (the device's keyboard hook); on the desktop the form gets the keys itself, so Start and Stop do nothing.
namespace HookKbdDLL
{
	public class UserActivityHook
	{
		public void Start()
		{
		}

		public void Stop()
		{
		}
	}
}
