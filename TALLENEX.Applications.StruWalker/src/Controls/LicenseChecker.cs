using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using TALLENEX.Applications.StruWalker.Controls.StruWalkerWeb;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// Checks a licence key with the licensing service. Anything but a grant from the service,
	/// including a service that cannot be reached, leaves the trial expired.
	/// </summary>
	public static class LicenseChecker
	{
		public enum LicenseState
		{
			Licensed,
			TrialExpired
		}

		public static LicenseState PerformLicenseChecks(string licenseKey)
		{
			try
			{
				StruWalkerWebService service = new StruWalkerWebService();
				return service.ValidateLicense(licenseKey, GetMachineIdentifier()) ? LicenseState.Licensed : LicenseState.TrialExpired;
			}
			catch (WebException)
			{
				return LicenseState.TrialExpired;
			}
			catch (UriFormatException)
			{
				return LicenseState.TrialExpired;
			}
		}

		/// <summary>
		/// A hash of the machine and user names, so the service can tell machines apart without
		/// being sent either.
		/// </summary>
		private static string GetMachineIdentifier()
		{
			using (SHA256 sha = SHA256.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.UserName));
				return BitConverter.ToString(hash).Replace("-", string.Empty);
			}
		}
	}
}
