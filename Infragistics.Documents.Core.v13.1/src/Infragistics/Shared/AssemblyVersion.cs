namespace Infragistics.Shared
{
	internal sealed class AssemblyVersion
	{
		public const string MajorMinor = "13.1";
		public const string Build = "20131";
		public const string Revision = "2124";
		/// <summary>
		/// Joins the three parts with dots, giving 13.1.20131.2124.
		/// </summary>
		public const string Version = MajorMinor + "." + Build + "." + Revision;
		public const string ToolBoxBitmapFolder = "ToolboxBitmaps.CLR2.";
		public const string CompanyName = "Infragistics Inc.";
		public const string EndCopyrightYear = "2012";
		public const string SatelliteContractVersion = "13.1.0.0";
		public const string Configuration = "Release";

		#region PublicKeyToken

		internal const string PublicKeyToken = "7dd5c3163f2cd0cb";
		#endregion //PublicKeyToken 

		/// <summary>
		/// The private constructor prevents instances, since the class only carries constants.
		/// </summary>
		private AssemblyVersion() { }

	}
}
