/*
 * Loads a language from key = value text and makes it current, then checks lookups: with format
 * arguments filled in after lookup, and with an unknown key returned unchanged.
 */
using System.Text;
using Belvevik.Shared.Utility.Locale;
using Xunit;

namespace Belvevik.Tests
{
	[Collection("Engine")]
	public class LocaleTests
	{
		[Fact]
		public void KeysAreLocalizedInTheCurrentLanguageWithAndWithoutArguments()
		{
			Localization.instance.Load("LocaleTest", Encoding.UTF8.GetBytes("close_app_title = Quit?\ndef_attack = Attack: {0}\n"));
			Localization.instance.SetCurrentLanguage("LocaleTest", false);

			Assert.Equal("Quit?", "close_app_title".Localize());
			Assert.Equal("Attack: 12,345", string.Format(L10NUtils.Localize("def_attack"), 12345.LocalizeNumber()));
			Assert.Equal("no_such_key", L10NUtils.Localize("no_such_key"));
			// Stripping the separators from "12,345" gives back "12345".
			Assert.Equal("12345", L10NUtils.RemoveNumberSeparaters(12345.LocalizeNumber()));
		}
	}
}
