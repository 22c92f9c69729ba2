/*
 * Scores a password and shows the score through a fill bar, an arrow color and a label. It also
 * reports whether the password and its confirmation are acceptable. CheckPasswordsOk trims
 * trailing '|' characters, gets a PasswordScore from CheckStrength, and then checks the
 * confirmation field.
 */
using UnityEngine;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility.Locale;

public class PasswordStrength : MonoBehaviour 
{
	public UIFilledSprite _stengthBar;
	public UISlicedSprite _arrowSprite;
	public UILabel _stengthLabel;
	public int _minPasswordLength = 6;
	private int _passwordScoreLength = 6;
	private char _charAt = '|';

	/// <summary>
	/// Values run from 1 to 6 and are divided by _passwordScoreLength for the bar; for example,
	/// Strong (5) fills 5/6, about 0.83.
	/// </summary>
	enum PasswordScore
	{ 
		Blank = 1,
		TooShort,
		TooWeak,
		Ok,
		Strong,
		VeryStrong
	}

    void Start()
    {
        _arrowSprite.color = Color.white;
    }


	public bool CheckPasswordsOk(string password, string confirmedPassword)
	{
		
		if (password.EndsWith(string.Empty + _charAt)) 
		{
			password = password.TrimEnd (_charAt);
		}

		if (confirmedPassword.EndsWith (string.Empty + _charAt)) 
		{
			confirmedPassword = confirmedPassword.TrimEnd (_charAt);
		}

		PasswordScore ps = CheckStrength (password);
		_stengthBar.fillAmount = (float)(int)ps / (float)_passwordScoreLength;

		string sLkey = "register_password_strength_blank";
		// A blank password or the default placeholder returns false and asks for input before any
		// strength text is shown.
		if (ps == PasswordScore.Blank || password.Equals (L10NUtils.Localize ("login_password_default"))) 
		{
			_stengthLabel.text = L10NUtils.Localize("register_password_enter");
			_arrowSprite.color = Color.white;
            return false;
		} 
		else 
		{
			switch (ps) 
			{
			case PasswordScore.TooShort:
				{
					sLkey = "register_password_strength_short";
					_arrowSprite.color = Color.red;
					break;
				}
			case PasswordScore.TooWeak:
				{
					sLkey = "register_password_strength_weak";
					_arrowSprite.color = Color.red;
					break;
				}
			case PasswordScore.Ok:
				{
					sLkey = "register_password_strength_ok";
					_arrowSprite.color = Color.green;
					break;
				}
			case PasswordScore.Strong:
				{
					sLkey = "register_password_strength_strong";
					_arrowSprite.color = Color.green;
					break;
				}
			case PasswordScore.VeryStrong:
				{
					sLkey = "register_password_strength_vstrong";
					_arrowSprite.color = Color.green;
					break;
				}
			}
			if (ps == PasswordScore.TooShort)
			{
				_stengthLabel.text = L10NUtils.Localize("register_password_strength_short");
				_arrowSprite.color = Color.red;
                return false;
			} 
			else 
			if (ps >= PasswordScore.TooWeak) 
			{
				if (confirmedPassword.Length < 1 || confirmedPassword.Equals (L10NUtils.Localize ("login_password_default"))) 
				{
					_stengthLabel.text = L10NUtils.Localize ("register_password_confirm");
					_arrowSprite.color = Color.white;
                    return false;
				} 
				else 
				if (!password.Equals (confirmedPassword)) 
				{
					_stengthLabel.text = L10NUtils.Localize ("register_password_nomatch");
					_arrowSprite.color = Color.red;
                    return false;
				}
			}
			_stengthLabel.text = L10NUtils.Localize(sLkey);
		}

        return true;
	}
		
	private PasswordScore CheckStrength(string password)
	{
		if (password.Length < 1)
		{
			return PasswordScore.Blank;
		}
		
		if (password.Length < _minPasswordLength) 
		{
			return PasswordScore.TooShort;
		}

		// Starts at TooShort (2). The length test always adds one here, since shorter passwords
		// have already returned, giving TooWeak (3).
		int score = (int)PasswordScore.TooShort;

		if (password.Length >= _minPasswordLength)
			score++;

		
		// Case and symbol points count only when a digit is present. For example, "abcdefg" stays
		// TooWeak (3), while "Abcde1" gets digit and case points and reaches Strong (5).
		if(CrossPlatformRegEx.Matches(password,"(?=.*\\d).*",false))
		{
			score++;
			
			if(CrossPlatformRegEx.Matches(password,".*[a-z].*",false) 
			   && CrossPlatformRegEx.Matches(password,".*[A-Z].*",false))
			{
				score++;
			}				
			
			if(CrossPlatformRegEx.Matches(password,".*[!,@,#,$,%,^,&,*,?,_,~,-,??,(,)].*",false))
			{
				score++;
			}
		}
		return (PasswordScore)score;
	}
}
