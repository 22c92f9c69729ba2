namespace Belvevik.Kotr.Context.Platform.Events
{
    /// <summary>
    /// Codes the platform commands report for failures the platform itself did not number.
    /// </summary>
    public enum ResponseCode
    {
        UNSPECIFIED_ERROR = -1,
        JSON_PARSING_EXCEPTION = -2,
        UNABLE_TO_PARSE_RESPONSE = -3
    }
}
