using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Controls.BaseControls;
using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Graphics3D;
using static TALLENEX.Shared.Graphics3D.Render;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;
using TALLENEX.Applications.StruWalker.Controls.Forms;
using TALLENEX.Applications.StruWalker.Controls.Properties;
using TALLENEX.Applications.StruWalker.Core.Properties;
using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Applications.StruWalker.Controls.ViewPoints;
using Infragistics.Win.Layout;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinSchedule;
using Infragistics.Win.UltraWinTree;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public partial class StruWalkerControl : BaseControl, IUnitsProvider
    {
        /// <summary>
        /// Loads a MBS.xml file into StruWalker
        /// </summary>
        /// <param name="fileName">The file name of the MBS.xml file to load.</param>
        /// <param name="importToExistingDocument">Whether the file should be imported into an existing document (true) or create a new StruWalker document (false).</param>
        /// <param name="waitUntilFinished">Whether to wait until the model has finished loading before exiting this method (synchronous or asynchronous loading).</param>
        /// <param name="useAlternateImportHandling">Whether or not to let the control handle the loading of the file.</param>
        public void LoadDocumentFromMbsXml(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            // Loading is skipped silently if no 3D view can be created.
            if (CreateView3DControl())
            {
                MbsXmlImport mbsXmlImport = new MbsXmlImport(importToExistingDocument, useAlternateImportHandling);
                // Handlers must be attached before the read starts, so that progress and
                // completion events from the worker are not missed.
                PrepareAsynchronousModelLoad(mbsXmlImport);
                mbsXmlImport.AsynchronousReadMbsXmlFile(fileName);
                // When waiting, this call blocks until the worker ends. Completion is still
                // reported through ModelImport_RunWorkerCompleted.
                if (waitUntilFinished)
                    WaitUntilThreadIsFinished(mbsXmlImport);
            }
        }

        /// <summary>
        /// Loads the MBS.xml text into StruWalker
        /// </summary>
        /// <param name="textXml">The text representation of a MBS.xml file.</param>
        /// <param name="importToExistingDocument">Whether the file should be imported into an existing document (true) or create a new StruWalker document (false).</param>
        /// <param name="waitUntilFinished">Whether to wait until the model has finished loading before exiting this method (synchronous or asynchronous loading).</param>
        /// <param name="useAlternateImportHandling">Whether or not to let the control handle the loading of the file.</param>
        public void LoadDocumentFromMbsTextXml(string textXml, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                MbsXmlImport mbsXmlImport = new MbsXmlImport(importToExistingDocument, useAlternateImportHandling);
                PrepareAsynchronousModelLoad(mbsXmlImport);
                mbsXmlImport.AsynchronousReadMbsTextXml(textXml);
                if (waitUntilFinished)
                    WaitUntilThreadIsFinished(mbsXmlImport);
            }
        }

        /// <summary>
        /// Loads content within a MemoryStream into StruWalker
        /// </summary>
        /// <param name="stream">A memory stream that contains the MBS.xml data to load into the control (this is 
        /// only for specific applications and will always be depreciated in future versions).</param>
        /// <param name="importToExistingDocument">Whether the file should be imported into an existing document (true) or create a new StruWalker document (false).</param>
        /// <param name="waitUntilFinished">Whether to wait until the model has finished loading before exiting this method (synchronous or asynchronous loading).</param>
        /// <param name="useAlternateImportHandling">Whether or not to let the control handle the loading of the file.</param>
        public void LoadDocumentFromMbsMemoryStream(MemoryStream stream, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                MbsXmlImport mbsXmlImport = new MbsXmlImport(importToExistingDocument, useAlternateImportHandling);
                PrepareAsynchronousModelLoad(mbsXmlImport);
                mbsXmlImport.AsynchronousReadMbsXmlMemoryStream(stream);
                if (waitUntilFinished)
                    WaitUntilThreadIsFinished(mbsXmlImport);
            }
        }

        /// <summary>
        /// Loads file in IGES format into StruWalker
        /// </summary>
        /// <param name="fileName">The file name of the IGES file to load.</param>
        /// <param name="importToExistingDocument">Whether the file should be imported into an existing document (true) or create a new StruWalker document (false).</param>
        /// <param name="waitUntilFinished">Whether to wait until the model has finished loading before exiting this method (synchronous or asynchronous loading).</param>
        /// <param name="useAlternateImportHandling">Whether or not to let the control handle the loading of the file.</param>
        public void LoadDocumentFromIGES(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            // Check if the StruWalkerOCCTools is available
            string ToolsPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "StruWalkerOCCTools.exe");
            if (File.Exists(ToolsPath))
            {
                // Extra processing is required before the IGES file can be loaded into StruWalker
                string arguments = string.Format(@"""IGES"" ""{0}""", fileName);

                // Open up the hidden cmd and start the OCC tools to convert the IGES into BOF
                using (CommandLineProgressForm progress = new CommandLineProgressForm(ToolsPath, arguments, StruCadSystemStrings.OpenCascadeDisclaimerCaption, true))
                {
                    progress.Text = StruCadSystemStrings.ConvertingFileCaption;
                    // The progress dialog closes by itself only while no 3D view exists or is
                    // being initialised. Once a view is open, the dialog stays up so the user can
                    // read the converter output.
                    progress.CloseAfterCompletion = !mInitialise3DControl && mView3DControl == null;
                    progress.ShowDialog();

                    if (progress.CompletedSuccessfully)
                    {
                        // The OCC tool writes its BOF next to the input by appending ".bof", so
                        // "part.igs" becomes "part.igs.bof". The variable name says VRML, but the
                        // file is loaded as BOF.
                        string vrmlFileName = fileName + ".bof";

                        // The source tag records that the model came through the OpenCascade IGES
                        // path. This lets the model tell converted geometry apart from native BOF.
                        LoadDocumentFromBof(vrmlFileName, importToExistingDocument, waitUntilFinished, useAlternateImportHandling, StruWalkerModel.ModelSource.OpenCascadeIGES);
                    }
                }
            }
            else
            {
                string errorMessage = StruCadErrorStrings.StruWalkerStepIgesComponentsMissingWarning;
                if (ProductData.Initialised)
                {
                    // The placeholder "bim-review" is replaced case-insensitively by the product
                    // name, but only once product data has been initialised. Otherwise the generic
                    // text is shown.
                    errorMessage = StruCadErrorStrings.StruWalkerStepIgesComponentsMissingWarning.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);
                }
                // Nothing is loaded when the tool is missing. The user gets a message box only,
                // and no log entry is written.
                ErrorHandler.Instance.ReportErrorMessageBoxNoLog(errorMessage, null, ErrorHandler.ErrorLevel.Error);
            }
        }

        /// <summary>
        /// Loads file in STEP format into StruWalker
        /// </summary>
        /// <param name="fileName">The file name of the STEP file to load.</param>
        /// <param name="importToExistingDocument">Whether the file should be imported into an existing document (true) or create a new StruWalker document (false).</param>
        /// <param name="waitUntilFinished">Whether to wait until the model has finished loading before exiting this method (synchronous or asynchronous loading).</param>
        /// <param name="useAlternateImportHandling">Whether or not to let the control handle the loading of the file.</param>
        public void LoadDocumentFromSTEP(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            // Check if the StruWalkerOCCTools is available
            string ToolsPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "StruWalkerOCCTools.exe");
            if (File.Exists(ToolsPath))
            {
                // Extra processing is required before the STEP file can be loaded into StruWalker
                string arguments = string.Format(@"""STEP"" ""{0}""", fileName);

                // Open up the hidden cmd and start the OCC tools to convert the STEP into BOF
                using (CommandLineProgressForm progress = new CommandLineProgressForm(ToolsPath, arguments, StruCadSystemStrings.OpenCascadeDisclaimerCaption, true))
                {
                    progress.Text = StruCadSystemStrings.ConvertingFileCaption;
                    // The same auto-close rule as the IGES path applies here.
                    progress.CloseAfterCompletion = !mInitialise3DControl && mView3DControl == null;
                    progress.ShowDialog();

                    if (progress.CompletedSuccessfully)
                    {
                        // As with IGES, the converter output name is the input name plus ".bof".
                        string vrmlFileName = fileName + ".bof";

                        LoadDocumentFromBof(vrmlFileName, importToExistingDocument, waitUntilFinished, useAlternateImportHandling, StruWalkerModel.ModelSource.OpenCascadeSTEP);
                    }
                }
            }
            else
            {
                string errorMessage = StruCadErrorStrings.StruWalkerStepIgesComponentsMissingWarning;
                if (ProductData.Initialised)
                {
                    errorMessage = StruCadErrorStrings.StruWalkerStepIgesComponentsMissingWarning.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);
                }
                ErrorHandler.Instance.ReportErrorMessageBoxNoLog(errorMessage, null, ErrorHandler.ErrorLevel.Error);
            }
        }

        /// <summary>
        /// Loads a SDS 2.0 XML file into StruWalker
        /// </summary>
        /// <param name="fileName">The file name of the SDS 2.0 XML file to load.</param>
        /// <param name="importToExistingDocument">Whether the file should be imported into an existing document (true) or create a new StruWalker document (false).</param>
        /// <param name="waitUntilFinished">Whether to wait until the model has finished loading before exiting this method (synchronous or asynchronous loading).</param>
        /// <param name="useAlternateImportHandling">Whether or not to let the control handle the loading of the file.</param>
        public void LoadDocumentFromSdsXml(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                SDS2Import sds2Import = new SDS2Import(importToExistingDocument, useAlternateImportHandling, this);
                PrepareAsynchronousModelLoad(sds2Import);
                sds2Import.AsynchronousReadFiles(fileName);
                if (waitUntilFinished)
                    WaitUntilThreadIsFinished(sds2Import);
            }
        }

        public void LoadDocumentFromBocadXml(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                BocadImport bocadImport = new BocadImport(importToExistingDocument, useAlternateImportHandling);
                PrepareAsynchronousModelLoad(bocadImport);
                bocadImport.AsynchronousReadFiles(fileName);
                if (waitUntilFinished)
                    WaitUntilThreadIsFinished(bocadImport);
            }
        }

        /// <summary>
        /// Loads a Collaboration format (BOF) file into StruWalker
        /// </summary>
        /// <param name="bofName">The file name of the Collaboration format file to load.</param>
        /// <param name="importToExistingDocument">Whether the file should be imported into an existing document (true) or create a new StruWalker document (false).</param>
        /// <param name="waitUntilFinished">Whether to wait until the model has finished loading before exiting this method (synchronous or asynchronous loading).</param>
        /// <param name="useAlternateImportHandling">Whether or not to let the control handle the loading of the file.</param>
        public void LoadDocumentFromBof(string bofName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling, StruWalkerModel.ModelSource source)
        {
            if (CreateView3DControl())
            {
                BofImport bofImport = new BofImport(importToExistingDocument, useAlternateImportHandling, source);
                PrepareAsynchronousModelLoad(bofImport);
                bofImport.AsynchronousReadBofFile(bofName);
                if (waitUntilFinished)
                    WaitUntilThreadIsFinished(bofImport);
            }
        }

        /// <summary>
        /// Loads a extended XML StruWalker (BSWX) file into StruWalker
        /// </summary>
        /// <param name="fileName">The file name of the extended XML StruWalker file to load.</param>
        /// <param name="importToExistingDocument">Whether the file should be imported into an existing document (true) or create a new StruWalker document (false).</param>
        /// <param name="waitUntilFinished">Whether to wait until the model has finished loading before exiting this method (synchronous or asynchronous loading).</param>
        /// <param name="useAlternateImportHandling">Whether or not to let the control handle the loading of the file.</param>
        public void LoadDocumentFromBsw(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                BswImport bswImport = new BswImport(importToExistingDocument, useAlternateImportHandling);
                PrepareAsynchronousModelLoad(bswImport);
                bswImport.AsynchronousReadBswFile(fileName);
                if (waitUntilFinished)
                    WaitUntilThreadIsFinished(bswImport);
            }
        }

        public void LoadDocumentFromBsw(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling, ImportSelectionResult selectionResult)
        {
            if (CreateView3DControl())
            {
                BswImport bswImport = new BswImport(importToExistingDocument, useAlternateImportHandling);
                // The selection result must be assigned before PrepareAsynchronousModelLoad and
                // the read call. The background worker may start using it immediately.
                bswImport.SelectionResult = selectionResult;
                PrepareAsynchronousModelLoad(bswImport);
                bswImport.AsynchronousReadBswFile(fileName);
                if (waitUntilFinished)
                    WaitUntilThreadIsFinished(bswImport);
            }
        }

        #region import from VRML/WRL

        /// <summary>
        /// Loads a Virtual Reality Modelling Language (VRML) file ver 2.0 (ISO/IEC 14772) into StruWalker, this file type generally has the .wrl extension
        /// </summary>
        /// <param name="vrmlName">The file name of the Virtual Reality Modelling Language (VRML) file to load.</param>
        /// <param name="htmlPath">The preview HTML file associated with the VRML file (each VRML file must be supported by such a HTML file).</param>
        /// <param name="importToExistingDocument">Whether the file should be imported into an existing document (true) or create a new StruWalker document (false).</param>
        /// <param name="scale">The overall scale of the model (generally in mm).</param>
        /// <param name="waitUntilFinished">Whether to wait until the model has finished loading before exiting this method (synchronous or asynchronous loading).</param>
        /// <param name="useAlternateImportHandling">Whether or not to let the control handle the loading of the file.</param>
        public void LoadDocumentFromVrml(string vrmlName, string htmlPath, bool importToExistingDocument, double scale, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                VrmlImport vrmlImport = new VrmlImport(importToExistingDocument, useAlternateImportHandling);
                PrepareAsynchronousModelLoad(vrmlImport);
                vrmlImport.AsynchronousReadVrmlFile(vrmlName, htmlPath, scale);
                if (waitUntilFinished)
                    WaitUntilThreadIsFinished(vrmlImport);
            }
        }

        public void LoadDocumentFromVrml(string vrmlName, string htmlPath, bool importToExistingDocument, double scale, bool waitUntilFinished, bool useAlternateImportHandling, ImportSelectionResult selectionResult)
        {
            if (CreateView3DControl())
            {
                VrmlImport vrmlImport = new VrmlImport(importToExistingDocument, useAlternateImportHandling);
                // The selection must be set before the read starts, as in the BSW overload.
                vrmlImport.SelectionResult = selectionResult;
                PrepareAsynchronousModelLoad(vrmlImport);
                vrmlImport.AsynchronousReadVrmlFile(vrmlName, htmlPath, scale);
                if (waitUntilFinished)
                    WaitUntilThreadIsFinished(vrmlImport);
            }
        }

        #endregion import from VRML/WRL

        /// <summary>
        /// Loads a CIS2 SCI/SCl/SCG file into StruWalker
        /// </summary>
        /// <param name="fileName">The file name of the CIS2 SCI/SCl/SCG file to load.</param>
        /// <param name="importToExistingDocument">Whether the file should be imported into an existing document (true) or create a new StruWalker document (false).</param>
        /// <param name="waitUntilFinished">Whether to wait until the model has finished loading before exiting this method (synchronous or asynchronous loading).</param>
        /// <param name="useAlternateImportHandling">Whether or not to let the control handle the loading of the file.</param>
        public void LoadDocumentFromCis2(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            // Extra processing is required before the CIS2 can be loaded into StruWalker, e.g. conversion into a VRML file that is then imported
            string vrm2ToolsPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "ctv.exe");
            // The argument string is fixed, so every CIS2 import asks the converter for the same
            // set of outputs. The file name is quoted so that paths containing spaces survive.
            string argumentString = string.Format(@"""{0}"" sum pp pe pd pj ids bhw seq noplane nocon", fileName);

            // Open up the hidden cmd and start the ctv.exe process
            using (CommandLineProgressForm progress = new CommandLineProgressForm(vrm2ToolsPath, argumentString, StruCadSystemStrings.SteelVisConvertDisclaimerCaption, true))
            {
                progress.Text = StruCadSystemStrings.SteelVisProgressCaption;
                // The dialog auto-closes only when there is no 3D view yet.
                progress.CloseAfterCompletion = !mInitialise3DControl && mView3DControl == null;
                progress.ShowDialog();

                // On failure nothing is loaded and no further message is raised here. The dialog
                // has already shown the converter output.
                if (progress.CompletedSuccessfully)
                {
                    string outputText = progress.OutputText;
                    // The converter reports its units on a line starting "# Translation options:";
                    // the lazy match takes the first word after " Units:" on that line. If no such
                    // line exists, Groups[1].Value is an empty string and the default case below
                    // applies.
                    Match match = Regex.Match(outputText, @"^# Translation options:.*? Units:(\w+)", RegexOptions.Multiline);
                    string unitsString = match.Groups[1].Value;
                    double scale;
                    switch (unitsString)
                    {
                        case "Inch":
                            // Inch models are scaled by 25.4, so a 10 inch member becomes 254
                            // model units.
                            scale = 25.4;
                            break;
                        case "Foot":
                        case "Feet":
                            // Foot and Feet share one factor, 12 × 25.4 = 304.8, so a 20 foot beam
                            // becomes 6096.
                            scale = 304.8;
                            break;
                        case "Meter":
                        case "Metre":
                            // Metre spellings, in both US and UK forms, map to a factor of 1000.
                            scale = 1000;
                            break;
                        case "Millimeter":
                        case "Millimetre":
                        default:
                            // Millimetres, and any unrecognised or missing unit, leave the
                            // geometry unscaled, with a factor of 1.
                            scale = 1;
                            break;
                    }
                    // The converter writes its output beside the source file. Removing the
                    // extension and adding a suffix turns "C:\m\frame.stp" into
                    // "C:\m\frame_ctv.wrl". These names must match what ctv.exe produces, or the
                    // VRML load cannot find the file.
                    string vrmlFileName = Path.ChangeExtension(fileName, null) + "_ctv.wrl";
                    // The summary HTML follows the same rule, e.g. "C:\m\frame_sum.html", and is
                    // passed on as the VRML file's companion.
                    string htmlFileName = Path.ChangeExtension(fileName, null) + "_sum.html";

                    LoadDocumentFromVrml(vrmlFileName, htmlFileName, importToExistingDocument, scale, waitUntilFinished, useAlternateImportHandling);
                }
            }
        }

        public void LoadDocumentFromIFC(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                IfcImport ifcImport = new IfcImport(fileName, importToExistingDocument, useAlternateImportHandling);
                PrepareAsynchronousModelLoad(ifcImport);
                ifcImport.AsynchronousRead();                
                if (waitUntilFinished)
                    WaitUntilThreadIsFinished(ifcImport);
            }
        }

        public void LoadDocumentFromCis2(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling, ImportSelectionResult selectionResult)
        {
            // Extra processing is required before the CIS2 can be loaded into StruWalker, e.g. conversion into a VRML file that is then imported
            string vrm2ToolsPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "ctv.exe");
            string argumentString = string.Format(@"""{0}"" sum pp pe pd pj ids bhw seq noplane nocon", fileName);

            // Open up the hidden cmd and start the ctv.exe process
            using (CommandLineProgressForm progress = new CommandLineProgressForm(vrm2ToolsPath, argumentString, StruCadSystemStrings.SteelVisConvertDisclaimerCaption, true))
            {
                progress.Text = StruCadSystemStrings.SteelVisProgressCaption;
                progress.CloseAfterCompletion = !mInitialise3DControl && mView3DControl == null;
                progress.ShowDialog();

                if (progress.CompletedSuccessfully)
                {
                    string outputText = progress.OutputText;
                    // This uses the same units extraction as the overload above, so a change to
                    // one overload must be made in both.
                    Match match = Regex.Match(outputText, @"^# Translation options:.*? Units:(\w+)", RegexOptions.Multiline);
                    string unitsString = match.Groups[1].Value;
                    double scale;
                    switch (unitsString)
                    {
                        case "Inch":
                            scale = 25.4;
                            break;
                        case "Foot":
                        case "Feet":
                            scale = 304.8;
                            break;
                        case "Meter":
                        case "Metre":
                            scale = 1000;
                            break;
                        case "Millimeter":
                        case "Millimetre":
                        default:
                            scale = 1;
                            break;
                    }
                    // As above, these suffixes must match the files written by ctv.exe.
                    string vrmlFileName = Path.ChangeExtension(fileName, null) + "_ctv.wrl";
                    string htmlFileName = Path.ChangeExtension(fileName, null) + "_sum.html";

                    LoadDocumentFromVrml(vrmlFileName, htmlFileName, importToExistingDocument, scale, waitUntilFinished, useAlternateImportHandling, selectionResult);
                }
            }
        }
        /// <summary>
        /// Loads the BSWX file into StruWalker
        /// </summary>
        /// <param name="filename">The file name of the extended XML StruWalker file to load.</param>
        /// <param name="importToExistingDocument">Whether the file should be imported into an existing document (true) or create a new StruWalker document (false).</param>
        /// <param name="waitUntilFinished">Whether to wait until the model has finished loading before exiting this method (synchronous or asynchronous loading).</param>
        /// <param name="useAlternateImportHandling">Whether or not to let the control handle the loading of the file.</param>
        public void LoadDocumentFromFile(string filename, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                // This flag must be set before the background load starts. The completion handler
                // reads it to defer the LoadComplete event until the embedded databases have been
                // processed.
                mLoadingBswx = true;
                BswxImport bswxImport = new BswxImport(importToExistingDocument, useAlternateImportHandling);
                PrepareAsynchronousModelLoad(bswxImport);
                bswxImport.AsynchronousReadBswxFile(filename);
                if (waitUntilFinished)
                    WaitUntilThreadIsFinished(bswxImport);
            }
        }

        public void LoadDocumentFromSharedProject(string filename, bool waitUntilFinished)
        {
            if (CreateView3DControl())
            {
                // A shared project always creates a new document, and it loads through the same
                // deferred-completion path as .bswx files.
                mLoadingBswx = true;
                BIMSharedImport bimSharedImport = new BIMSharedImport(false);
                PrepareAsynchronousModelLoad(bimSharedImport);
                bimSharedImport.AsynchronousReadBswxFile(filename);
                if(waitUntilFinished)
                    WaitUntilThreadIsFinished(bimSharedImport);
            }
        }

        /// <summary>
        /// Loads the BSWX file into StruWalker
        /// </summary>
        /// <param name="filename">The file name of the extended XML StruWalker file to load.</param>
        /// <param name="importToExistingDocument">Whether the file should be imported into an existing document (true) or create a new StruWalker document (false).</param>
        /// <param name="waitUntilFinished">Whether to wait until the model has finished loading before exiting this method (synchronous or asynchronous loading).</param>
        /// <param name="useAlternateImportHandling">Whether or not to let the control handle the loading of the file.</param>
        public void LoadDocumentFromFile(string filename, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling, ImportSelectionResult selectionResult)
        {
            if (CreateView3DControl())
            {
                mLoadingBswx = true;
                BswxImport bswxImport = new BswxImport(importToExistingDocument, useAlternateImportHandling);
                // The selection must be set before the asynchronous read starts.
                bswxImport.SelectionResult = selectionResult;
                PrepareAsynchronousModelLoad(bswxImport);
                bswxImport.AsynchronousReadBswxFile(filename);
                if (waitUntilFinished)
                    WaitUntilThreadIsFinished(bswxImport);
            }
        }

        /// <summary>
        /// Saves the StruWalker model to file.
        /// </summary>
        /// <param name="filename">The name of the file to save the model to.</param>
        /// <param name="format">File format to save to.</param>
        public void SaveDocumentToFile(string filename, StruWalkerDocument.FileFormat format)
        {
            // Serialize the StruWalkerDocument
            mStruWalkerDocument.SerializeToFile(filename, format, new AdditionalSerialisedData() { Camera = mView3DControl.Camera });
        }

        /// <summary>Saves the format of ACIS file.</summary>
        /// <param name="fileName">
        /// Exported file name with the ".sat" file extension. If not specified, the format of the model being saved
        /// to is used.
        /// </param>
        public void SaveAcisFile(string fileName)
        {
            AcisExport acisExporter = new AcisExport();
            List<BrepSolid> mBrepSolid = new List<BrepSolid>();
            bool canExportOnlySelectedEntities = true;

            double offset = 0;

            double flipScale = 1;

            IEnumerable<Entity> entities = null;

            if (canExportOnlySelectedEntities)
                entities = GetSelectedEntities();
            else
                entities = GetAllEntities();

            foreach (Entity entity in entities)
            {
                ISolid lSolid = entity.Body.SourceSolid;
                BrepSolid lBrepSolid = null;

                if (lSolid is CompressedBrepSolid)
                {
                    CompressedBrepSolid lCompressedSolid = lSolid as CompressedBrepSolid;
                    // Compressed solids are unpacked using the owning document's file version,
                    // because their packed layout depends on that version.
                    lBrepSolid = lCompressedSolid.ExtractBrepSolid(entity.ParentModel.ParentDocument.DocumentFileVersion);
                }
                else if (lSolid is BrepSolid)
                    lBrepSolid = (lSolid as BrepSolid).Clone();     // the entity's own solid stays where it is
                else if (lSolid is FacetedSolid)
                {
                    FacetedSolid mFacetedSolid = lSolid as FacetedSolid;
                    // Faceted solids are turned into B-rep form without stitching, so faces are
                    // exported as they are.
                    lBrepSolid = mFacetedSolid.ConvertToBrepSolid(FacetedSolid.StitchAction.NoStitch);
                }

                if (lBrepSolid != null)
                {
                    // The matrices multiply as model, then entity, then scale, which places each
                    // solid in world coordinates before export.
                    Matrix4 solidMatrix = entity.ParentModel.ModelTransform * entity.EntityTransform * Matrix4.ScaleMatrix(flipScale);

                    lBrepSolid.Transform(solidMatrix);

                    if (offset != 0)
                        Offset.Expand(lBrepSolid, offset);

                    mBrepSolid.Add(lBrepSolid);
                }
            }

            // The exporter receives the B-rep solids in the order of the selected entities. An
            // empty selection still calls Export with an empty list.
            acisExporter.Export(mBrepSolid, fileName);
        }

        private void ModelImport_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Progress is shown only when the hosting form implements IProgress. Otherwise it is
            // dropped.
            TALLENEX.Shared.Controls.IProgress progressWindow = ParentForm as TALLENEX.Shared.Controls.IProgress;
            if (progressWindow != null)
            {
                if (base.InvokeRequired)
                {
                    CrossThreadProgressChangedCallback cb = new CrossThreadProgressChangedCallback(progressWindow.UpdateTaskProgress);
                    // Progress from the worker thread is marshalled onto the UI thread with
                    // Invoke, which blocks the worker until the window has updated.
                    Invoke(cb, e.ProgressPercentage, e.UserState as string);
                }
                else
                {
                    progressWindow.UpdateTaskProgress(e.ProgressPercentage, e.UserState as string);
                }
            }
        }

        private void ModelImport_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            IProgress progressWindow = ParentForm as IProgress;

            // Close the control's progress bar
            if (progressWindow != null)
            {
                if (base.InvokeRequired)
                {
                    // The progress window is closed first, so that any dialogs shown below are not
                    // hidden behind it.
                    CrossThreadCallback cb = new CrossThreadCallback(progressWindow.TaskEnded);
                    Invoke(cb);
                }
                else
                {
                    progressWindow.TaskEnded();
                }
            }

            // Cast the results to the correct type
            ImportResult result = e.Result as ImportResult;

            // Check if results are not null before processing them.
            if (result != null)
            {
                // Check if an error occurred in the import
                if (!string.IsNullOrEmpty(result.ErrorMessage))
                {
                    // An error message takes priority, and the document is ignored even if one was
                    // returned.
                    OnModelLoadFailed(ErrorStringHandler.Preset.File, result.ErrorMessage);
                }
                else
                {
                    // A result without a document and without an error is treated as
                    // progress-only, so the handler returns without reporting a failure.
                    if (result.Document == null)
                    {
                        // Only the progress return was initiated, exit immediately
                        return;
                    }

                    // With alternate handling, the document is passed on and the control's own
                    // document is left untouched.
                    if (result.UseAlternateImportHandling)
                    {
                        if (mAlternateModelImportCompletedHandlers != null)
                            mAlternateModelImportCompletedHandlers(this, new ModelImportCompleteEventArgs(result.Document));
                        return;
                    }

                    // The view may have been released during the background load. In that case the
                    // result is discarded.
                    if (!CreateView3DControl())
                    {
                        return;
                    }

                    StruWalkerDocument document = result.Document;
                    // Filtering on load is offered only in the desktop modes. If the user cancels
                    // the dialog, the unfiltered document is kept.
                    if (mView3DControl != null && Mode != StruWalkerMode.StruMIS && Mode != StruWalkerMode.EmbeddedConsole && StruWalkerSettings.Default.FilterModelOnLoad)
                    {
                        // Check if filtering is enabled for the model currently being loaded into the control, enabling
                        // reduction on the data load at the cost of increased amount of user input required
                        using (ModelImportFilterForm modelImportFilterForm = new ModelImportFilterForm(result.Document))
                        {
                            if (modelImportFilterForm.ShowDialog() == DialogResult.OK)
                            {
                                document = modelImportFilterForm.FilteredDocument;
                            }
                        }
                    }
                    
                    if (Mode == StruWalkerMode.EmbeddedConsole)
                    {
                        // Set the transparency of all loaded entities to 0 (fully solid)
                        foreach (Entity entity in document.Models.SelectMany(model => model.Entities))
                        {
                            // Both face and edge transparency are set to 0 (fully solid) in the
                            // embedded console.
                            entity.EdgeTransparency = entity.Transparency = 0;
                        }
                    }
                    
                    if (!result.ImportToExistingDocument)
                    {
                        CameraSetup? camera = null;
                        // Need to apply the camera settings as early as possible to add confidence that the 
                        // model will be displayed sensibly to the user.
                        if (document.AdditionalSerialisedData != null && document.AdditionalSerialisedData.Camera != null)
                        {
                            if (mView3DControl != null)
                            {
                                // The camera is applied before the document is swapped in. The
                                // setup is saved so it can be restored after OnModelChanged, which
                                // may reset the view.
                                mView3DControl.Camera = Factory.CreateCamera(document.AdditionalSerialisedData.Camera);
                                camera = mView3DControl.Camera.CameraSetup;
                                mView3DControl.Camera.ViewChanged += new EventHandler(Camera_ViewChanged);
                                mView3DControl.Camera.CameraPath.EnabledChanged += new EventHandler(CameraPath_EnabledChanged);
                            }

                            // Free the memory. We don't need that anymore
                            document.AdditionalSerialisedData = null;
                        }

                        // Set the StruWalker document
                        mStruWalkerDocument = document;

                        // Move the 'Model' name attribute to the top of the property grid by default
                        foreach (StruWalkerModel model in mStruWalkerDocument.Models)
                        {
                            // This assumes every model defines a "Model" attribute, and moves it
                            // to index 0.
                            int modelNameIndex = model.AttributeDefinitions.IndexOf(model.GetAttributeDefinition("Model"));
                            model.MoveAttributeDefinition(modelNameIndex, 0);
                        }

                        // If we are loading from .bswx, the remaining data will be loaded when the embedded databases are processed 
                        // successfully. Otherwise, raise the LoadComplete event as loading is effectively complete here.
                        if (!mLoadingBswx)
                        {
                            // Raise the event now that loading has finished
                            if (mDocumentImportedHandlers != null)
                                mDocumentImportedHandlers(this, new EventArgs());

                            // These flags are reset only on the non-.bswx path. For .bswx files
                            // they stay set until the database processing has completed.
                            mLoadingBswx = false;
                            mLoadingDatabase = false;
                        }

                        // Check whether additional extended properties need to be created to maintain backward compatibility
                        if (mStruWalkerDocument.DocumentFileVersion < 6)
                        {
                            // Need to modify the document to bring it up to document file version 6 clash attributes,
                            // this will be loaded through as per normal, the link attachments containing the information
                            foreach (StruWalkerModel model in mStruWalkerDocument.Models)
                            {
                                if (model.GetAttributeDefinition("LinkAttachments") == null)
                                    model.AddAttributeDefinition("LinkAttachments", typeof(LinkListAttribute));
                            }

                            // Versions before 3 stored no clash label settings, so the user's
                            // current defaults are applied instead.
                            if (mStruWalkerDocument.DocumentFileVersion < 3)
                            {
                                //Need to change current model and new model's ClashResult label related info
                                mStruWalkerDocument.DisplayClashResultLabels = StruWalkerSettings.Default.DisplayClashResultLabels;
                                mStruWalkerDocument.ClashResultsAlwaysOnTop = StruWalkerSettings.Default.ClashResultsAlwaysOnTop;
                            }
                        }

                        OnModelChanged();

                        //If clashes exist in the imported model, add a new StruCAD job to display the clashes
                        foreach (StruWalkerModel swModel in mStruWalkerDocument.Models)
                        {
                            if (swModel.Clashes.Count > 0)
                            {
                                TALLENEX.Applications.StruWalker.Controls.Clash.ClashBusinessLogic.AddStruCadClashJob(mStruWalkerDocument, swModel);
                            }
                        }

                        // The camera saved earlier is reapplied, because OnModelChanged may have
                        // refitted the view.
                        if (camera != null && mView3DControl != null)
                            mView3DControl.Camera.CameraSetup = camera.Value;

                        // This is required to free up the memory from the PackedSolids that no longer exist
                        GC.Collect();

                        // Check if the model should be automatically resaved to a direct/specific location
                        if (AutoSave == true && !string.IsNullOrEmpty(AutoSaveFileName))
                        {
                            // Resave the model to the specified location, and if specific saving is required it will be defined within the 
                            // passed parameters, i.e. <path></path>\<given file name>.bswx
                            if (Path.GetExtension(AutoSaveFileName) == ".bswx")
                            {
                                // Specific file name defined
                                mStruWalkerDocument.DocumentPath = AutoSaveFileName;
                                SaveModelNoPrompts(AutoSaveFileName);
                                mInitialSaveDirectory = Path.GetDirectoryName(AutoSaveFileName);
                            }
                            else if (Directory.Exists(AutoSaveFileName))
                            {
                                // Update the loaded model location to be the file that was just auto-saved, except with the bswx extension, and not tmp
                                mStruWalkerDocument.DocumentPath = Path.Combine(AutoSaveFileName, mStruWalkerDocument.Models[0].Name + ".bswx");
                                SaveModelNoPrompts(mStruWalkerDocument.DocumentPath);
                                mInitialSaveDirectory = AutoSaveFileName;
                            }

                            // Used for the standalone executable
                            AutoSave = false;
                            AutoSaveFileName = string.Empty;
                        }
                    }
                    else
                    {
                        // Merging requires at least one entity across all models. An empty file is
                        // reported and nothing is added.
                        if (document.Models.SelectMany(x => x.Entities).Count() == 0)
                        {
                            OnModelLoadFailed(ErrorStringHandler.Preset.NoModelsInFile, null);
                        }
                        else
                        {                            
                            foreach (StruWalkerModel swModel in document.Models)
                            {
                                int modelNameIndex = swModel.AttributeDefinitions.IndexOf(swModel.GetAttributeDefinition("Model"));
                                swModel.MoveAttributeDefinition(modelNameIndex, 0);

                                // Compressed solids are re-encoded from the imported file version
                                // to the open document's version before being added. Otherwise
                                // mixed versions would share one document.
                                swModel.UpdateCompressedSolids(document.DocumentFileVersion, mStruWalkerDocument.DocumentFileVersion);
                                mStruWalkerDocument.AddModel(swModel);

                                if (swModel.Clashes.Count > 0)
                                {
                                    TALLENEX.Applications.StruWalker.Controls.Clash.ClashBusinessLogic.AddStruCadClashJob(mStruWalkerDocument, swModel);
                                }
                            }


                            // Add the attachment of clash jobs, clash selection sets and view points
                            if (document.DocumentFileVersion > 2)
                            {
                                string missingClashElements = string.Empty;
                                // Check for clash jobs if attach selected
                                foreach (ClashJob importJob in document.ClashJobs)
                                {
                                    // Clash jobs and selection sets are matched by name. An item
                                    // whose name already exists is skipped and listed for the
                                    // warning.
                                    if (!mStruWalkerDocument.ClashJobs.Any(job => job.Name == importJob.Name))
                                    {
                                        mStruWalkerDocument.ClashJobs.Add(importJob);
                                    }
                                    else
                                    {
                                        missingClashElements += TALLENEX.Shared.StruCad.StruCadSystemStrings.ClashJobCaption + "[" + importJob.Name + "]" + Environment.NewLine;
                                    }
                                }

                                // Check for selection sets if attach selected
                                foreach (ClashSelection importSelectionSet in document.ClashSelectionSets)
                                {
                                    if (!mStruWalkerDocument.ClashSelectionSets.Any(set => set.Name == importSelectionSet.Name))
                                    {
                                        mStruWalkerDocument.ClashSelectionSets.Add(importSelectionSet);
                                    }
                                    else
                                    {
                                        missingClashElements += TALLENEX.Shared.StruCad.StruCadSystemStrings.ClashSelectionSetCaption + "[" + importSelectionSet.Name + "]" + Environment.NewLine;
                                    }
                                }

                                // Check for viewpoints if attach selected
                                foreach (ViewPoint importViewpoint in document.ViewPoints)
                                {
                                    // Viewpoints are matched by Identifier, but they are listed by
                                    // Name in the warning.
                                    if (!mStruWalkerDocument.ViewPoints.Any(viewpoint => viewpoint.Identifier == importViewpoint.Identifier))
                                    {
                                        mStruWalkerDocument.ViewPoints.Add(importViewpoint);
                                    }
                                    else
                                    {
                                        missingClashElements += TALLENEX.Shared.StruCad.StruCadSystemStrings.ViewPointCaption + "[" + importViewpoint.Name + "]" + Environment.NewLine;
                                    }
                                }

                                if (!string.IsNullOrEmpty(missingClashElements))
                                {
                                    string clashMessage = StruCadSystemStrings.ClashCannotImportWarningCaption;
                                    if (ProductData.Initialised)
                                    {
                                        clashMessage = StruCadSystemStrings.ClashCannotImportWarningCaption.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);
                                    }
                                    // A single message box lists every skipped item, one per line.
                                    MessageBox.Show(string.Format(clashMessage, missingClashElements), TALLENEX.Shared.StruCad.StruCadSystemStrings.ClashCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }

                            OnModelChanged();

                            // Import complete, flag that there have been changes made
                            ChangesMade = true;
                        }
                    }

                    if (mStruWalkerDocument.BIMShareProject != null)
                    {
                        // The shared project is finalised after both the new-document path and the
                        // merge path.
                        mStruWalkerDocument.BIMShareProject.Finalise();
                    }
                }
            }
            else
            {
                // This situation is typically when a file has not sucessfully loaded into
                // StruWalkerDocument when it has been created for the StruWalkerControl initially.
                OnModelLoadFailed(ErrorStringHandler.Preset.File, null);
            }
        }  

        public void InvokeModelChanged()
        {
            if (mModelChangedHandlers != null)
            {
                // Subscribers are always raised on the UI thread. A call from another thread
                // blocks until they have run.
                if (base.InvokeRequired)
                {
                    CrossThreadEventCallback cb = new CrossThreadEventCallback(mModelChangedHandlers.Invoke);
                    Invoke(cb, this, new EventArgs());
                }
                else
                {
                    mModelChangedHandlers(this, new EventArgs());
                }
            }
        }
    }
}
