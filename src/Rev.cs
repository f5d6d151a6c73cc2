/// <summary>
/// Holds version number parts, a configuration label, a revision count and a hash as string
/// constants.
/// </summary>
internal static class Rev
{
    public const string Major = "2";
    public const string Minor = "20";
    public const string Build = "4";
    public const string Configuration = "rtm";
    public const string Revision = "340";
    public const string Hash = "109bb89";
}
