using Belvevik.Lumberjack;

public class EmailValidator
{
	private const string EMAIL_REGEX   = @"\b[A-Z0-9._%-]+@[A-Z0-9.-]+\.[A-Z]{2,4}\b";
	private char _charAt = '|';


	public EmailValidator()
	{
	}


    public bool CheckFormatOk(string email) 
    {
		if (email.EndsWith (string.Empty + _charAt)) 
		{
			email = email.TrimEnd (_charAt);
		}

        return (CrossPlatformRegEx.Matches(email,EMAIL_REGEX,true));
    }

}
