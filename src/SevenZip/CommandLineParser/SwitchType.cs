/*
 * Command-line switch kinds: simple, post-minus, limited or unlimited post-string, and post-char.
 */
namespace SevenZip.CommandLineParser
{
	public enum SwitchType
	{
		Simple,
		PostMinus,
		LimitedPostString,
		UnLimitedPostString,
		PostChar
	}
}
