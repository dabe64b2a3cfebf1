/*
 * Prints a PDF by starting the reader executable registered under the Windows App Paths key as
 * AcroRd32.exe, hidden and in silent print mode, on the printer picked in a Windows Forms print
 * dialog. The constructor looks up the reader path once. PrintPDF shows the dialog only until it
 * has been confirmed, and PrintPDFWithDialog clears that flag first. It then reads the chosen
 * printer's driver and port from WMI Win32_Printer and passes them on the command line.
 */
using System;
using System.Linq;

using Microsoft.Win32;

using System.Diagnostics;
using System.Management;
using System.Windows.Forms;

namespace TALLENEX.Applications.StruWalker.Controls.Printing
{
    /// <summary>
    /// Class printing PDF files by using Adobe Reader and providing a real print dialog on Windows 7.
    /// </summary>
    public class PDFPrinter
    {
        private PrintDialog printdialog;
        private bool printdialogshown;

        private string adobepath;
        private bool adobeavailable;

        public PDFPrinter()
        {
            printdialog = new PrintDialog();
            try
            {
                // If any subkey is missing, OpenSubKey returns null and the next call throws; the
                // catch then marks the reader unavailable.
                RegistryKey regkey = Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Microsoft").OpenSubKey("Windows").OpenSubKey("CurrentVersion").OpenSubKey("App Paths").OpenSubKey("AcroRd32.exe");
                object adobepathobj = regkey.GetValue("");
                adobepath = adobepathobj.ToString();
                // An empty default value also counts as unavailable.
                if (adobepath != string.Empty)
                {
                    adobeavailable = true;
                }
                else
                {
                    adobeavailable = false;
                }
            }
            catch
            {
                adobeavailable = false;
            }
        }

        ~PDFPrinter()
        {
            printdialog.Dispose();
            printdialog = null;
            adobepath = string.Empty;
        }

        public void PrintPDFWithDialog(string filepath)
        {
            // Clearing the flag makes PrintPDF show the dialog again.
            printdialogshown = false;
            PrintPDF(filepath);
        }

        public void PrintPDF(string filepath)
        {
            // get the print dialog only once!
            if (!printdialogshown)
            {
                // Cancel returns before any printer query and leaves the flag false, so the next
                // PrintPDF call asks again.
                if (printdialog.ShowDialog() == DialogResult.Cancel)
                {
                    return;
                }
                printdialogshown = true;
            }

            string drivername = string.Empty;
            string portname = string.Empty;

            // query all printers for drivername and portname
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * from Win32_Printer");
            ManagementObjectCollection collection = searcher.Get();
            if (collection.Count > 0)
            {
                foreach (ManagementObject printer in collection)
                {
                    // Only a printer whose name equals the dialog's choice is used; if none
                    // matches, nothing is printed.
                    if (printer.Properties["Name"].Value.ToString() == printdialog.PrinterSettings.PrinterName)
                    {
                        drivername = printer.Properties["DriverName"].Value.ToString();
                        portname = printer.Properties["PortName"].Value.ToString();

                        // The reader check runs only after a match, so the WMI query happens even
                        // without a reader.
                        if (!adobeavailable)
                        {
                            return;
                        }
                        Process p = new Process();
                        p.StartInfo.CreateNoWindow = true;
                        p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        p.StartInfo.FileName = adobepath;
                        // Backslashes become forward slashes; /t is followed by the printer,
                        // driver and port names, each quoted.
                        p.StartInfo.Arguments = "/h /s /t \"" + filepath.Replace("\\", "/") + "\" \"" + printdialog.PrinterSettings.PrinterName
                            + "\" \"" + drivername + "\" \"" + portname + "\"";
                        p.Start();
                        // After at most 5000 ms, Kill ends the process; the empty catch absorbs
                        // the exception thrown when it has already exited.
                        p.WaitForExit(5000);

                        try
                        {
                            p.Kill();
                        }
                        catch
                        {
                        }
                        p = null;
                        return;
                    }
                }
            }
        }
    }
}
