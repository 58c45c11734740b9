namespace SelraNia.Common.Types
{
    /// <summary>
    /// Where a request comes from.
    /// </summary>
    public enum RequestSource
    {
        Unknown,
        Web
    }
}
