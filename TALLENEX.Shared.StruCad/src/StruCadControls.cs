/*
 * Shared StruCad helpers for five jobs: sending mail through an SMTP server or a local Outlook
 * found in the registry, reporting errors, reading default CAD mode and snap settings from startup
 * files, resolving the current language and its datasets from the registry and config files, and
 * supplying localized labels. The mail paths send their failures to the ErrorHandler singleton.
 * ErrorHandler turns presets, resource keys and exceptions into text through ErrorStringHandler's
 * resource tables, then shows it in a message box, logs it, or both. LanguageDataSets depends on
 * LanguageCodes.CurrentLanguage, which is loaded on first read. It also copies its StruCad folder
 * into LanguageCodes each time its own folder is set. The localized attributes and DisplayState
 * take their texts from SystemStringHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;

using Microsoft.Win32;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.StruCad.ACExceptions;

using EventLog = TALLENEX.Shared.Utility.EventLog;

namespace TALLENEX.Shared.StruCad
{
    #region Helpers

    #region Email

    /// <summary>
    /// Static mail helpers; the public constructor creates an object with no state, since every
    /// member is static.
    /// </summary>
    public class EmailHelper
    {

        public EmailHelper()
        {

        }

        /// <summary>
        /// Determines if Outlook Path exists.
        /// </summary>
        /// <returns>True if Outlook Path exists else, false.</returns>
        public static bool OutlookInstalled
        {
            get
            {
                // True only when FindOutlookPath finds a registry entry whose directory exists on
                // disk. Each read repeats the whole registry scan, and the executable file itself
                // is not checked.
                return !string.IsNullOrEmpty(FindOutlookPath());
            }
        }

        /// <summary>
        /// Sends mail with an optional attachment to the To list through the given mail server.
        /// </summary>
        /// <param name="recipients">The list of ';' separated emails.</param>
        /// <param name="subject">The mail subject.</param>
        /// <param name="content">The mail body.</param>
        /// <param name="fromURL">The mail From url.</param>
        /// <param name="attachmentPath">The attachment path.</param>
        /// <param name="mailServer">The mail server.</param>
        /// <returns>True if successful else, false.</returns>
        public static bool SendMessageToServer(
           string recipients,
            string subject,
            string content,
            string fromURL,
            string attachmentPath,
            string mailServer
            )
        {
            // Starts true and is cleared only in the catch, so any exception thrown while building
            // or sending the message yields false.
            bool bMessageSent = true;

            try
            {
                // Splits on ';' when present. An empty or null value yields an empty list and so
                // no To addresses.
                List<string> recipientList = FindRecipents(recipients);

                // Compose Mail Details
                MailMessage mail = new MailMessage();
                MailAddressCollection mailCollection = mail.To;

                foreach (string recipient in recipientList)
                {
                    MailAddress recipientAddress = new MailAddress(recipient);
                    mailCollection.Add(recipientAddress);
                }

                // Only an exactly empty string skips the attachment. The file is opened by
                // Attachment, so a missing file lands in the catch below.
                if (attachmentPath != string.Empty)
                {
                    Attachment attachment = new Attachment(attachmentPath);
                    mail.Attachments.Add(attachment);
                }

                mail.From = new MailAddress(fromURL);
                mail.Subject = subject;
                mail.Body = content;

                SmtpClient client = new SmtpClient(mailServer);
                // DefaultNetworkCredentials supplies the logged-on Windows user's credentials for
                // servers that ask for authentication.
                client.Credentials = CredentialCache.DefaultNetworkCredentials;

                client.Send(mail);
            }

            catch (Exception ex)
            {
                // Success stands for 'not yet classified' here. The two checks below may replace
                // it, and anything still at Success afterwards becomes EmailUnknownError.
                ErrorStringHandler.Preset errorCode = ErrorStringHandler.Preset.Success;
                object errorObject = null;

                // Inner Exceptions from the SMTP Exception
                if (ex.InnerException != null)
                {
                    // A connection failure arrives as the inner exception of the send error and is
                    // matched by message prefix. The server name becomes the {0} argument of the
                    // EmailNoServerError text.
                    if (ex.InnerException.Message.StartsWith("Unable to connect"))
                    {
                        // SMTP cannot connect
                        errorCode = ErrorStringHandler.Preset.EmailNoServerError;
                        errorObject = mailServer;
                    }
                }
                else
                {
                    // Exception from the mail server
                    if (ex.Message.StartsWith("Mailbox unavailable"))
                    {
                        // Without an inner exception the server's own reply is checked, and a
                        // 'Mailbox unavailable' reply reports the From address as the argument.
                        errorCode = ErrorStringHandler.Preset.EmailNoMailboxError;
                        errorObject = fromURL;
                    }
                }

                // Reached when neither pattern matched, including an inner exception with
                // different text. The whole exception becomes the message argument and is also
                // written to the event log, because the dialog call below does not log.
                if (errorCode == ErrorStringHandler.Preset.Success)
                {
                    errorCode = ErrorStringHandler.Preset.EmailUnknownError;
                    errorObject = ex;
                    EventLog.LogError(null, "Unknown mail checkin notification error with " + ex.Message);
                }

                bMessageSent = false;

                // The warning dialog is modal, so this method returns false only after the user
                // has closed it.
                ErrorHandler.Instance.ReportErrorMessageBoxNoLog(errorCode, errorObject, ErrorHandler.ErrorLevel.Warning);
            }

            return bMessageSent;
        }

        /// <summary>
        /// Chooses which single value SendMessageLocal passes on the Outlook command line; the
        /// value not chosen is ignored.
        /// </summary>
        public enum EmailParameterPriority
        {
            Attachment,
            Recipent
        }

        /// <summary>
        /// Sends a local mail using an attachment param passed.
        /// </summary>
        /// <param name="recipients">The recipients list.</param>
        /// <param name="attachmentPath">The attachment path.</param>
        /// <param name="priority">Priority of command execution to Outlook. If the attachment is not empty,
        /// consider the attachment, ignoring the recipients list.</param>
        /// <returns>True if successful else, false.</returns>
        public static bool SendMessageLocal(
            string recipients,
            string attachmentPath,
            EmailParameterPriority priority
            )
        {
            // True here means the Outlook process was started, not that a mail was sent.
            bool bMessageSent = true;

            try
            {
                string outlookPath = FindOutlookPath();

                ProcessStartInfo processInfo = new ProcessStartInfo();
                // Uses the install directory found in the registry when there is one. Otherwise
                // the bare executable name is left for Process.Start to resolve.
                if (!string.IsNullOrEmpty(outlookPath))
                {
                    processInfo.FileName = Path.Combine(outlookPath, Constants.Files.OutlookExecutable);
                }
                else
                {
                    processInfo.FileName = Constants.Files.OutlookExecutable;
                }

                // Exactly one value reaches the command line. Example: priority Attachment with
                // the path C:\out\re"port.pdf gives the arguments /a "C:\out\report.pdf" /recycle.
                switch (priority)
                {
                    case EmailParameterPriority.Attachment:
                        processInfo.Arguments = " /a \"" + StripQuotes(attachmentPath) + "\" /recycle";
                        break;
                    case EmailParameterPriority.Recipent:
                        processInfo.Arguments = " /m \"" + StripQuotes(recipients) + "\" /recycle";
                        break;
                }

                // A missing executable or failed launch throws here and is reported as
                // EmailUnknownError carrying the exception.
                Process.Start(processInfo);
            }
            catch (Exception ex)
            {
                bMessageSent = false;

                ErrorHandler.Instance.ReportErrorMessageBoxNoLog(ErrorStringHandler.Preset.EmailUnknownError,
                    ex, ErrorHandler.ErrorLevel.Warning);
            }

            return bMessageSent;
        }

        /// <summary>
        /// Removes double quotes so that a value cannot break out of its quoted command line argument.
        /// </summary>
        /// <param name="value">The argument value.</param>
        /// <returns>The value without double quotes.</returns>
        private static string StripQuotes(string value)
        {
            // Null becomes an empty string, so the surrounding quotes on the command line still
            // form an empty quoted argument.
            if (value == null)
            {
                return string.Empty;
            }

            // Removes every double quote, for example re"port.pdf becomes report.pdf, so the value
            // cannot end its quoted argument early.
            return value.Replace("\"", string.Empty);
        }

        /// <summary>
        /// Separates the recipientsValue into a List of recipients delimited by ';'.
        /// The current Struwalker implementation doesn't use the delimeter ';'.
        /// Nevertheless, we process the separation just in case that a delimited List
        /// is passed as a parameter, ensuring Outlook will send an email for each recipient specified
        /// in the recipients list.
        /// </summary>
        /// <param name="recipientsValue">The recipients node saved on the current settings file.</param>
        /// <returns>A list of possible recipients node.</returns>
        private static List<string> FindRecipents(string recipientsValue)
        {
            List<string> recipientList = new List<string>();

            if (!string.IsNullOrEmpty(recipientsValue))
            {
                if (recipientsValue.IndexOf(';') >= 0)
                {
                    recipientList.AddRange(recipientsValue.Split(';'));
                }
                else // recipients is a regular string separated by ' '
                {
                    // Without ';' the whole value, spaces included, becomes one entry that is
                    // later handed to MailAddress as a single address.
                    recipientList.Add(recipientsValue);
                }
            }

            return recipientList;
        }

        /// <summary>
        /// Find the Microsoft Outlook executable based on the Microsoft Outlook
        /// version number and the Microsoft Outlook registry info node.
        /// If Microsoft Outlook doesn't exist, no path is returned, setting MS Outlook
        /// not installed. 
        /// We must take into account that we can have several versions installed on the same machine.
        /// In that case we must iterate from the latest version down to the earliest one.
        /// We try to find one of the paths available.
        /// If successful, execution stops as we set the relative path to a valid executable available.
        /// </summary>
        /// <returns>The Microsoft Outlook executable path.</returns>
        private static string FindOutlookPath()
        {
            // Stays empty unless some probed registry value names a directory that exists.
            string outlookPath = string.Empty;

            for (int version = Constants.Version.MSOutlookLatestVersion;
                version >= Constants.Version.MSOutlookEarlyVersion; version--)
            {
                // For a version N the key is built from the Office root key, the segment 'N.0' and
                // the Outlook install key, joined with backslashes by Path.Combine.
                string keyVersion = string.Format("{0}.0", version);
                string outlookRegistryKey = Path.Combine(keyVersion,
                                Constants.StruCadRegistry.MSOutlookInstallRegistryKey);

                // The NoLog variant keeps absent keys for versions that are not installed out of
                // the event log. Its out value replaces outlookPath on every iteration.
                RegistryAccess.GetLocalMachineValueNoLog<string>(Path.Combine(Constants.StruCadRegistry.MSOfficeRootRegistryKey, outlookRegistryKey),
                    Constants.StruCadRegistryValueKey.MSInfoPathValueKey,
                    out outlookPath);

                if (!string.IsNullOrEmpty(outlookPath))
                {
                    if (Directory.Exists(outlookPath))
                    {
                        break;
                    }
                    else
                    {
                        // Clearing the value keeps a path whose directory is missing from being
                        // returned when the remaining, older versions find nothing.
                        outlookPath = string.Empty;
                    }
                }
            }

            return outlookPath;
        }

    }

    #endregion

    #region SystemAppMessage Handling

    /// <summary>
    /// Singleton that turns an error code, resource key or exception into display text, then shows
    /// it in a message box and/or writes it to the event log. mShortOverloadUsed carries a
    /// one-frame offset from a short overload into ShowAndLogError, which clears it again.
    /// </summary>
    public class ErrorHandler
    {
        /// <summary>
        /// The constructor is private, so this instance, created when the type is first used, is
        /// the only one.
        /// </summary>
        private static readonly ErrorHandler mSingleton = new ErrorHandler();
        /// <summary>
        /// Supplied by the owner through WaitCursor. It is disabled before any dialog so the
        /// hourglass does not remain over a modal box.
        /// </summary>
        private TALLENEX.Shared.Utility.WinHourGlass mWaitCursor;
        /// <summary>
        /// 1 while a short overload is in progress, 0 otherwise. It adds one frame to the stack
        /// depth used to name the reporting method in the log.
        /// </summary>
        private int mShortOverloadUsed;

        private ErrorHandler()
        {
        }

        /// <summary>
        /// SQL Server gives this number to errors raised with a message text rather than a
        /// catalogued message id, so ReportError treats that text as a resource key.
        /// </summary>
        private const int GeneralSQLError = 50000;

        /// <summary>
        /// SQL Server's number for a statement that conflicts with a constraint such as a foreign
        /// key.
        /// </summary>
        private const int ReferentialIntegrityError = 547;

        /// <summary>
        /// Gets the singleton instance of this class.
        /// </summary>
        public static ErrorHandler Instance
        {
            get
            {
                return mSingleton;
            }
        }

        /// <summary>
        /// Sets a wait cursor.
        /// </summary>
        public WinHourGlass WaitCursor
        {
            set
            {
                mWaitCursor = value;
            }
        }

        /// <summary>
        /// Report an error using a short overload version. This version does not gather Stacktrace information.
        /// </summary>
        /// <param name="errorCode"> errorCode - error code corresponding the the error message to be displayed. </param>
        /// <param name="errorObject">Object that contains info to compose the error message.</param> 
        /// <param name="errorLevel"> errorLevel - the severity level used in the dialog. </param>
        public void ReportErrorMessageBoxNoLog(ErrorStringHandler.Preset errorCode, object errorObject, ErrorLevel errorLevel)
        {
            // Set before calling ReportError, as in the other short overloads. Because logging is
            // off here, the offset is never used and is simply cleared by ShowAndLogError.
            mShortOverloadUsed = 1;
            this.ReportError(errorCode, errorObject, errorLevel, true, false);
        }

        /// <summary>
        /// Report an error using Preset
        /// </summary>
        /// <param name="errorCode"> errorCode - error code corresponding the the error message to be displayed. </param>
        /// <param name="errorObject">Object that contains info to compose the error message.</param>
        /// <param name="errorLevel"> errorLevel - the severity level used in the dialog. </param>
        /// <param name="bMessageBox"> bMessageBox - indicates whether a user dialog should be displayed. </param>
        /// <param name="bLogError"> bLogError - whether the error should be logged. </param>
        public void ReportError(ErrorStringHandler.Preset errorCode, object errorObject, ErrorLevel errorLevel, bool bMessageBox, bool bLogError)
        {
            string errorString = string.Empty;

            // The preset's resource text acts as a format string, with the object's ToString as
            // {0}. Example: EmailNoServerError with the mail server name puts that name into the
            // text.
            if (errorObject != null)
            {
                string errorMessage = errorObject.ToString();
                errorString = string.Format(ErrorStringHandler.GetPresetString(errorCode), errorMessage);
            }
            else
            {
                // With no object the preset text is used as stored, so any {0} placeholder in it
                // stays literal.
                errorString = ErrorStringHandler.GetPresetString(errorCode);
            }

            ShowAndLogError(errorLevel, bMessageBox, bLogError, errorString);
        }

        /// <summary>
        /// Report an error using a shortOverload version. This version does not gather <see cref="System.Diagnostics.StackTrace">Stacktrace</see> information.
        /// </summary>
        /// <param name="errorMessageKey"> errorCode - error code corresponding the the error message to be displayed. </param>
        /// <param name="errorObject">Object that contains info to compose the error message.</param>
        /// <param name="errorLevel"> errorLevel - the severity level used in the dialog. </param>
        public void ReportErrorMessageBoxNoLog(string errorMessageKey, object errorObject, ErrorLevel errorLevel)
        {
            mShortOverloadUsed = 1;
            // Passes true for the dialog and false for logging, so nothing reaches the event log
            // through this overload.
            this.ReportError(errorMessageKey, errorObject, errorLevel, true, false);
        }

        /// <summary>
        /// Report an error using a shortOverload version. This version does not gather <see cref="System.Diagnostics.StackTrace">Stacktrace</see> information.
        /// </summary>
        /// <param name="errorMessageKey"> errorCode - error code corresponding the the error message to be displayed. </param>
        /// <param name="errorObject">Object that contains info to compose the error message.</param>
        /// <param name="errorLevel"> errorLevel - the severity level used in the dialog. </param>
        public void ReportErrorMessageBoxLog(string errorMessageKey, object errorObject, ErrorLevel errorLevel)
        {
            mShortOverloadUsed = 1;
            // Logs as well as showing. The flag set above makes the log entry name the caller of
            // this method rather than this method.
            this.ReportError(errorMessageKey, errorObject, errorLevel, true, true);
        }

        /// <summary>
        /// Report an error
        /// </summary>
        /// <param name="errorMessageKey"> errorCode - error code corresponding the the error message to be displayed. </param>
        /// <param name="errorObject">Object that contains info to compose the error message.</param>
        /// <param name="errorLevel"> errorLevel - the severity level used in the dialog. </param>
        /// <param name="bMessageBox"> bMessageBox - indicates whether a user dialog should be displayed. </param>
        /// <param name="bLogError"> bLogError - whether the error should be logged. </param>
        public void ReportError(string errorMessageKey, object errorObject, ErrorLevel errorLevel, bool bMessageBox, bool bLogError)
        {
            // errorMessageKey plays three roles. It is compared with an exception's message,
            // looked up as a resource key when prefixing technical details, and used directly as
            // the text or format template for string and null objects.
            string errorString = string.Empty;
            if (errorObject != null)
            {
                if (errorObject is Exception)
                {
                    Exception except = errorObject as Exception;

                    // Each cast yields null unless the object has that type. The branches below
                    // take the first match in the order ACSqlException, BusinessLogicException,
                    // SqlException.
                    SqlException sqlEx = errorObject as SqlException;
                    ACSqlException acSqlEx = errorObject as ACSqlException;
                    BusinessLogicException blEx = errorObject as BusinessLogicException;

                    if (acSqlEx != null)
                    {
                        if (string.IsNullOrEmpty(errorString))
                        {
                            // The exception is an ACSqlException that has the ability to store a localized message
                            // that can be retrieved as a String.
                            errorString = acSqlEx.LocalizedMessage;
                        }

                        // Exceptions that carry a localized message are always shown as warnings,
                        // whatever level the caller passed.
                        errorLevel = ErrorLevel.Warning;
                    }
                    else if (blEx != null)
                    {
                        if (string.IsNullOrEmpty(errorString))
                        {
                            // The exception is a BusinessLogicException that has the ability to store a localized message
                            // that can be retrieved as a String.
                            errorString = blEx.LocalizedMessage;
                        }

                        errorLevel = ErrorLevel.Warning;
                    }
                    else if (sqlEx != null) // The error is a SQL error
                    {
                        // Special handling
                        switch (sqlEx.Number)
                        {
                            // A SQL error number other than these two sets nothing here. It keeps
                            // the caller's level and falls through to the generic text further
                            // down.
                            case ReferentialIntegrityError: // Referential Integrity violation
                                errorLevel = ErrorLevel.Warning;
                                if (string.IsNullOrEmpty(errorString))
                                {
                                    errorString = StruCadSystemStrings.ReferentialIntegrityWarningCaption;
                                }
                                break;
                            case GeneralSQLError:
                                errorLevel = ErrorLevel.Warning;

                                if (string.IsNullOrEmpty(errorString))
                                {
                                    // The first server error's message text is looked up as a
                                    // resource key. When no resource matches, the result is null
                                    // and the generic technical text below takes over.
                                    if (sqlEx.Errors.Count >= 1)
                                    {
                                        errorString = ErrorStringHandler.GetString(sqlEx.Errors[0].Message);
                                    }
                                    else
                                    {
                                        errorString = ErrorStringHandler.GetString(sqlEx.Message);
                                    }
                                }

                                break;
                        }

                    }
                    else if (errorMessageKey == except.Message)
                    {
                        // Only for exceptions outside the three special types: when the caller
                        // passes the exception's own message as the key, the key is not looked up
                        // and the technical caption, message and stack trace are shown instead.
                        errorString = StruCadSystemStrings.TechnicalMessageCaption + " - " + except.Message + Environment.NewLine + except.StackTrace;
                    }

                    // Covers every exception case that has produced no text yet, including
                    // unhandled SQL numbers and localized messages that are empty.
                    if (string.IsNullOrEmpty(errorString))
                    {
                        if (except.InnerException != null && except.InnerException is System.Net.Sockets.SocketException)
                        {
                            // Socket failures show only the outer exception's message, with no
                            // caption or stack trace.
                            errorString = except.Message;
                        }
                        else if (string.IsNullOrEmpty(errorMessageKey))
                        {
                            // Example: no key and the message 'Disk full' give the technical
                            // caption, ' - Disk full', then the stack trace on a new line.
                            errorString = StruCadSystemStrings.TechnicalMessageCaption + " - " + except.Message + Environment.NewLine + except.StackTrace;
                        }
                        else
                        {
                            // The resource text for the key is prefixed with ' : '. If the key has
                            // no resource, GetString returns null, which concatenates as empty, so
                            // the text starts with ' : '.
                            errorString = ErrorStringHandler.GetString(errorMessageKey) + " : " + StruCadSystemStrings.TechnicalMessageCaption + " - " + except.Message + Environment.NewLine + except.StackTrace;
                        }
                    }
                }
                else if (errorObject is string)
                {
                    if (string.IsNullOrEmpty(errorMessageKey))
                    {
                        // A string object with no key is shown exactly as given.
                        errorString = errorObject as string;
                    }
                    else
                    {
                        string messageTemplate = errorMessageKey;

                        string errorMessage = errorObject as string;

                        // The key itself is the template here and is not looked up. Example: key
                        // 'Cannot open {0}' with 'a.dat' gives 'Cannot open a.dat', while key
                        // 'Load failed' gives 'Load failed : a.dat'.
                        if (messageTemplate.IndexOf(@"{0}") >= 0)
                        {
                            errorString = string.Format(errorMessageKey, errorMessage);
                        }
                        else
                        {
                            errorString = messageTemplate + " : " + errorMessage;
                        }
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(errorMessageKey))
                {
                    // With no object, the key text itself is the message. A null object with an
                    // empty key leaves errorString empty.
                    errorString = errorMessageKey;
                }
            }

            // An empty errorString makes ShowAndLogError do nothing. That is also the outcome for
            // objects that are neither exceptions nor strings.
            ShowAndLogError(errorLevel, bMessageBox, bLogError, errorString);
        }

        /// <summary>
        /// Resets the <see cref="Screen#Cursor">cursor</see> to nothing.
        /// </summary>
        private void ResetBusyState()
        {
            // Does nothing while no wait cursor has been supplied through WaitCursor.
            if (mWaitCursor != null)
            {
                mWaitCursor.Enabled = false;
            }
        }

        /// <summary>
        /// Shows the dialog first and logs afterwards, so the log entry is written only once the
        /// user has dismissed the modal box.
        /// </summary>
        private void ShowAndLogError(ErrorLevel errorLevel, bool bMessageBox, bool bLogError, string errorString)
        {
            try
            {
                // Empty text suppresses both the dialog and the log entry, but the finally still
                // clears the overload flag.
                if (!string.IsNullOrEmpty(errorString))
                {
                    if (bMessageBox)
                    {
                        ResetBusyState();

                        MessageBoxIcon icon = MessageBoxIcon.Asterisk;
                        string caption = StruCadSystemStrings.StruCadInformationCaption;

                        // Information and any other level share the information icon and caption.
                        // Every branch replaces the initial values set above.
                        switch (errorLevel)
                        {
                            case ErrorLevel.Error:
                                icon = MessageBoxIcon.Hand;
                                caption = StruCadSystemStrings.ErrorCaption;
                                break;
                            case ErrorLevel.Warning:
                                icon = MessageBoxIcon.Exclamation;
                                caption = StruCadSystemStrings.WarningCaption;
                                break;
                            case ErrorLevel.Information:
                            default:
                                icon = MessageBoxIcon.Asterisk;
                                caption = StruCadSystemStrings.InformationCaption;
                                break;
                        }

                        MessageBox.Show(errorString, caption, MessageBoxButtons.OK, icon);
                    }

                    if (bLogError)
                    {
                        // now log the error
                        StackFrame logFrame = new StackFrame(2 + mShortOverloadUsed); // add 1 if shortOverload
                        // Frame 0 is this method, 1 the ReportError overload and 2 its caller. A
                        // short overload adds one frame so the logged method is still the
                        // reporting code; for example ReportErrorMessageBoxLog sets the flag to 1,
                        // giving StackFrame(3).
                        EventLog.LogError(logFrame, "Error Handler error message with " + errorString + " at " + logFrame.GetMethod().ToString());
                    }
                }
            }
            finally
            {
                // Cleared in finally so a failing dialog or log write cannot leave the offset
                // behind for the next direct ReportError call.
                mShortOverloadUsed = 0;
            }
        }

        /// <summary>
        /// Selects the dialog icon and caption. ReportError's exception branches can replace the
        /// caller's level with Warning.
        /// </summary>
        public enum ErrorLevel
        {
            Error,
            Warning,
            Information
        };

    }

    /// <summary>
    /// Codes for known error states.
    /// All known errors have a corresponding code and appropritate message in the SystemStrings resource file.
    /// New codes should normally be appended before the end of the list to avoid altering the value of prexisting 
    /// codes.
    /// </summary>
    public class ErrorStringHandler
    {
        /// <summary>
        /// GetPresetString uses the member name as the resource key, so each member needs a
        /// resource entry with the same name. Success also serves as the 'not yet classified' value
        /// in SendMessageToServer.
        /// </summary>
        public enum Preset
        {
            Success,

            CannotSaveGridLayoutError,

            CannotLoadGridLayoutError,

            ExcelNotInstalledError,

            UnknownGridOptionsError,

            CannotFindSettingsFileError,

            ReadSettingsFileError,

            ReadSettingsError,

            WorkspaceBinVersionError,

            StruCadStartupError,

            LanguageFileReadError,

            AssemblyMemberError,

            BoltLookupError,

            BoltOwnerError,

            BoltPlyOwnerError,

            CadIOError,

            CompoundMarkError,
 
            CreateEdgeError,
 
            CreateLoopError,

            CurveSegmentError,
 
            FittingOwnerError,

            HoleDepthError,

            HoleFacesError,

            HoleRadiusError,

            MarkRepError,

            WeldOwnerError,

            CreateNewModelDatabaseError,

            RetrieveModuleWithObjectsError,

            RetrieveOptionGroupsWithOptionsError,

            RetrieveLookupsError,

            RetrieveWorkFoldersWithModelsError,

            PathDoesNotExistError,

            InvalidCharacterError,

            RetrieveModelCategoriesError,

            WorkFolderNameExistsError,

            NameExistsError,

            UnknownSqlExceptionError,

            LocalModelAlreadyExistsError,

            DatasetLocalUnavailableError,

            FailedToCreateBaseModelError,

            ModelParModifyError,

            CannotFindFormError,

            SharingLoginNameNotExistError,

            SharingPasswordNotExistError,
            
            SharingPasswordClashError,

            SharingDesignColourNoExistError,

            SharingPutLibPrefixNoExistError,

            NoPermissionError,

            DeleteModelError,

            CannotFixModelError,

            CannotDeleteModelFilesError,

            CannotDeleteModelDatabaseComponentError,

            CannotDeleteWorkfolderError,

            CannotFindCDPathError,

            CannotFindWorkPathError,

            CannotCreateDirectoryError,

            FilesAlreadyExistError,

            CannotRenameModelError,

            DetachModelError,

            AttachModelError,

            FileNotFoundError,

            ModelLaunchCDRomError,

            ModelNameInvalidLaunchError,

            InvalidLanguageDatasetError,

            InvalidSavePathError,

            NoEntitiesInModelError,

            UnknownStruWalkerLoadError,

            CannotMoveModelError,

            CannotCopyModelError,

            BackupDatabaseError,

            CannotFindBackupDatabaseError,

            CannotMakeModelWritableError,
            
            RecoverModelError,

            EmailNoServerError,

            EmailNoMailboxError,

            EmailUnknownError,

            EmailNoServerOrLocalError,

            NoStruMISContractError,

            NoStruMISDatabaseError,

            NoServerError,

            NoAuthenticationError,

            UnzipBaseFoldersError,

            CannotUnZipError,

            RetrieveServersError,

            OptionsUpdateError,

            DatabaseLoginError,
            
            OldDatabaseError,

            StruWalkerFeatureDisabledError,

            RetrieveModelUsersWithChildError,

            RetrieveContactsError,

            CannotFindLocalServerError,

            SynchronizationIntegrityError,

            ModelIntegrityError,

            GraphicsError,

            SectionManagerImportDuplicateRegionError,

            RetrieveSystemUserOptionsError,
            
            RetrieveFileConfigurationsError,

            File,

            NoModelsInFile,
        };

        /// <summary>
        /// Passed to every ResourceManager lookup. A null culture makes ResourceManager use the
        /// current UI culture.
        /// </summary>
        private static CultureInfo mCulture;

        private ErrorStringHandler()
        {
        }

        /// <summary>
        /// Looks in the error strings first, then the system strings, so a key defined in both
        /// resolves to the error text. A key found in neither returns null, because the thrown
        /// exception is caught at once and the null from the second lookup remains; if the first
        /// lookup itself throws, the empty initial value is returned.
        /// </summary>
        public static string GetString(string stringKey)
        {
            string retrievedString = string.Empty;
            try
            {
                retrievedString = StruCadErrorStrings.ResourceManager.GetString(stringKey, mCulture);
                if (retrievedString == null)
                {
                    retrievedString = StruCadSystemStrings.ResourceManager.GetString(stringKey, mCulture);
                    if (retrievedString == null)
                    {
                        throw new Exception();
                    }
                }
            }
            catch (Exception)
            {
            }
            return retrievedString;
        }

        public static string GetPresetString(Preset preset)
        {
            // Example: Preset.FileNotFoundError is looked up under the key 'FileNotFoundError'.
            return GetString(preset.ToString());
        }
    }

    #endregion

    /// <summary>
    /// Process-wide settings held in public static fields, plus readers that fill caller-supplied
    /// arrays from the cad modes and snaps startup files. The instance constructor creates an
    /// object with no state.
    /// </summary>
    public class GlobalOptions
    {
        /// <summary>
        /// Both file names are relative to the global StruCad folder passed to the readers.
        /// </summary>
        public static readonly string CadModesFileName = @"cad3d\\startup\\3DDefaultCadModes.dat";
        public static readonly string SnapsFileName = @"cad3d\\startup\\3DDefaultSnaps.dat";
        /// <summary>
        /// NumberOfSnaps and NumberOfCadModes equal the member counts of Snaps and CadModes.
        /// NumberOfCadModeIntegers leaves out PROFILEPOS, the last member, which is read as a
        /// double instead of into the int array.
        /// </summary>
        public static readonly int NumberOfSnaps = 13;
        public static readonly int NumberOfCadModes = 15;
        public static readonly int NumberOfCadModeIntegers = 14;

        /// <summary>
        /// Public mutable statics shared by the whole process; any code can read or change them
        /// directly.
        /// </summary>
        public static bool DpsCommandExecuted = false;
        public static bool DpsAutoArchive = false;
        public static int NewContactID = 0;
        public static int CurrentUserID = 0;

        public static Color CurrentTextColor = Color.Black;

        public GlobalOptions()
        {
        }

        public static void SetCurrentTextColor(Color color)
        {
            CurrentTextColor = color;
        }

        #region Used in DSTV Export and Import

        /// <summary>
        /// Member order fixes each mode's array index, for example AUTOMARK is index 6. File
        /// keywords must match these names exactly, since the comparison is case-sensitive.
        /// </summary>
        public enum CadModes
        {
            LJVIEW,
            LJFIT,
            LJWIRE,
            LJSOLID,
            AUTOMODJNT,
            AUTOENDTYPE,
            AUTOMARK,
            PUTLIBCONF,
            MODMACMENU,
            LJAUTOFIT,
            AUTOUPDATE,
            NEWVIEWFIT,
            UPDATESOLID,
            BACKUPFREQ,
            PROFILEPOS
        };

        /// <summary>
        /// Member order fixes each snap's array index. File keywords are compared with the
        /// upper-cased names, for example ENDSNAP for EndSnap at index 1.
        /// </summary>
        public enum Snaps
        {
            NearSnap,
            EndSnap,
            IntersectSnap,
            MidSnap,
            PerpendicSnap,
            CentreSnap,
            TangentSnap,
            VertexSnap,
            SintSnap,
            GridSnap,
            OrthoSnap,
            SolidSnap,
            WarnNoSnap
        };

        public static void ReadGlobalCadModesFile(string globalStrucadFolder, int[] globalCadModes, ref double profilePos)
        {
            // Presets a few defaults, then overrides entries named in the file. Entries that are
            // neither preset nor in the file keep whatever the caller's array held. The array
            // needs at least 14 elements, since the highest index written is BACKUPFREQ at 13.
            globalCadModes[(int)GlobalOptions.CadModes.AUTOMODJNT] = 1;
            globalCadModes[(int)GlobalOptions.CadModes.AUTOENDTYPE] = 1;
            globalCadModes[(int)GlobalOptions.CadModes.PUTLIBCONF] = 1;
            globalCadModes[(int)GlobalOptions.CadModes.MODMACMENU] = 1;
            globalCadModes[(int)GlobalOptions.CadModes.NEWVIEWFIT] = 1;
            globalCadModes[(int)GlobalOptions.CadModes.UPDATESOLID] = 2;
            globalCadModes[(int)GlobalOptions.CadModes.BACKUPFREQ] = 1;
            // profilePos gets its default before the file is opened, so it keeps that value when
            // the file is missing or has no PROFILEPOS line.
            profilePos = Constants.ModelManager.MemberProfilePos;

            string fileFullPath = System.IO.Path.Combine(globalStrucadFolder, GlobalOptions.CadModesFileName);

            StreamReader cadModesFile = null;

            try
            {
                // A missing file throws here; the catch logs it and the defaults set above remain.
                cadModesFile = new StreamReader(fileFullPath);
                string curString = null;

                do
                {
                    curString = cadModesFile.ReadLine();
                    // Lines starting with '*' are comments. An empty line makes curString[0]
                    // throw, which ends reading at the catch while keeping the values already
                    // read.
                    if (curString != null && curString[0] != '*')
                    {
                        // remove extra spaces around the 'words and ='
                        string[] retValues = curString.Trim().Split('=');

                        // Example: '%AUTOMARK = 1' is trimmed and split into '%AUTOMARK ' and '
                        // 1'. Only lines with a leading '%' and exactly one '=' qualify.
                        if (retValues.Length == 2 && retValues[0][0] == '%')
                        {
                            // Each '%' becomes a space before trimming, so '%AUTOMARK ' yields the
                            // keyword AUTOMARK.
                            string value = retValues[0].Replace('%', ' ').Trim();
                            int i = -1;
                            for (int j = 0; j < GlobalOptions.NumberOfCadModeIntegers; j++)
                            {
                                GlobalOptions.CadModes snapEnum = (GlobalOptions.CadModes)j;
                                string keyword = snapEnum.ToString();
                                if (value == keyword)
                                {
                                    i = j;
                                    // Setting j to NumberOfCadModes, which is past the loop bound,
                                    // stops the search at the first match.
                                    j = GlobalOptions.NumberOfCadModes;
                                }
                            }

                            if (i > -1)
                            {
                                // Convert.ToInt32 accepts the surrounding spaces, so ' 1' stores 1
                                // at index 6. A non-numeric value throws and ends reading.
                                globalCadModes[i] = Convert.ToInt32(retValues[1]);
                            }
                            else if (value == GlobalOptions.CadModes.PROFILEPOS.ToString())
                            {
                                // Parsed with the invariant culture, so the decimal separator is
                                // always '.', as in '0.5', whatever the machine's regional
                                // settings.
                                profilePos = Convert.ToDouble(retValues[1], System.Globalization.NumberFormatInfo.InvariantInfo);
                            }
                        }
                    }
                } while (curString != null);
            }
            catch (Exception ex)
            {
                // Any failure ends reading at that point and is logged, not rethrown. Callers keep
                // the defaults plus whatever was read before the failure.
                EventLog.LogError(null, ex.Message);
            }
            finally
            {
                if (cadModesFile != null)
                {
                    // Closed whether reading finished or failed.
                    cadModesFile.Close();
                }
            }
        }

        public static void ReadGlobalSnapsFile(string globalStrucadFolder, int[] globalSnaps)
        {
            // Uses the same line format and error handling as the cad modes reader, but reads only
            // integer values and presets only EndSnap and IntersectSnap to 1. globalSnaps needs at
            // least NumberOfSnaps (13) elements.
            globalSnaps[(int)GlobalOptions.Snaps.EndSnap] = 1;
            globalSnaps[(int)GlobalOptions.Snaps.IntersectSnap] = 1;

            string fileFullPath = System.IO.Path.Combine(globalStrucadFolder, GlobalOptions.SnapsFileName);
            StreamReader snapsFile = null;

            try
            {

                snapsFile = new StreamReader(fileFullPath);

                string curString = null;

                do
                {

                    curString = snapsFile.ReadLine();
                    if (curString != null && curString[0] != '*')
                    {
                        // remove extra spaces around the 'words and ='
                        string[] retValues = curString.Trim().Split('=');
                        if (retValues.Length == 2 && retValues[0][0] == '%')
                        {
                            string value = retValues[0].Replace('%', ' ').Trim();
                            int i = -1;
                            for (int j = 0; j < GlobalOptions.NumberOfSnaps; j++)
                            {
                                // Snap names are mixed case, so they are upper-cased before the
                                // comparison. The file keyword is not upper-cased, so '%EndSnap=1'
                                // matches nothing.
                                string keyword = ((GlobalOptions.Snaps)j).ToString().ToUpper();
                                if (value == keyword)
                                {
                                    i = j;
                                    // Pushes j to the bound to stop at the first match.
                                    j = GlobalOptions.NumberOfSnaps;
                                }
                            }

                            if (i > -1)
                            {
                                globalSnaps[i] = Convert.ToInt32(retValues[1]);
                            }
                        }
                    }
                } while (curString != null);
            }
            catch (Exception ex)
            {
                EventLog.LogError(null, ex.Message);
            }
            finally
            {
                if (snapsFile != null)
                {
                    snapsFile.Close();
                }
            }

        }

        #endregion


    }

    #region Language Handling

    /// <summary>
    /// Static holder of the current language. It is read lazily from the registry and the language
    /// config file, and written back to the registry when set. Instances carry no state; the
    /// constructor taking a folder only sets the shared static folder.
    /// </summary>
    public class LanguageCodes
    {
        private static string mStruCadFolder = string.Empty;
        /// <summary>
        /// Treated as not yet loaded while its LanguageName is null.
        /// </summary>
        private static Language mCurrentLanguage;

        private LanguageCodes()
        {
        }

        public LanguageCodes(string struCadFolder)
        {
            mStruCadFolder = struCadFolder;
        }

        public static string StruCadFolder
        {
            set
            {
                mStruCadFolder = value;
            }
        }

        public static Language CurrentLanguage
        {
            get
            {
                if (mCurrentLanguage.LanguageName == null)
                {
                    // The first read loads from the registry and the config file. Later reads
                    // return the cached value once a name is present.
                    mCurrentLanguage = GetCurrentLanguage();
                }

                return mCurrentLanguage;
            }
            set
            {
                // Stores the value in memory, then writes only its prefix to the registry for
                // GetCurrentLanguage to read back. The culture and name are not persisted.
                mCurrentLanguage = value;
                string keyFullPath = Path.Combine(Constants.Version.StruCadCurrentRegistryVersion, Constants.StruCadRegistry.LanguageRegistryKey);

                // Update the registry since the language changed
                RegistryAccess.SetLocalMachineValueLog<string>(keyFullPath,
                                                        Constants.StruCadRegistryValueKey.LanguageDLLValueKey,
                                                        mCurrentLanguage.StruCadPrefix);
            }
        }

        private static Language GetCurrentLanguage()
        {
            // Read registry key to determine the current language

            Language currentLanguage = new Language();
            // The prefix starts as the default, is replaced by the registry value when that can be
            // read, is trimmed, and is reset to the default if that leaves it empty. Example: '
            // ENG ' becomes 'ENG', and a value of only spaces falls back to the default.
            currentLanguage.StruCadPrefix = Constants.MiscStruCad.DefaultLanguagePrefix;
            string prefixFromRegistry = string.Empty;

            string keyFullPath = Path.Combine(Constants.Version.StruCadCurrentRegistryVersion, Constants.StruCadRegistry.LanguageRegistryKey);
            if (RegistryAccess.GetLocalMachineValueLog<string>(keyFullPath, Constants.StruCadRegistryValueKey.LanguageDLLValueKey, out prefixFromRegistry))
            {
                currentLanguage.StruCadPrefix = prefixFromRegistry;
            }

            if (!string.IsNullOrEmpty(currentLanguage.StruCadPrefix))
            {
                currentLanguage.StruCadPrefix = currentLanguage.StruCadPrefix.Trim();
            }

            if (string.IsNullOrEmpty(currentLanguage.StruCadPrefix))
            {
                currentLanguage.StruCadPrefix = Constants.MiscStruCad.DefaultLanguagePrefix;
            }

            // The config is read from Constants.Directories.StruCadPath. A missing or malformed
            // file makes GetAllLanguages throw, and the exception passes out of this method.
            List<Language> languages = GetAllLanguages(Path.Combine(Constants.Directories.StruCadPath, Constants.Files.LanguageConfigFile));

            // Now find the culture info for the current language
            if (languages.Count > 0)
            {
                foreach (Language language in languages)
                {
                    // Compared case-insensitively through ToUpper. The first matching entry
                    // supplies the culture and name; without a match only the prefix is set.
                    if (language.StruCadPrefix.ToUpper() == currentLanguage.StruCadPrefix.ToUpper())
                    {
                        // Found a match
                        currentLanguage.NetCulture = language.NetCulture;
                        currentLanguage.LanguageName = language.LanguageName;
                        break;
                    }
                }
            }
            else
            {
                // An empty language list stops here with an exception, whereas an unmatched prefix
                // does not.
                throw new Exception("Unable to find any language entries in the language config file");
            }
            return currentLanguage;
        }

        /// <summary>
        /// Each non-blank line not starting with '*' holds 'name, prefix, culture'. Example:
        /// 'English, ENG, en-GB' gives name English, prefix ENG and culture en-GB. A line with
        /// fewer than three fields throws IndexOutOfRangeException, which the catch rethrows
        /// unchanged; fields after the third are ignored.
        /// </summary>
        public static List<Language> GetAllLanguages(string languageConfigFilePath)
        {
            StreamReader languageConfigFile = null;

            List<Language> languages = new List<Language>();
            try
            {
                languageConfigFile = File.OpenText(languageConfigFilePath);
                string dataLine = languageConfigFile.ReadLine();
                while (dataLine != null)
                {
                    dataLine = dataLine.Trim();
                    if (dataLine != string.Empty && dataLine[0] != '*')
                    {
                        string[] dataSplit = dataLine.Split(',');

                        Language language = new Language();
                        language.LanguageName = dataSplit[0].Trim();
                        language.StruCadPrefix = dataSplit[1].Trim();
                        language.NetCulture = dataSplit[2].Trim();

                        languages.Add(language);
                    }
                    dataLine = languageConfigFile.ReadLine();
                }
                languageConfigFile.Close();

            }
            catch
            {
                throw;
            }
            finally
            {
                // Close runs again here after the normal path; closing an already closed
                // StreamReader has no further effect.
                if (languageConfigFile != null)
                {
                    languageConfigFile.Close();
                }
            }

            return languages;
        }

    }

    /// <summary>
    /// Loads the datasets listed for the current language from config\langdsets.cfg under the
    /// StruCad folder, then marks which are installed by probing the data_ and par_ folders.
    /// LoadLanguageDatasets must run first, because LoadInstalledDatasets works only on the list
    /// that call built.
    /// </summary>
    public class LanguageDataSets
    {
        /// <summary>
        /// All four are relative to the StruCad folder. A dataset with code C counts as installed
        /// when data_C\bolttype.dat and the directory par_C both exist.
        /// </summary>
        private static readonly string DataSetLocation = @"config\langdsets.cfg";
        private static readonly string DataSetDirectory = "data_";
        private static readonly string DataSetInstalledCheckFile = "bolttype.dat";
        private static readonly string DataSetParDirectory = "par_";

        /// <summary>
        /// Rebuilt by LoadLanguageDatasets, which clears it before reading.
        /// </summary>
        private List<LanguageDataSet> mDataSets = new List<LanguageDataSet>();

        /// <summary>
        /// After loading, holds the code of the last block read from the config. That equals the
        /// current language when loading succeeded.
        /// </summary>
        private string mLanguageCode = string.Empty;

        private string mStruCadFolder = string.Empty;

        public LanguageDataSets()
        {
        }

        public LanguageDataSets(string struCadFolder)
        {
            mStruCadFolder = struCadFolder;
            // Keeps the static folder in LanguageCodes in step with this instance.
            LanguageCodes.StruCadFolder = struCadFolder;
        }

        public string LanguageCode
        {
            get
            {
                return mLanguageCode;
            }

            set
            {
                mLanguageCode = value;
            }
        }

        public List<LanguageDataSet> DataSets
        {
            get
            {
                return mDataSets;
            }

            set
            {
                mDataSets = value;
            }
        }

        public List<LanguageDataSet> InstalledDataSets
        {
            get
            {
                // First prepare dataset table
                List<LanguageDataSet> installed = new List<LanguageDataSet>();
                foreach (LanguageDataSet dataSet in mDataSets)
                {
                    if (dataSet.Installed)
                    {
                        installed.Add(dataSet);
                    }
                }
                return installed;
            }
        }

        public string StruCadFolder
        {
            get
            {
                return mStruCadFolder;
            }
            set
            {
                mStruCadFolder = value;
                LanguageCodes.StruCadFolder = value;


            }
        }

        public void AddDataSet(string name, string code, bool bInstalled)
        {
            LanguageDataSet dataSet = new LanguageDataSet();

            dataSet.Name = name;
            dataSet.Code = code;
            dataSet.Installed = bInstalled;

            mDataSets.Add(dataSet);
        }

        public string FindDataSetCode(string name)
        {
            // Returns the code of the first dataset whose name matches exactly and
            // case-sensitively, or an empty string when none matches.
            foreach (LanguageDataSet dataSet in mDataSets)
            {
                if (dataSet.Name == name)
                {
                    return dataSet.Code;
                }
            }

            return string.Empty;
        }

        public void DataSetInstalled(string code, bool bInstalled)
        {
            // Updates only the first dataset with the code; a code not in the list is ignored.
            foreach (LanguageDataSet dataSet in mDataSets)
            {
                if (dataSet.Code == code)
                {
                    dataSet.Installed = bInstalled;
                    return;
                }
            }
        }

        public bool LoadLanguageDatasets()
        {
            // True only when the block for the current language prefix is found and read in full.
            // An empty folder or missing file returns false without touching mDataSets. Any
            // exception, including one from LanguageCodes.CurrentLanguage or a non-numeric count,
            // also gives false.
            bool bResult = false;

            if (mStruCadFolder != string.Empty)
            {
                string datasetPath = System.IO.Path.Combine(mStruCadFolder, DataSetLocation);
                if (File.Exists(datasetPath))
                {
                    try
                    {
                        using (StreamReader reader = new StreamReader(datasetPath))
                        {
                            mDataSets.Clear();
                            string languageCode = LanguageCodes.CurrentLanguage.StruCadPrefix.ToUpper();
                            bool bLanguageCodeMatched = false;

                            // Reads block after block until one's code matches. ReadLDataset
                            // stores entries only for the matching block, so earlier blocks are
                            // skipped and later ones are never read.
                            while (!bLanguageCodeMatched && ReadLDataset(reader, languageCode))
                            {
                                // Case-insensitive, since both sides are upper-cased.
                                bLanguageCodeMatched = (languageCode == mLanguageCode.ToUpper());
                            }
                            bResult = bLanguageCodeMatched;
                        }
                    }
                    catch (Exception)
                    {
                        bResult = false;
                    }
                }
            }
            return bResult;
        }

        public bool LoadInstalledDatasets()
        {
            bool bResult = false;

            // Setting Installed on the items during the loop does not change the list, so the
            // enumeration continues normally.
            foreach (LanguageDataSet dataset in mDataSets)
            {
                bool bInstalled = false;
                // Installed needs both the check file and the par folder, and either one missing
                // leaves it false. Example: code M checks data_M\bolttype.dat and the folder
                // par_M.
                if (File.Exists(System.IO.Path.Combine(mStruCadFolder, DataSetDirectory + dataset.Code + "\\" + DataSetInstalledCheckFile)) == true)
                {
                    bInstalled = Directory.Exists(System.IO.Path.Combine(mStruCadFolder, DataSetParDirectory + dataset.Code));
                }
                // Looks the entry up again by code, so when two entries share a code the later
                // result is written to the first of them.
                DataSetInstalled(dataset.Code, bInstalled);
                // Ends true when at least one dataset is installed; an empty list gives false.
                bResult |= bInstalled;
            }

            return bResult;
        }

        private bool ReadLDataset(StreamReader reader, string languageCode)
        {
            string line = string.Empty;

            if ((line = reader.ReadLine()) == null)
            {
                return false;
            }

            // Stored even when the block is not the one wanted, so mLanguageCode always reflects
            // the latest block read.
            mLanguageCode = line;

            if ((line = reader.ReadLine()) == null)
            {
                return false;
            }

            int nCount = int.Parse(line);

            bool bStore = (languageCode.ToUpper() == mLanguageCode.ToUpper());

            for (int i = 0; i < nCount; ++i)
            {
                if ((line = reader.ReadLine()) == null)
                {
                    return false;
                }

                int nIndex;
                if ((nIndex = line.IndexOf(',')) == -1)
                {
                    return false;
                }

                // Splits at the first comma only, so 'a,b,c' gives the name 'a' and the code
                // 'b,c'; neither part is trimmed.
                string name = line.Substring(0, nIndex);
                string code = line.Substring(nIndex + 1, (line.Length - nIndex - 1));

                // Blocks that do not match are still read line by line, so the reader stops at the
                // next block's code line.
                if (bStore == true)
                {
                    AddDataSet(name, code, false);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Plain holder for one dataset's display name, code and installed flag. FittingsFolders starts
    /// as an empty list.
    /// </summary>
    public class LanguageDataSet
    {
        private string mName = string.Empty;
        private string mCode = string.Empty;
        private bool mbInstalled;

        private List<string> mFittingsFolders = new List<string>();

        public List<string> FittingsFolders
        {
            get
            {
                return mFittingsFolders;
            }
            set
            {
                mFittingsFolders = value;
            }
        }

        public bool Installed
        {
            get
            {
                return mbInstalled;
            }
            set
            {
                mbInstalled = value;
            }
        }

        public string Name
        {
            get
            {
                return mName;
            }
            set
            {
                mName = value;
            }
        }

        public string Code
        {
            get
            {
                return mCode;
            }
            set
            {
                mCode = value;
            }
        }
    }

    #endregion

    #region Localization

    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// The constructor text is a resource key. CategoryAttribute passes it to
        /// GetLocalizedString the first time Category is read and shows a non-null result as the
        /// category.
        /// </summary>
        public LocalizedCategoryAttribute(string text)
            : base(text)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return SystemStringHandler.GetString(value);
        }
    }

    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private bool mLocalized;

        /// <summary>
        /// Takes a resource key, which is replaced by its translation the first time Description is
        /// read.
        /// </summary>
        public LocalizedDescriptionAttribute(string text)
            : base(text)
        {
        }

        public override string Description
        {
            get
            {
                // The flag prevents a second lookup, which would treat the already translated text
                // as a key.
                if (!mLocalized)
                {
                    mLocalized = true;
                    DescriptionValue = SystemStringHandler.GetString(DescriptionValue);
                }
                return base.Description;
            }
        }
    }
#endregion

    #region Display State

    /// <summary>
    /// Label, drawing colour and visibility for one display category.
    /// </summary>
    public class DisplayState
    {
        private string mLabel = string.Empty;
        private Color mColor = Color.White;
        private bool mVisible = true;
    
        public DisplayState(string label, Color color, bool visible)
        {
            mLabel = label;
            mColor = color;
            mVisible = visible;
        }

        public DisplayState(SystemStringHandler.Preset preset, Color color)
        {
            // The label is the resource text for the preset; visibility keeps its initial value of
            // true.
            mLabel = SystemStringHandler.GetPresetString(preset);
            mColor = color;
        }

        public Color DrawingColor
        {
            get
            {
                return mColor;
            }
            set
            {
                mColor = value;
            }
        }

        public string Label
        {
            get
            {
                return mLabel;
            }
            set
            {
                mLabel = value;
            }
        }

        public bool Visible
        {
            get
            {
                return mVisible;
            }
            set
            {
                mVisible = value;
            }
        }
    }

    #endregion

    #endregion


    /// <summary>
    /// Event data naming which common button was pressed. The Cancel initializer is always replaced
    /// by the constructor argument.
    /// </summary>
    public class CommonButtonEventArgs : EventArgs
    {
        private Constants.ModelManager.CommonButtonPresses mButtonPressed = Constants.ModelManager.CommonButtonPresses.Cancel;

        public CommonButtonEventArgs(Constants.ModelManager.CommonButtonPresses buttonPressed)
        {
            mButtonPressed = buttonPressed; 
        }

        public Constants.ModelManager.CommonButtonPresses ButtonPressed
        {
            get
            {
                return mButtonPressed;
            }
            set
            {
                mButtonPressed = value;
            }
        }
    }
}
