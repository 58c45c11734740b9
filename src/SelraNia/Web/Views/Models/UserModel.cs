using System.Web.Hosting;
using SelraNia.Common.ClientDataSets;

namespace SelraNia.Web.Views.Models
{
    /// <summary>
    /// Users' settings, from the site's settings store, App_Data/Settings.xml.
    /// </summary>
    public class UserModel
    {
        public static readonly UserModel Instance = new UserModel();

        /// <summary>
        /// Gets the settings of a user: an empty set for a user with none.
        /// </summary>
        public CSettingsDataSet GetUserSettings(long userId)
        {
            CSettingsDataSet settings = new CSettingsDataSet();
            settings.ReadXml(HostingEnvironment.MapPath("~/App_Data/Settings.xml"));

            for (int i = settings.UI.Rows.Count - 1; i >= 0; i--)
            {
                if ((long)settings.UI.Rows[i]["UserID"] != userId)
                {
                    settings.UI.Rows.RemoveAt(i);
                }
            }
            return settings;
        }
    }
}
