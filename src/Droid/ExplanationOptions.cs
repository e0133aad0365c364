/*
 * Enumerates three explanation settings, Always, Never and Incorrect, with no explicit values.
 */
namespace Dalvinia.Droid
{
	public enum ExplanationOptions
	{
		Always,
		Never,
		Incorrect
	}
}
