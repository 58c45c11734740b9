/*
 * Test fixture that finds start.sh by walking up from the test binaries, runs it with bash and
 * gathers its standard output and standard error into one buffer. The constructor polls the page
 * until it answers; Dispose kills the process. Get builds each request by hand, adding a cookie
 * and Basic credentials when given, so tests see the raw headers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace SelraNia.Web.Enhancements.ProcessExplorer.Host.Tests
{
    /// <summary>
    /// The site, started with start.sh as the README starts it, and stopped after the tests.
    /// </summary>
    public sealed class Site : IDisposable
    {
        public const string PageUrl = "http://127.0.0.1:8080/SelraNia/Web/Enhancements/ProcessExplorer/Host/ProcessExplorer.aspx";

        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();
        /// <summary>
        /// UseCookies false keeps Set-Cookie headers visible to tests and sends the Cookie header
        /// from Get unchanged; AllowAutoRedirect false returns any redirect as is.
        /// </summary>
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false });

        public Site()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // If no folder up to the root holds start.sh, GetDirectoryName returns null and
            // Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "start.sh")))
            {
                // BaseDirectory ends with a slash; without the trim, GetDirectoryName would return
                // the same folder.
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }

            process = new Process { StartInfo = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = root, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
            // The output and error handlers can run on separate threads, and Writes reads the
            // buffer under the same lock.
            DataReceivedEventHandler collect = (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.OutputDataReceived += collect;
            process.ErrorDataReceived += collect;
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // Any HTTP response, even a 401, counts as started. After about 300 one-second
            // retries, or once the process exits, the exception leaves the constructor.
            for (int second = 0; ; second++)
            {
                try
                {
                    client.GetAsync(PageUrl).Wait();
                    return;
                }
                catch (AggregateException) when (second < 300 && !process.HasExited)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Whether the site writes that text to its output within a few seconds.
        /// </summary>
        public bool Writes(string text)
        {
            // Searches all output collected so far, so a line written during an earlier test also
            // matches.
            return SpinWait.SpinUntil(() => { lock (output) return output.ToString().Contains(text); }, 5000);
        }

        public HttpResponseMessage Get(string query, string cookie, string credentials = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, PageUrl + "?" + query);
            if (cookie != null)
            {
                request.Headers.Add("Cookie", cookie);
            }
            if (credentials != null)
            {
                // Credentials are given as "name:password" and sent Base64-encoded from UTF-8, as
                // HTTP Basic expects.
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));
            }
            return client.SendAsync(request).Result;
        }

        public void Dispose()
        {
            // Sends the default signal to the bash process's id, then waits for both kill and the
            // site process to end.
            Process.Start("kill", process.Id.ToString()).WaitForExit();
            process.WaitForExit();
        }
    }
}
