/*
 * Checks a user-entered name against a length limit and a set of forbidden characters, both chosen
 * by the field the name is for. On failure it shows a warning message box through ErrorHandler
 * without logging, and returns false.
 */
using TALLENEX.Shared.StruCad.Interfaces;
using System;

namespace TALLENEX.Shared.StruCad
{
    /// <summary>
    /// This class validates names in the StruCad system.
    /// </summary>
    public static class NameValidator
    {
        /// <summary>
        /// The file variants leave out ':' and '\\' so that drive letters and path separators pass,
        /// while the non-file sets reject them.
        /// </summary>
        public static readonly char[] IllegalNonFileChars = { '"', '\'', '%', '*', ';', '|', '!', '£', '$', '^', '&', '(', ')', '=', '+', '?', '~', '/', ':', '\\', '@' };
        public static readonly char[] IllegalNonFileCharsPlusSpace = { '"', '\'', '%', '*', ';', '|', '!', '£', '$', '^', '&', '(', ')', '=', '+', '?', '~', '/', ':', '\\', '@', ' ', '.', ',', '<', '>' };
        public static readonly char[] IllegalFileChars = { '"', '\'', '%', '*', ';', '|', '!', '£', '$', '^', '&', '(', ')', '=', '+', '?', '~', '/', '@' };
        /// <summary>
        /// Extends IllegalFileChars with space and '-', and is used for work folder paths.
        /// </summary>
        public static readonly char[] IllegalFileCharsPlusSpace = { '"', '\'', '%', '*', ';', '|', '!', '£', '$', '^', '&', '(', ')', '=', '+', '?', '~', '/', '@', ' ', '-' };
        public static readonly char[] IllegalModelNameChars = { '"', '\'', '%', '*', ';', ':', '|', '!', '£', '$', '^', '&', '(', ')', '=', '+', '?', '~', '/', '@', ' ', '-', '{', '}', '<', '>', '\\', '.', ',' };
        public static readonly char[] IllegalParChars = { '*' };
        public static readonly char[] IllegalDatabaseChars = { ' ' };

        private static readonly int MaxModelNameLength = Constants.MiscWorkspace.MaxModelNameLength;
        private static readonly int MaxWorkFolderNameLength = 50;
        private static readonly int MaxModelParFieldLength = 33;
        private static readonly int MaxCategoryFieldLength = 30;
        private static readonly int MaxFolderPathLength = 1000;
        private static readonly int MaxDatabaseName = 128;

        public enum Parameter
        {
            WorkFolderCategory,
            WorkFolderPath,
            WorkFolderName,
            ModelName,
            ModelDescription,
            ModelClient,
            ModelDraughtsman,
            ModelContract,
            ModelSite,
            DatabaseName,
            Filename
        }

        public static bool VerifyName(string nameText, Parameter nameToBeVerified)
        {
            // Every Parameter member sets both values below; these defaults apply only to an
            // integer cast outside the enum, and then only an empty string passes.
            int maxLength = 0;
            char[] illegalCharacters = new char[0];

            switch (nameToBeVerified)
            {
                case Parameter.WorkFolderName:
                    maxLength = MaxWorkFolderNameLength;
                    illegalCharacters = IllegalNonFileChars;
                    break;
                case Parameter.WorkFolderPath:
                    maxLength = MaxFolderPathLength;
                    illegalCharacters = IllegalFileCharsPlusSpace;
                    break;
                case Parameter.WorkFolderCategory:
                    maxLength = MaxCategoryFieldLength;
                    illegalCharacters = IllegalNonFileChars;
                    break;
                case Parameter.ModelName:
                    maxLength = MaxModelNameLength;
                    illegalCharacters = IllegalModelNameChars;
                    break;
                case Parameter.DatabaseName:
                    maxLength = MaxDatabaseName;
                    illegalCharacters = IllegalDatabaseChars;
                    break;
                case Parameter.ModelDescription:
                case Parameter.ModelClient:
                case Parameter.ModelDraughtsman:
                case Parameter.ModelContract:
                case Parameter.ModelSite:
                    maxLength = MaxModelParFieldLength;
                    illegalCharacters = IllegalParChars;
                    break;
                case Parameter.Filename:
                    // File names have no practical length limit, only the character check.
                    maxLength = int.MaxValue;
                    illegalCharacters = IllegalFileChars;
                    break;
            }

            // Length is checked first, so a name that is too long and also holds illegal
            // characters reports only the length error. For example, a 34-character ModelClient
            // fails against the limit of 33. A null nameText throws here.
            if (nameText.Length <= maxLength)
            {
                if (-1 == nameText.IndexOfAny(illegalCharacters))
                {
                    return true;
                }
                else
                {
                    // The rejected text is shown in quotes.
                    ErrorHandler.Instance.ReportErrorMessageBoxNoLog(StruCadErrorStrings.ContainsIllegalCharactersError, "'" + nameText + "'", ErrorHandler.ErrorLevel.Warning);
                }
            }
            else
            {
                // The limit for the field is formatted into the message, such as 50 for a work
                // folder name.
                ErrorHandler.Instance.ReportErrorMessageBoxNoLog(string.Format(StruCadErrorStrings.MaxLengthExceededError, maxLength), "'" + nameText + "'", ErrorHandler.ErrorLevel.Warning);
            }
            return false;
        }
    }
}
