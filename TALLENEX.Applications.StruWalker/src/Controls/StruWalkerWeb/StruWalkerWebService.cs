using System;
using System.IO;
using System.Net;
using System.Text;

namespace TALLENEX.Applications.StruWalker.Controls.StruWalkerWeb
{
	/// <summary>
	/// Client of the licensing web service at the address in the settings. A key is granted only
	/// when the service answers "true".
	/// </summary>
	public class StruWalkerWebService
	{
		public StruWalkerWebService()
		{
			Url = Properties.Settings.Default.AC_Applications_StruWalker_Controls_StruWalkerWeb_StruWalkerWebService;
		}

		public string Url { get; set; }

		/// <summary>
		/// Asks the service whether the key is licensed on this machine. Throws WebException when
		/// the service cannot be reached.
		/// </summary>
		public bool ValidateLicense(string licenseKey, string machineIdentifier)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url.TrimEnd('/') + "/ValidateLicense");
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			request.Timeout = 10000;
			byte[] body = Encoding.UTF8.GetBytes("licenseKey=" + Uri.EscapeDataString(licenseKey ?? string.Empty) + "&machine=" + Uri.EscapeDataString(machineIdentifier ?? string.Empty));
			request.ContentLength = body.Length;
			using (Stream stream = request.GetRequestStream())
			{
				stream.Write(body, 0, body.Length);
			}
			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				return reader.ReadToEnd().Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
			}
		}
	}
}
