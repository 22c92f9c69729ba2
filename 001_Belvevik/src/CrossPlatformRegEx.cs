using System.Text.RegularExpressions;

/// <summary>
/// Regular-expression checks used by the login and registration forms.
/// </summary>
public static class CrossPlatformRegEx
{
	/// <summary>
	/// Text made only of white space.
	/// </summary>
	public const string ALLWHITESPACE_REGEX = @"\s+";

	/// <summary>
	/// With wholeString, pattern must match all of input; otherwise a match anywhere counts.
	/// </summary>
	public static bool Matches(string input, string pattern, bool wholeString)
	{
		if (wholeString)
		{
			pattern = "^(?:" + pattern + ")$";
		}
		return Regex.IsMatch(input, pattern);
	}
}
