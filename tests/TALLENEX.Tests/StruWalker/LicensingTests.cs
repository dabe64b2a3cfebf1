using System;
using System.Net;
using System.Text;
using TALLENEX.Applications.StruWalker.Controls;
using Xunit;
using Settings = TALLENEX.Applications.StruWalker.Controls.Properties.Settings;

namespace TALLENEX.Tests.StruWalker
{
    public class LicensingTests
    {
        private const string ServiceSetting = "AC_Applications_StruWalker_Controls_StruWalkerWeb_StruWalkerWebService";

        [Fact]
        public void AKeyIsRefusedByTheServiceAndWhenTheServiceCannotBeReached()
        {
            string original = Settings.Default.AC_Applications_StruWalker_Controls_StruWalkerWeb_StruWalkerWebService;
            int port = new Random().Next(20000, 30000);
            string prefix = string.Format("http://localhost:{0}/StruWalkerWebService/", port);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(result =>
            {
                HttpListenerContext context = listener.EndGetContext(result);
                byte[] body = Encoding.UTF8.GetBytes("false");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }, null);
            try
            {
                Settings.Default[ServiceSetting] = prefix + "StruWalkerWebService.asmx";
                Assert.Equal(LicenseChecker.LicenseState.TrialExpired, LicenseChecker.PerformLicenseChecks("ABCD-1234"));

                listener.Stop();
                Assert.Equal(LicenseChecker.LicenseState.TrialExpired, LicenseChecker.PerformLicenseChecks("ABCD-1234"));
            }
            finally
            {
                listener.Close();
                Settings.Default[ServiceSetting] = original;
            }
        }
    }
}
