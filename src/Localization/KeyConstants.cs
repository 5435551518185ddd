/*
 * Holds three fixed string constants that only code inside this assembly can see.
 */
namespace Localization
{
	internal static class KeyConstants
	{
		/// <summary>
		/// Const values are compiled into each caller and cannot change at runtime.
		/// </summary>
		internal const string ShortText = "NORSAREL";
		internal const string LongText = "RUNTMSAAAAAM3Jh1aEsd0rHHWKu3dCtLhmGBbYVythhR+Zuzi0s/6W1eviyRGi0x/gQxDRoxEyU9yRfV6sm/51BeI2dinRKM";
		internal const string TailText = "sXXP12S+A4A6viDleGASmfTSAWHDj7nGD9VzRy5BoCQ=";
	}
}
