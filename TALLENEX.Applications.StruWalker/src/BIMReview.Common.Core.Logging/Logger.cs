using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace BIMReview.Common.Core.Logging
{
    public enum LogMessageType
    {
        Debug,
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// The least important kind of message that is still passed on.
    /// </summary>
    public enum LogDetailLevel
    {
        Debug,
        Information,
        Warning,
        Error
    }

    public interface ILogger
    {
        void LogMessage(string message, LogMessageType messageType);
    }

    /// <summary>
    /// Appends each message as a time-stamped line to a text file.
    /// </summary>
    public class TextFileLogger : ILogger
    {
        private readonly string mFileName;

        public TextFileLogger(string fileName)
        {
            mFileName = fileName;
        }

        public void LogMessage(string message, LogMessageType messageType)
        {
            if (!Logger.Instance.Passes(messageType))
            {
                return;
            }
            File.AppendAllText(mFileName, string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss} {1}: {2}{3}",
                DateTime.Now, messageType, message, Environment.NewLine));
        }
    }

    /// <summary>
    /// The one logger of the program: it holds the detail level and the loggers that messages
    /// go to.
    /// </summary>
    public sealed class Logger
    {
        private readonly List<ILogger> mObservers = new List<ILogger>();
        private LogDetailLevel mLevel = LogDetailLevel.Information;

        public static Logger Instance { get; } = new Logger();

        private Logger()
        {
        }

        public void SetLoggingLevel(LogDetailLevel level)
        {
            mLevel = level;
        }

        public void RegisterObserver(ILogger observer)
        {
            if (!mObservers.Contains(observer))
            {
                mObservers.Add(observer);
            }
        }

        public void UnregisterObserver(ILogger observer)
        {
            mObservers.Remove(observer);
        }

        internal bool Passes(LogMessageType messageType)
        {
            return (int)messageType >= (int)mLevel;
        }
    }
}
