/// <summary>
/// Helpers on float.
/// </summary>
public static class FloatExtensions
{
	/// <summary>
	/// Seconds as whole minutes and seconds, e.g. 125.7 gives "02:05"; minutes go past 59.
	/// </summary>
	public static string ToTimeDisplay(this float seconds)
	{
		int total = (int)seconds;
		return string.Format("{0:00}:{1:00}", total / 60, total % 60);
	}
}
