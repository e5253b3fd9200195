/*
 * Holds shared limits and names; MaxChannels sizes the per-channel parameter arrays.
 */
namespace Chip.NanoDAC
{
	public class NanoDACConstants
	{
		public const int MaxChannels = 16;

		public const string SoftwareResetStr = "Software_Reset";
		public const string SoftwareLdacRegisterStr = "Software_LDAC";
		public const string GainRegisterStr = "Software_Gain";

		public static readonly int[] GainEnum = new int[] { 1, 2 };
	}
}
