/*
 * Key names for the comma-separated initialization string that ProcessExplorer builds and writes
 * to the Value attribute of InitParameters.
 */
namespace SelraNia.Web.Enhancements.ProcessExplorer.Host.Shared
{
    public sealed class Constants
    {
        public sealed class ParameterNames
        {
            public const string DataKey = "Data";

            public const string LanguageKey = "Language";
            public const string RightToLeftKey = "RightToLeft";
            public const string DateFormatKey = "DateFormat";
        }
    }
}
