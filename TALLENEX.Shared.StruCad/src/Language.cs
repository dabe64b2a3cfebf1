namespace TALLENEX.Shared.StruCad
{
    /// <summary>
    /// Represents a language supported by the application.
    /// </summary>
    public struct Language
    {
        /// <summary>
        /// The name of the language.
        /// </summary>
        public string LanguageName;
        /// <summary>
        /// The prefix used when looking up resources. ( Key ).
        /// </summary>
        public string StruCadPrefix;
        /// <summary>
        /// The net culture used for date and time.
        /// </summary>
        public string NetCulture;
    }
}
