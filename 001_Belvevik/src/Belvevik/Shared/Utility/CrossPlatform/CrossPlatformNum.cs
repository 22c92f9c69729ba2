namespace Belvevik.Shared.Utility.CrossPlatform
{
	public static class CrossPlatformNum
	{
		/// <summary>
		/// Both methods return their argument unchanged.
		/// </summary>
		public static int EnforceInt(int num) {
			return num;
		}

		public static long EnforceLong(long num) {
			return num;
		}
	}
}
