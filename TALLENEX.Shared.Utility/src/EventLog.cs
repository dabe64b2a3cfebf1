/*
 * Provides process-wide static logging to text files: a main log written only while EnableLogging
 * is true, and a fallback application log used while it is false. SetNewLogFile opens the main
 * writer and raises EventLogChangedEvent; AutoLogPath does the same with a time-stamped name, and
 * Close releases the writer. Log does the writing for LogInfo, LogWarning and LogError, stripping
 * control characters and writing tab-separated lines, and LogInfo writes only when Reporting is
 * on. Write failures inside Log are swallowed, and ReadLogFile returns the lines of a log file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Globalization;

namespace TALLENEX.Shared.Utility
{
	public sealed class EventLog
	{
		static string mLogFilePath = null;
        static string mDirectoryPath = null;
		/// <summary>
		/// Main log writer. It is null when no log file is open, and then Log writes nothing even
		/// with logging enabled.
		/// </summary>
		static StreamWriter mStreamWriter = null;
        /// <summary>
        /// Fallback writer, used by Log only while EnableLogging is false; it is set by
        /// StartAppLogging.
        /// </summary>
        static StreamWriter mAppStreamWriter = null;
		static bool mbLogging = false;
		static bool mbVerbose = false;
		static bool mbReporting = false;
        /// <summary>
        /// Written into the second field of verbose entries.
        /// </summary>
        static int mUserIdentity = 0;

        /// <summary>
        /// Field counts of a logged line: verbose entries carry six tab-separated fields (time,
        /// user identity, category, sender, message, calling method), plain ones carry three (time,
        /// category, message).
        /// </summary>
        public static readonly int VerboseEventPartLength = 6;
		public static readonly int EventPartLength = 3;

        private EventLog()
        {
            Debug.Assert(false, "This is a singleton and should never be constructed.");
        }

        public enum EventLogType
        {
            ERROR,
            WARNING,
            INFO
        };

        public static bool EnableLogging
		{
			get
			{
				return mbLogging;
			}
			set
			{
				EventLog.mbLogging = value;
			}
		}
		public static bool Verbose
		{
			get
			{
				return EventLog.mbVerbose;
			}
			set
			{
				EventLog.mbVerbose = value;
			}
		}
        public static int UserIdentity
        {
            get
            {
                return EventLog.mUserIdentity;
            }
            set
            {
                EventLog.mUserIdentity = value;
            }
        }
		public static bool Reporting
		{
			get
			{
				return EventLog.mbReporting;
			}
			set
			{
				EventLog.mbReporting = value;
			}
		}

        public static string AutoLogPath
        {
            get
            {
                return EventLog.mDirectoryPath;
            }
            set
            {
                // The setter does nothing while EnableLogging is false, so it must be set after
                // logging is enabled. Null closes the current log. Any other value opens a new
                // file named by GetNewFilename in that folder, and the folder is recorded only if
                // opening succeeded.
                if (EventLog.mbLogging)
                {
                    if (value == null)
                    {
                        EventLog.Close();
                        EventLog.mDirectoryPath = null;
                    }
                    else
                    {
                        string file = Path.Combine(value, EventLog.GetNewFilename());
                        if (EventLog.SetNewLogFile(file, true))
                            EventLog.mDirectoryPath = value;
                    }
                }
            }
        }

		public static void StartAppLogging(string logFile)
		{
            try
            {
                // Creating the file and closing it at once empties any earlier content, so the
                // append writer starts on an empty file. Any failure leaves the writer null, and
                // later fallback writes are then skipped.
                using (StreamWriter sw = File.CreateText(logFile))
                    sw.Close();
                EventLog.mAppStreamWriter = File.AppendText(logFile);
            }
			catch
			{
				EventLog.mAppStreamWriter = null;
			}
		}

		public static void StopAppLogging()
		{
			if (EventLog.mAppStreamWriter != null)
			{
				EventLog.mAppStreamWriter.Close();
				EventLog.mAppStreamWriter = null;
			}
		}
        
        private static string GetNewFilename()
        {
            DateTime now = DateTime.Now;
            string user = WindowsIdentity.GetCurrent().Name.ToString();
            // The time parts are not zero-padded, so 9:05:07 gives "9h5m7.log"; the Windows
            // identity name comes first.
            return user + " " + now.ToString("dd M yy", DateTimeFormatInfo.InvariantInfo) + " " +
                now.Hour.ToString() + "h" + now.Minute.ToString() + "m" +
                now.Second.ToString() + ".log";
        }

		public static void Close()
		{
			EventLog.mLogFilePath = null;

			if (EventLog.mStreamWriter != null)
			{
                EventLog.mStreamWriter.Close();
                EventLog.mStreamWriter = null;
            }
		}

		/// <summary>
        /// Reads the log file into a list of entries. Each entry consists of at least two parts.
        /// Depending on the setting of Verbose, each entry consists of six parts, se EventPartLength and
        /// VerboseEventPartLength.
        /// </summary>
        public static bool ReadLogFile(string logFile, out IList<string> logEntries)
        {
            bool success = true;
            logEntries = new List<string>();
            try
            {
                using (StreamReader logFileReader = File.OpenText(logFile))
                {
                    // Reads until Peek reports the end of the stream. On any failure the method
                    // returns false, and logEntries keeps the lines read before the failure.
                    while (logFileReader.Peek() >= 0)
                        logEntries.Add(logFileReader.ReadLine());
                    logFileReader.Close();
                }
            }
            catch (Exception e)
            {
                success = false;
                string errmsg = string.Format("Failure to read from log file {0} with {1}",logFile,e.Message);
            }
            return success;
        }

		/// <summary>
        /// Note - we now create the log file in SetNewLogFile - we've had problems with the
        /// log file disappearing and EventLog causing exceptions when trying to report it gone.
        /// This should stop this.
        /// </summary>
		public static bool SetNewLogFile(string logFile, bool bOverwrite)
		{
            Debug.Assert(logFile != null, "need a path to a log file");
            try
            {
                string folderPath = Path.GetDirectoryName(logFile);
                if (!Directory.Exists(folderPath))
                    Directory.CreateDirectory(folderPath);

                // Closes the previous log first. It then creates or truncates the file when the
                // file is absent or bOverwrite is set, and otherwise opens it for append so
                // existing entries stay. Either way a file exists on disk before the long-lived
                // append writer is opened.
                if (Directory.Exists(folderPath))
                {
                    // Start by closing any existing log
                    EventLog.Close();

                    // Second, create the log file
                    if (!File.Exists(logFile) | bOverwrite)
                        using (StreamWriter sw = File.CreateText(logFile))
                        {
                            sw.Close();
                            EventLog.mLogFilePath = logFile;
                        }
                    else
                        using (StreamWriter sw = File.AppendText(logFile))  // using AppendText solves problem of log file disappearing
                        {
                            sw.Close();
                            EventLog.mLogFilePath = logFile;
                        }

                    EventLog.mStreamWriter = File.AppendText(mLogFilePath);
                    // Removes the underlying stream from finalization, so the garbage collector
                    // does not finalize it while the static writer holds it.
                    GC.SuppressFinalize(EventLog.mStreamWriter.BaseStream);
                    // Subscribers receive the new file path. An exception thrown by a handler is
                    // caught below and makes the method return false.
                    if (EventLogChangedEvent != null)
                        EventLogChangedEvent(mLogFilePath);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
		}

		public static event EventLogChangeDelegate EventLogChangedEvent;

        public static void Log(object sender, string category, string message)
		{
            if (EventLog.mbLogging)
            {
                if (EventLog.mStreamWriter != null)
                {
                    try
                    {
                        // Frame 2 is two calls up from Log. When Log is reached through
                        // LogWarning, LogError or LogInfo, that frame is the method that called
                        // the wrapper, and its name goes into the verbose entry.
                        StackFrame stack = new StackFrame(2);
                        // Writes from several threads are serialised here; the fallback branch
                        // below takes no lock.
                        lock (typeof(EventLog))
                        {
                            // strip line breaks
                            message = message.Replace("\n", string.Empty);
                            message = message.Replace("\r", string.Empty);
                            // Removing tabs keeps the tab-separated field layout intact for
                            // readers that split on tabs.
                            message = message.Replace("\t", string.Empty);

                            string senderString = string.Empty;
                            if (sender != null)
                                senderString = sender.ToString().Replace(Environment.NewLine, string.Empty);

                            // The six-field verbose layout needs both Verbose and a non-null
                            // sender; otherwise the three-field form is written.
                            if (EventLog.mbVerbose && (sender != null))
                                EventLog.mStreamWriter.WriteLine("{0}\t{1}\t[{2}]\t{3}\t{4}\t{5}",
                                    DateTime.Now.ToString(), EventLog.mUserIdentity.ToString(), category, senderString, message, stack.GetMethod().ToString());
                            else
                                EventLog.mStreamWriter.WriteLine("{0}\t[{1}]\t{2}",
                                    DateTime.Now.ToString(), category, message);
                            // Flushing after each entry keeps the file current even if the process
                            // ends without Close.
                            EventLog.mStreamWriter.Flush();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                // Fallback while main logging is off: it writes the time of day only, with no
                // sender and no stripping of control characters.
                if (EventLog.mAppStreamWriter != null)
                {
                    try
                    {
                        EventLog.mAppStreamWriter.WriteLine("{0}\t[{1}]\t{2}",
                            DateTime.Now.ToLongTimeString().ToString(), category, message);
                        EventLog.mAppStreamWriter.Flush();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
		}

		public static void LogLineBreak()
		{
            if (EventLog.mbLogging)
            {
                if (EventLog.mStreamWriter != null)
                {
                    try
                    {
                        lock (typeof(EventLog))
                        {
                            EventLog.mStreamWriter.WriteLine();
                            EventLog.mStreamWriter.Flush();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
		}

		public static void LogInfo(object sender, string message, params object[] args)
		{
			// Info entries need Reporting on as well as an open writer. The arguments are
			// formatted with string.Format before Log is called.
			if (EventLog.mbReporting)
				Log(sender, EventLogType.INFO.ToString(), string.Format(message, args));
		}
        
        public static void LogInfo(object sender, String message)
        {
            if (EventLog.mbReporting)
                Log(sender, EventLogType.INFO.ToString(), message);
        }

		public static void LogWarning(object sender, string message)
		{
			// Warnings and errors ignore Reporting and depend only on the writer state checked in
			// Log.
			Log(sender, EventLogType.WARNING.ToString(), message);
		}

		public static void LogError(object sender, string message)
		{
			Log(sender, EventLogType.ERROR.ToString(), message);
            // Also sent to the debugger output, whether or not any log file is open.
            System.Diagnostics.Debug.WriteLine(message);
        }
	}
}
