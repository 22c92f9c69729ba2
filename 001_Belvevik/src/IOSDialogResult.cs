/// <summary>
/// Integer codes for dialog outcomes, from YES at zero to DECLINED at four.
/// </summary>
public enum IOSDialogResult : int
{
	YES = 0, 
	NO = 1, 
	RATED = 2, 
	REMIND = 3, 
	DECLINED = 4
}
