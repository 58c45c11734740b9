using System.Data;
using System.Linq;
using System.Web.Hosting;
using SelraNia.Common.Types;

namespace SelraNia.Web.Views.Models
{
    /// <summary>
    /// Users' items, from the site's document store, App_Data/Documents.xml.
    /// </summary>
    public class DocModel
    {
        public static readonly DocModel Instance = new DocModel();

        /// <summary>
        /// Gets the items of the process that the item belongs to, as the user has them, that item selected.
        /// </summary>
        public ProcessItem[] GetProcessItems(long userId, long itemId, string source)
        {
            DataSet store = new DataSet();
            store.ReadXml(HostingEnvironment.MapPath("~/App_Data/Documents.xml"));

            var userItems = store.Tables["Item"].Rows.Cast<DataRow>().Where(row => (string)row["UserID"] == userId.ToString()).ToList();
            DataRow selected = userItems.FirstOrDefault(row => (string)row["ItemID"] == itemId.ToString());
            if (selected == null)
            {
                return new ProcessItem[0];
            }

            return userItems.Where(row => row["ProcessID"].Equals(selected["ProcessID"]))
                .Select(row => new ProcessItem { Subject = (string)row["Subject"], Link = (string)row["Link"], Selected = row == selected })
                .ToArray();
        }
    }
}
