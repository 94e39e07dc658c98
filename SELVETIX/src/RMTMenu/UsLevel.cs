namespace RMTMenu
{
	/// <summary>
	/// Access points that open rows of the main menu (BeforeRedrawMainPanel): indices into
	/// Constants_Enums.AccessArray, as AccessGrantedFor compares them.
	/// </summary>
	public static class PUsLevel
	{
		public const int PreferProperty = 0;	// «Архивы»
		public const int PreferGComm = 1;	// «Журналы»
		public const int PreferService = 2;	// «Тесты»
	}

	/// <summary>Supervisor level: only the user holding every right (int.MaxValue) has it.</summary>
	public static class SUsLevel
	{
		public const int PreferService = int.MaxValue;
	}
}
