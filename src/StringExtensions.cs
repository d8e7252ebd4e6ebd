/// <summary>
/// Helpers on string.
/// </summary>
public static class StringExtensions
{
	public static bool IsNullOrEmpty(this string s)
	{
		return string.IsNullOrEmpty(s);
	}

	/// <summary>
	/// The form ids are stored and sent in: spaces trimmed from both ends and upper-cased, the same
	/// normalisation the id senders apply, e.g. " attack_1 " gives "ATTACK_1".
	/// </summary>
	public static string ToDatabaseID(this string s)
	{
		return s.Trim(' ').ToUpper();
	}
}
