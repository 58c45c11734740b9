using SelraNia.Common.Types;

namespace SelraNia.Common.Helpers
{
    public static class PathHelper
    {
        /// <summary>
        /// Maps the Source parameter of a request.
        /// </summary>
        public static RequestSource GetRequestSource(string source)
        {
            return source == RequestSource.Web.ToString() ? RequestSource.Web : RequestSource.Unknown;
        }
    }
}
