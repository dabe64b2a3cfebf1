/*
 * Turns logging on, writes entries to a new log file, then reads the file back to check how
 * entries are written and that reporting filters them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TALLENEX.Shared.Utility;
using Xunit;

namespace TALLENEX.Tests.Utility
{
    public class EventLogTests
    {
        [Fact]
        public void EntriesAreWrittenToTheLogFile()
        {
            // The log goes into a random subfolder, which is removed with the file at the end.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "session.log");
            try
            {
                EventLog.EnableLogging = true;
                EventLog.Reporting = false;
                Assert.True(EventLog.SetNewLogFile(path, true));

                // Written while Reporting is off, and still found in the file; the CR LF in the
                // text is gone, which gives "Modelnot found".
                EventLog.LogWarning(null, "Model\r\nnot found");
                EventLog.LogInfo(null, "not reported");
                EventLog.Reporting = true;
                // The arguments are formatted into the text, so the entry reads "12 parts".
                EventLog.LogInfo(null, "{0} parts", 12);
                EventLog.Close();

                IList<string> entries;
                Assert.True(EventLog.ReadLogFile(path, out entries));
                Assert.Contains(entries, e => e.EndsWith("\t[WARNING]\tModelnot found"));
                Assert.Contains(entries, e => e.EndsWith("\t[INFO]\t12 parts"));
                Assert.DoesNotContain(entries, e => e.Contains("not reported"));
            }
            finally
            {
                // EventLog is static, so its settings are reset here for the tests that follow.
                EventLog.Close();
                EventLog.Reporting = false;
                EventLog.EnableLogging = false;
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }
    }
}
