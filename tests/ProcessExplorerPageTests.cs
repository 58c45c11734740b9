/*
 * Runs end-to-end tests against the live site that the shared Site fixture starts. Each test
 * fetches the Process Explorer page over HTTP and checks its title, its header row and its
 * initParams string. The tests also decode the Base64 XML item list carried in that string.
 * Further tests cover a bad session ID, the Basic sign-in challenge, the ABUID cookie and refused
 * credentials.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using Xunit;

namespace SelraNia.Web.Enhancements.ProcessExplorer.Host.Tests
{
    /// <summary>
    /// IClassFixture hands every test here the same Site, so the site starts once and stops after
    /// the last test.
    /// </summary>
    public class ProcessExplorerPageTests : IClassFixture<Site>
    {
        private readonly Site site;

        public ProcessExplorerPageTests(Site site)
        {
            this.site = site;
        }

        private static string Body(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        private string Page(string query)
        {
            // Every page fetched this way sends the Basic credentials jsmith:process and no
            // cookie.
            return Body(site.Get(query, null, "jsmith:process"));
        }

        private static string InitParams(string page)
        {
            // Takes the attribute spelled Value with a capital V; when no match is found,
            // Groups[1].Value is an empty string.
            return Regex.Match(page, "name=\"initParams\" Value=\"([^\"]*)\"").Groups[1].Value;
        }

        private static XElement[] Items(string page)
        {
            // Data must be the last entry and be followed by a comma, as in
            // "...,Language=en-GB,Data=<base64>,".
            string data = Regex.Match(InitParams(page), ",Data=([^,]+),$").Groups[1].Value;
            string xml = Encoding.UTF8.GetString(Convert.FromBase64String(data));
            // With no namespace declaration, the unqualified name in Elements("ProcessItem")
            // matches the items.
            Assert.DoesNotContain("xmlns", xml);
            return XDocument.Parse(xml).Root.Elements("ProcessItem").ToArray();
        }

        private static string Title(string page)
        {
            return Regex.Match(page, @"<title>\s*(.*?)\s*</title>").Groups[1].Value;
        }

        [Fact]
        public void ShowsTheItemsOfTheSessionsProcess()
        {
            // SID 1-102 means user 1 and item 102. The expected links are the three items of that
            // item's process, in store order, and only 102 is selected.
            string page = Page("SID=1-102");

            Assert.Equal("Order 4711 approved", Title(page));
            Assert.Matches(@"<tr id=""headerRow"">\s*<td>Process Explorer</td>", page);
            // The parameters come in a fixed order, DateFormat, RightToLeft and Language, before
            // Data.
            Assert.StartsWith("DateFormat=dd/MM/yyyy,RightToLeft=False,Language=en-GB,Data=", InitParams(page));
            Assert.Equal(
                new[] { "Mail.aspx?ItemID=101 false", "Mail.aspx?ItemID=102 true", "Mail.aspx?ItemID=103 false" },
                Items(page).Select(item => item.Element("Link").Value + " " + item.Element("Selected").Value));
        }

        [Theory]
        [InlineData("2-201", "DateFormat=yyyy/MM/dd,RightToLeft=True,Language=ar-SA,")]
        [InlineData("3-202", "DateFormat=MM/dd/yyyy,RightToLeft=False,Language=en-US,")]
        public void FollowsTheUsersSettings(string sid, string parameters)
        {
            // Each user's settings change the prefix; here only the ar-SA user gets
            // RightToLeft=True.
            Assert.StartsWith(parameters, InitParams(Page("SID=" + sid)));
        }

        [Fact]
        public void CompactModeHasNoHeaderRow()
        {
            string page = Page("SID=1-102&CompactMode=1");

            Assert.Equal("Order 4711 approved", Title(page));
            Assert.DoesNotContain("headerRow", page);
        }

        [Theory]
        [InlineData("1-102", "Mail.aspx?RedirectUrl={0}&ItemID=101")]
        [InlineData("1-104", "Report.aspx?RedirectUrl={0}&")]
        public void SourceWebLinksItemsThroughTheWebFolder(string sid, string link)
        {
            string query = "SID=" + sid + "&Source=Web";
            // The redirect target is the page URL with the same query, encoded with
            // UrlTokenEncode, which gives URL-safe Base64 ending in a padding-count digit.
            string redirectUrl = HttpServerUtility.UrlTokenEncode(Encoding.ASCII.GetBytes(Site.PageUrl + "?" + query));

            // The page's first item link is rebuilt under the Web folder, with RedirectUrl first
            // and the original query after it. The 1-104 item has no query, so the link ends in a
            // bare "&".
            Assert.Equal(
                "http://127.0.0.1:8080/SelraNia/Web/Enhancements/ProcessExplorer/Web/" + string.Format(link, redirectUrl),
                Items(Page(query))[0].Element("Link").Value);
        }

        [Theory]
        [InlineData("CompactMode=1", "Wrong session ID: .")]
        [InlineData("SID=1x102", "Wrong session ID: 1x102.")]
        public void WrongSessionIdGivesAnEmptyResponse(string query, string logged)
        {
            // A missing SID is logged with an empty value, and "1x102" fails to parse; in both
            // cases the body is empty.
            Assert.Equal("", Page(query));
            // Writes waits up to five seconds for the line to appear in the site's collected
            // output.
            Assert.True(site.Writes(logged));
        }

        [Fact]
        public void SignInAsksForCredentialsAndKeepsTheUserInACookie()
        {
            // Without a cookie or credentials, the site answers 401 with a Basic challenge and an
            // empty body.
            var challenge = site.Get("SID=1-102", null);
            Assert.Equal(HttpStatusCode.Unauthorized, challenge.StatusCode);
            Assert.Equal("Basic", challenge.Headers.WwwAuthenticate.Single().Scheme);
            Assert.Equal("", Body(challenge));

            var response = site.Get("SID=1-102", null, "jsmith:process");
            // A successful Basic sign-in sets the ABUID cookie.
            string cookie = response.Headers.GetValues("Set-Cookie").Single(header => header.StartsWith("ABUID="));
            DateTime expires = DateTime.Parse(Regex.Match(cookie, "expires=([^;]+)").Groups[1].Value).ToUniversalTime();
            // The cookie should expire one year after sign-in, allowing five minutes for the time
            // the request took.
            Assert.InRange(expires, DateTime.UtcNow.AddYears(1).AddMinutes(-5), DateTime.UtcNow.AddYears(1));
            Assert.Equal("Order 4711 approved", Title(Body(response)));
            // Sending back only the cookie's name=value part, with no credentials, is enough to
            // load the page.
            Assert.Equal("Order 4711 approved", Title(Body(site.Get("SID=1-102", cookie.Split(';')[0]))));
            // A value that is not a ticket the site issued leads back to the challenge.
            Assert.Equal(HttpStatusCode.Unauthorized, site.Get("SID=1-102", "ABUID=jsmith").StatusCode);
        }

        [Theory]
        [InlineData("jsmith:wrong")]
        [InlineData("olduser:retired")]
        public void SignInRefusesAWrongPasswordOrADisabledUser(string credentials)
        {
            // A wrong password and a disabled user get the same message in the body.
            Assert.Equal("the username or password is incorrect", Body(site.Get("SID=1-102", null, credentials)));
        }
    }
}
