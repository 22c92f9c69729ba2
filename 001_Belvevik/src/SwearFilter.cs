/*
 * Loads a newline-separated word list from the swearfilter text resource and matches each entry,
 * wrapped in \b word boundaries, as a case-insensitive regex. ContaintsProfanity stops at the
 * first matching entry; CensorText applies every entry in list order and replaces each match with
 * stars of the same length, so with entry darn, Darn it becomes **** it while darned is left
 * alone.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using System;

public class SwearFilter
{
	public SwearFilter() {
		TextAsset sweartext = (TextAsset) Resources.Load("swearfilter", typeof(TextAsset));
		// Splitting on both CR and LF with empty entries removed keeps CRLF line ends from
		// producing blank patterns.
		CensoredWords = new List<string>(sweartext.text.Split(new char[]{'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries));
	}

	public List<string> CensoredWords {
		get;
		private set;
	}

	public bool ContaintsProfanity(string text)
	{
		if (!string.IsNullOrEmpty(text)){
			foreach (string censoredText in CensoredWords) {
				string rpattern = ToRegexPattern(censoredText);
				if (Regex.IsMatch(text, rpattern, RegexOptions.IgnoreCase | RegexOptions.Multiline)) {
					return true;
				}
			}
			return false;
		}else {
			return false;
		}
    }

	public string CensorText(string text) {
		if (!string.IsNullOrEmpty(text)){
			string target = text;

			foreach (string censoredText in CensoredWords) {
				string rpattern = ToRegexPattern(censoredText);
				target = Regex.Replace(target, rpattern, StarCensoredMatch, RegexOptions.IgnoreCase | RegexOptions.Multiline);
			}
			return target;
		}else {
			return text;
		}
    }

	/// Match evaluator for the censor feature.
	/// Returns a string of *'s the same length as the match
	private static string StarCensoredMatch(Match m) {
		string word = m.Captures[0].Value;
		return new string('*', word.Length);
	}

	//
	// Wrap the word in word boundaries
	//
	private string ToRegexPattern(string wildcardSearch) {
		string regexPattern = wildcardSearch;
		regexPattern = "(\\b" + regexPattern + "\\b)";
		return regexPattern;
	}
}
