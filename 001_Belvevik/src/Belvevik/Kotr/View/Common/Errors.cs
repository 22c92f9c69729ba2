namespace Belvevik.Kotr.View.Common
{
	/// <summary>
	/// Platform codes a rename can fail with (ChangeNameResponse.ErrorCode).
	/// </summary>
	public enum Errors
	{
		NAME_ALREADY_CHANGED = 17,
		NAME_ALREADY_TAKEN = 18
	}
}
