/*
 * Checks that the licence checker ends in TrialExpired when the licence web service refuses a key
 * and when it cannot be reached, and that the main window then shows the registration prompt.
 * StartRefusingService runs an HttpListener on a random local port that answers every request with
 * the text false. Each test points the service URL setting at that listener and puts the setting
 * back in finally, along with closing the listener.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker;
using TALLENEX.Applications.StruWalker.Controls;
using Xunit;
using Settings = TALLENEX.Applications.StruWalker.Controls.Properties.Settings;

namespace TALLENEX.Tests.StruWalker
{
    public class LicensingTests
    {
        /// <summary>
        /// The name of the user setting that holds the service URL, used to write it through the
        /// settings indexer.
        /// </summary>
        private const string ServiceSetting = "AC_Applications_StruWalker_Controls_StruWalkerWeb_StruWalkerWebService";

        /// <summary>
        /// A service on this machine that answers every question with a refusal, as the stand-in does.
        /// </summary>
        private static HttpListener StartRefusingService(out string url)
        {
            // A random port from 20000 to 29999, since Next's upper bound is exclusive.
            int port = new Random().Next(20000, 30000);
            string prefix = string.Format("http://localhost:{0}/StruWalkerWebService/", port);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            AsyncCallback answer = null;
            // The callback is declared first and assigned afterwards, so the lambda can pass
            // itself to BeginGetContext and keep taking requests one after another.
            answer = result =>
            {
                HttpListenerContext context;
                try
                {
                    context = listener.EndGetContext(result);
                    // The next request is awaited before this one is answered, so the listener
                    // keeps accepting while the body is written.
                    listener.BeginGetContext(answer, null);
                }
                catch (Exception)
                {
                    // Once the listener is stopped or closed, EndGetContext throws and the
                    // callback returns without re-arming, which ends the loop.
                    return;
                }
                // Every request, whatever its path or body, gets the plain body false with the
                // default status.
                byte[] body = Encoding.UTF8.GetBytes("false");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            };
            listener.BeginGetContext(answer, null);
            // The URL lies under the listened prefix, so the checker's requests to it are matched
            // by the listener.
            url = prefix + "StruWalkerWebService.asmx";
            return listener;
        }

        [Fact]
        public void AKeyIsRefusedByTheServiceAndWhenTheServiceCannotBeReached()
        {
            string original = Settings.Default.AC_Applications_StruWalker_Controls_StruWalkerWeb_StruWalkerWebService;
            string url;
            HttpListener listener = StartRefusingService(out url);
            try
            {
                Settings.Default[ServiceSetting] = url;
                Assert.Equal(LicenseChecker.LicenseState.TrialExpired, LicenseChecker.PerformLicenseChecks("ABCD-1234"));

                // Stopping the listener makes the same URL unreachable, and the second check must
                // still end in TrialExpired.
                listener.Stop();
                Assert.Equal(LicenseChecker.LicenseState.TrialExpired, LicenseChecker.PerformLicenseChecks("ABCD-1234"));
            }
            finally
            {
                listener.Close();
                Settings.Default[ServiceSetting] = original;
            }
        }

        [Fact]
        public void ARefusedLicenceShowsTheRegistrationPromptOnceTheMainWindowShows()
        {
            string original = Settings.Default.AC_Applications_StruWalker_Controls_StruWalkerWeb_StruWalkerWebService;
            string url;
            HttpListener listener = StartRefusingService(out url);
            // The prompt is modal: it is noted and closed as soon as it shows.
            DialogAnswers closer = DialogAnswers.Closing(open => open is RegistrationPromptForm);
            List<Form> prompts = closer.Closed;
            try
            {
                Settings.Default[ServiceSetting] = url;
                // An empty argument list opens the main window with no model file.
                using (StruWalkerForm form = new StruWalkerForm(new string[0]))
                {
                    form.Show();
                    Stopwatch watch = Stopwatch.StartNew();
                    // Messages are pumped, for at most 20 seconds, until the closer has closed a
                    // prompt, so the licence check and the prompt can run while the window shows.
                    while (watch.ElapsedMilliseconds < 20000 && prompts.Count == 0)
                        Application.DoEvents();

                    Assert.Equal(LicenseChecker.LicenseState.TrialExpired, form.StruWalkerControl.LicenseState);
                    // Exactly one prompt must have been closed.
                    Assert.Single(prompts);
                }
            }
            finally
            {
                closer.Dispose();
                listener.Close();
                Settings.Default[ServiceSetting] = original;
            }
        }
    }
}
