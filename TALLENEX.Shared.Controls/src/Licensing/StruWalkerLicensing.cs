namespace TALLENEX.Shared.Controls.Licensing
{
    /// <summary>
    /// Where the viewer sends a user to register it.
    /// </summary>
    public static class StruWalkerLicensing
    {
        /// <summary>
        /// The registration page, on the same site as the purchase page the trial warning opens.
        /// </summary>
        public static readonly string StruWalkerRegistrationWebsite = "http://localhost/";
    }
}
