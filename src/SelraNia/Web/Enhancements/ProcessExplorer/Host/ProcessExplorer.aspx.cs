/*
 * Serves an ASP.NET page that signs in an anonymous visitor, resolves a gateway session from the
 * SID query value, and passes the Process Explorer client a comma-separated initialization string.
 * InitializeCulture runs before Page_Load in the page lifecycle, so it sets the session and
 * userSettings fields that LoadPage, UserCulture and UserDateFormat read later. LoadPage fetches
 * process items for the session's user and item, and rewrites their links when the request source
 * is Web. It serializes the items and writes the result into the Value attribute of the
 * InitParameters control, and CompactMode hides the header row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Text;
using System.Threading;
using System.Web.UI;
using SelraNia.Common.Helpers;
using SelraNia.Common.Logging;
using SelraNia.Common.Types;
using SelraNia.Web.Enhancements.ProcessExplorer.Host.Shared;
using SelraNia.Web.Enhancements.ProcessExplorer.Host.Tools;
using SelraNia.Server.Data.Dashboard.BusinessLogic;
using SelraNia.Server.Data.Dashboard;
using SelraNia.Server.Utilities;
using SelraNia.Shared.Web.Common.Entities;
using SelraNia.Web.Views.Models;

namespace SelraNia.Web.Enhancements.ProcessExplorer.Host
{
    public class ProcessExplorer : Page
    {
        /// <summary>
        /// Loaded in InitializeCulture for the session's user; UserCulture and UserDateFormat read
        /// only its first UI row.
        /// </summary>
        private SelraNia.Common.ClientDataSets.CSettingsDataSet userSettings;
        /// <summary>
        /// Set in InitializeCulture; when SID cannot be parsed it stays null and the response is
        /// ended before LoadPage reads it.
        /// </summary>
        private SelraNia.Common.EmailGateway.GatewaySession session;

        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected System.Web.UI.HtmlControls.HtmlTableRow headerRow;
        protected System.Web.UI.WebControls.Literal litTitle;
        protected System.Web.UI.HtmlControls.HtmlGenericControl InitParameters;

        /// <summary>
        /// InitializeCulture has already run by this point, so session is populated.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            LoadPage();
        }
        protected override void InitializeCulture()
        {
            base.InitializeCulture();
            // get cookie if logged anonymously 
            if (PrincipalInfo.IsAnonymous())
            {
                // The ABUID cookie holds the encrypted ticket this method stores after a
                // successful login, and IsSignedIn checks that value.
                HttpCookie cookie = Request.Cookies["ABUID"];
                if (cookie == null || cookie.Value == null || !PrincipalInfo.IsSignedIn(cookie.Value))
                {
                    // show login form
                    SelraNia.Shared.Web.Common.Entities.User account = PrincipalInfo.LoginScreen();

                    // A null account from the login screen ends the request with nothing further
                    // written.
                    if (account == null)
                    {
                        Response.End();
                    }
                    else
                    {
                        // The lookup receives the salted hash of the entered password, not the
                        // entered text.
                        account.Password = SaltedHash.ComputeHash(account.Password);
                        long dashboardUserId = DashboardModal.Modal.GetPrincipal(account.Username, account.Password, true, false).PrincipalID;

                        // A positive principal ID counts as a match; zero or negative writes an
                        // error message and ends the request.
                        if (dashboardUserId > 0)
                        {
                            HttpCookie CookieToStore = new HttpCookie("ABUID");
                            // The persistent ticket lasts 525600 minutes, which is 365 days, in
                            // line with the one-year cookie expiry below.
                            CookieToStore.Value = FormsAuthentication.Encrypt(new FormsAuthenticationTicket(account.Username, true, 525600));
                            CookieToStore.Expires = System.DateTime.Now.AddYears(1);
                            HttpContext.Current.Response.Cookies.Add(CookieToStore);
                        }
                        else
                        {
                            Response.Write("the username or password is incorrect");
                            Response.End();
                        }
                    }
                }
            }

            // user session
            try
            {
                // An ArgumentException is logged as a warning with the raw SID, and any other
                // failure as an error; both leave session null.
                session = SelraNia.Common.EmailGateway.GatewaySession.Parse(SID);
            }
            catch (ArgumentException)
            {
                Log.GetLog().Warn(string.Format("Wrong session ID: {0}.", SID));
            }
            catch (Exception ex)
            {
                Log.GetLog().Error("Failed to read session ID.", ex);
            }

            // Ending here stops the request before session.UserId below is read from a null
            // session.
            if (session == null)
            {
                Response.End();
            }

            userSettings = UserModel.Instance.GetUserSettings(session.UserId);

            // Sets the UI culture for the rest of the request, using culture 1033 when the user's
            // language is missing or invalid.
            Thread.CurrentThread.CurrentUICulture = UserCulture;
        }

        /// <summary>
        /// Loads page body.
        /// </summary>
        private void LoadPage()
        {
            // The Request indexer looks the key up across the query string, form, cookies and
            // server variables.
            string source = Request[ParameterNames.Source];

            SetParameters(session.UserId, session.ItemId, source);
            // Compact mode hides the header row and also forces its height to 0px.
            headerRow.Visible = !(CompactMode);

            if (CompactMode)
            {
                headerRow.Style[HtmlTextWriterStyle.Height] = "0px";
            }
        }

        /// <summary>
        /// Key names that are read from the request.
        /// </summary>
        private sealed class ParameterNames
        {
            public const string UserID = "UserID";
            public const string ItemID = "ItemID";
            public const string Source = "Source";
        }

        /// <summary>
        /// Any nonzero integer enables compact mode, so "CompactMode=1" gives true, while a missing
        /// or non-numeric value such as "abc" parses to 0 and gives false.
        /// </summary>
        public bool CompactMode
        {
            get
            {
                long view = 0;
                Int64.TryParse(Request.QueryString["CompactMode"], out view);
                return view != 0;
            }
        }

        public string SID
        {
            get { return Request.QueryString["SID"]; }
        }

        /// <summary>
        /// Keeps the first space-separated token, so "dd/MM/yyyy HH:mm" becomes "dd/MM/yyyy". Any
        /// failure, such as a missing settings row, logs a warning and returns MM/dd/yyyy.
        /// </summary>
        public string UserDateFormat
        {
            get
            {
                string dateFormat = null;
                try
                {
                    dateFormat = userSettings.UI[0].DateFormat.Split(new[] { ' ' })[0];
                }
                catch (Exception ex)
                {
                    Log.GetLog().Warn("Failed to get user date format.", ex);
                    dateFormat = "MM/dd/yyyy";
                }
                return dateFormat;
            }
        }

        /// <summary>
        /// Builds a new CultureInfo on each access.
        /// </summary>
        public System.Globalization.CultureInfo UserCulture
        {
            get
            {
                try
                {
                    return new System.Globalization.CultureInfo(userSettings.UI[0].Language);
                }
                catch (Exception ex)
                {
                    Log.GetLog().Warn("Failed to get user language.", ex);
                    return new System.Globalization.CultureInfo(1033);
                }
            }
        }

        /// <summary>
        /// Sets web parameters for the Process Explorer.
        /// </summary>
        /// <param name="userID">Specified userID	</param>
        /// <param name="itemID">Specified itemID</param>
        /// <param name="source">List of items to explorer.</param>
        private void SetParameters(long userID, long itemID, string source)
        {
            try
            {
                ProcessItem[] items = DocModel.Instance.GetProcessItems(userID, itemID, source);

                FixItemsUrl(items, source);

                string data = ParametersSerializer.Serialize(items);

                System.Globalization.CultureInfo culture = UserCulture;
                string dateFormat = UserDateFormat;

                // Each later key is prepended, so the final order is DateFormat, RightToLeft,
                // Language, Data, each with a trailing comma, for example
                // "DateFormat=MM/dd/yyyy,RightToLeft=False,Language=en-US,Data=<base64>,".
                string parameters = string.Format("{0}={1},", Constants.ParameterNames.DataKey, data);
                parameters = string.Format("{0}={1},", Constants.ParameterNames.LanguageKey, culture.Name) + parameters;
                parameters = string.Format("{0}={1},", Constants.ParameterNames.RightToLeftKey, culture.TextInfo.IsRightToLeft) + parameters;
                parameters = string.Format("{0}={1},", Constants.ParameterNames.DateFormatKey, dateFormat) + parameters;

                // Removing first makes the new Value replace any existing attribute.
                InitParameters.Attributes.Remove("Value");
                InitParameters.Attributes.Add("Value", parameters);

                if (items.Length != 0)
                {
                    // update page title
                    var selectedItems = from item in items where item.Selected == true select item;
                    // Single needs exactly one selected item; with none or several it throws, the
                    // catch below logs it, and the Value already written stays in place.
                    this.Page.Title = selectedItems.Single().Subject;
                }
            }
            catch (Exception ex)
            {
                // A not-licensed failure is recognised only by text in the exception message and
                // redirects to a static error page; any other failure is logged and the page still
                // renders.
                if(ex.Message.Contains("SelraNia.Common.Logging.LogicException: Not licensed."))
                {
                   Response.Redirect("~/ErrorPages/ModuleNotLicensed.htm");
                }

                Log.GetLog().Error("Failed to set initial parameters.", ex);
            }
        }

        private void FixItemsUrl(ProcessItem[] items, string source)
        {
            // Only links for the Web request source are rewritten; other sources keep the links
            // they were given.
            if (PathHelper.GetRequestSource(source) != RequestSource.Web)
            {
                return;
            }

            Log.GetLog().Info("Fixing items url. Requested method is WEB");

            if (items.Length == 0)
            {
                return;
            }

            Log.GetLog().Info("Fixing items url. The number of items to fix is: " + items.Length);

            foreach (ProcessItem item in items)
            {
                // The part before '?' is treated as the path and the part after it as the query.
                string[] splittedPath = item.Link.Split('?');

                Log.GetLog().Info("Fixing current item url: " + item.Link);

                // The full current URL is encoded as a URL token of its ASCII bytes and passed on
                // as RedirectUrl.
                string encodedRedirectURL = HttpServerUtility.UrlTokenEncode(new ASCIIEncoding().GetBytes(this.Request.Url.ToString()));

                Log.GetLog().Info("Current page url is: " + this.Request.Url.ToString() + " already encoded");

                string currentLocation = this.Request.Url.ToString().Substring(0, this.Request.Url.ToString().LastIndexOf("/"));
                Log.GetLog().Info("Getting current location from url: " + currentLocation);

                string[] splittedLocation = currentLocation.Split('/');

                var splittedLocationList = new List<string>(splittedLocation);
                splittedLocationList.RemoveRange(splittedLocationList.Count - 1, 1);
                splittedLocationList.Add("Web");
                splittedLocation = splittedLocationList.ToArray();
                
                currentLocation = string.Join("/", splittedLocation);
                Log.GetLog().Info("New location is now :" + currentLocation);

                item.Link = string.Format("{0}/{1}?RedirectUrl={2}&{3}", currentLocation, splittedPath[0], encodedRedirectURL, splittedPath.Length > 1 ? splittedPath[1] : string.Empty);

                Log.GetLog().Info("Link url was replaced with: " + item.Link);
            }
        }
    }
}
