using System.Data;
using System.Linq;
using System.Web.Hosting;

namespace SelraNia.Server.Data.Dashboard.BusinessLogic
{
    /// <summary>
    /// Business logic of the dashboard over its principal store, App_Data/Principals.xml.
    /// </summary>
    public class DashboardModal
    {
        public static readonly DashboardModal Modal = new DashboardModal();

        /// <summary>
        /// Gets the principal of that name; its PrincipalID is 0 when none fits.
        /// </summary>
        /// <param name="checkPassword">Whether the password hash must match the stored one.</param>
        /// <param name="includeDisabled">Whether a disabled principal is found too.</param>
        public Principal GetPrincipal(string name, string passwordHash, bool checkPassword, bool includeDisabled)
        {
            DataSet store = new DataSet();
            store.ReadXml(HostingEnvironment.MapPath("~/App_Data/Principals.xml"));

            DataRow principal = store.Tables["Principal"].Rows.Cast<DataRow>().FirstOrDefault(row =>
                (string)row["Name"] == name
                && (!checkPassword || (string)row["PasswordHash"] == passwordHash)
                && (includeDisabled || (string)row["Disabled"] != "true"));

            return new Principal { PrincipalID = principal == null ? 0 : long.Parse((string)principal["PrincipalID"]) };
        }
    }
}
