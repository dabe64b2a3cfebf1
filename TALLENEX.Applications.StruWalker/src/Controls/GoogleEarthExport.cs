/*
 * Turns the visible entities of the loaded structural document into a COLLADA scene, pairs it with
 * a KML placemark, zips both into a KMZ package and, when the viewer's install folder is found in
 * the registry, starts the viewer on that package. ExportDocument runs on the UI thread: it shows
 * the options dialog, passes the package path and control to a BackgroundWorker, and pumps
 * messages until the worker ends. The worker streams the scene through one XmlTextWriter in a
 * fixed order: effects and materials, then geometries, then the visual scene. Each later pass
 * looks up IDs in the dictionaries returned by the earlier passes, keyed on colour and
 * transparency pairs and on bodies. A second group of builders assembles a comparable scene as an
 * in-memory object tree from the Collada library and saves it in one call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TALLENEX.Applications.StruWalker.Controls.Forms;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;
using StruMIS.BIMReview.Interop.Collada;
using StruMIS.BIMReview.Interop.Collada.Core.DataFlow;
using StruMIS.BIMReview.Interop.Collada.Core.Geometry;
using StruMIS.BIMReview.Interop.Collada.Core.Lighting;
using StruMIS.BIMReview.Interop.Collada.Core.Metadata;
using StruMIS.BIMReview.Interop.Collada.Core.Parameters;
using StruMIS.BIMReview.Interop.Collada.Core.Scene;
using StruMIS.BIMReview.Interop.Collada.Core.TechniqueCommon;
using StruMIS.BIMReview.Interop.Collada.Core.Transform;
using StruMIS.BIMReview.Interop.Collada.Enums;
using StruMIS.BIMReview.Interop.Collada.FX.Effects;
using StruMIS.BIMReview.Interop.Collada.FX.Materials;
using StruMIS.BIMReview.Interop.Collada.FX.Profiles.COMMON;
using StruMIS.BIMReview.Interop.Collada.FX.Rendering;
using StruMIS.BIMReview.Interop.Collada.FX.TechniqueCommon;
using ACSharedControls = TALLENEX.Shared.Controls;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// Exports the visible parts of the on-screen structural model as a COLLADA scene, zips it into
    /// a package and opens that package in the installed globe viewer when one is found.
    /// </summary>
    public class GoogleEarthExport : BaseExport
    {
        #region Private Fields and Constants

        /// <summary>
        /// Registry key, read under LocalMachine together with the value name below, that gives the
        /// viewer's install folder. The executable path that follows is relative to that folder.
        /// </summary>
        private const string KeyPath = @"Software\Google\Google Earth Plus\";
        private const string KeyValueName = "InstallLocation";
        private const string GoogleEarthExeName = @"client\googleearth.exe";

        /// <summary>
        /// Extensions for the scene file, the KML document inside the package and the package
        /// itself. Each one includes its leading dot so it can be appended straight to a base name.
        /// </summary>
        public static readonly string ColladaExtension = ".dae";
        public static readonly string KMLExtension = ".kml";
        public static readonly string ZippedKMLExtension = ".kmz";
        /// <summary>
        /// Number of decimal places used for every coordinate, normal, colour channel and matrix
        /// value that the streamed writer rounds before writing.
        /// </summary>
        public static readonly int ColladaDigits = 6;

        /// <summary>
        /// The control whose document is exported and whose parent form is disabled during the
        /// export. The worker gets the same control through its argument list rather than through
        /// this field.
        /// </summary>
        private StruWalkerControl mStruWalkerControl;
        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the control. Nothing is read from it until ExportDocument runs.
        /// </summary>
        public GoogleEarthExport(StruWalkerControl struwalkerControl)
        {
            mStruWalkerControl = struwalkerControl;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the export dialog, then runs the export on a background worker while this thread
        /// waits. An error in the worker is shown to the user, and the return value is true only
        /// when the dialog was accepted and the worker finished without one.
        /// </summary>
        public override bool ExportDocument()
        {
            // The dialog is disposed when this block ends. Its KMZFileLocation has already been
            // copied into the worker's arguments by then.
            using (GoogleEarthExportForm exportForm = new GoogleEarthExportForm(mStruWalkerControl))
                if (exportForm.ShowDialog(mStruWalkerControl.ParentForm) == DialogResult.OK)
                {
                    // Caption shown in the activity form while the export runs. It is adjusted
                    // below when product data is available.
                    string caption = StruCadSystemStrings.ExportingStruWalkerCaption;
                    if (ProductData.Initialised)
                    {
                        // Puts the product name into the caption in place of the default text,
                        // matching it case-insensitively.
                        caption = caption.Replace(@"bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);
                    }
                    // The activity form is disposed at the end of this block, which also closes it
                    // once the worker has finished.
                    using (ActivityIndicatorForm activityForm = new ActivityIndicatorForm(StruCadSystemStrings.SavingCaption, caption))
                    {

                        // The owning form is disabled so the model cannot be changed or another
                        // export started while the worker reads the document.
                        mStruWalkerControl.ParentForm.Enabled = false;
                        // Shown modeless so this method can go on to start the worker. Its owner
                        // is the parent form's own parent form.
                        activityForm.Show(mStruWalkerControl.ParentForm.ParentForm);

                        // A new worker is created for each export. DoWork runs on a thread-pool
                        // thread, and RunWorkerCompleted is posted back to this UI thread.
                        BackgroundWorker worker = new BackgroundWorker();
                        worker.DoWork += new DoWorkEventHandler(ExportWorker_DoWork);
                        // Set by the completion handler. That handler runs inside
                        // Application.DoEvents on this thread, and IsBusy stays true until it has
                        // run, so the value is final by the time the wait loop below ends.
                        bool exported = false;
                        worker.RunWorkerCompleted += (s, e) =>
                        {
                            // e.Error holds any exception thrown in ExportWorker_DoWork, including
                            // the IOException for a failed scene write and any package, file or
                            // registry error.
                            if (e.Error != null)
                                MessageBox.Show(mStruWalkerControl, e.Error.Message, StruCadSystemStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // The worker supports no cancellation, so the presence of an error
                            // alone decides the result.
                            exported = e.Error == null;
                        };

                        List<object> parameters = new List<object>();
                        // The worker reads these by position: index 0 is the package path and
                        // index 1 is the control. Keep this order in step with
                        // ExportWorker_DoWork.
                        parameters.Add(exportForm.KMZFileLocation);
                        parameters.Add(mStruWalkerControl);
                        // The whole list is the single DoWork argument. The worker casts it back
                        // with "as List<object>".
                        worker.RunWorkerAsync(parameters);
                        // This thread blocks until the worker finishes. DoEvents keeps the
                        // activity form and the disabled owner painting, and the short sleep keeps
                        // the loop from spinning at full CPU.
                        while (worker.IsBusy)
                        {
                            System.Threading.Thread.Sleep(10);
                            Application.DoEvents();
                        }

                        // Re-enabled whether or not the export failed. An exception in the worker
                        // is captured into e.Error and is not thrown on this thread.
                        mStruWalkerControl.ParentForm.Enabled = true;
                        // The control reference is dropped after a single export, so each export
                        // needs a new instance of this class.
                        mStruWalkerControl = null;
                        // The return sits inside both using blocks, so the activity form and the
                        // dialog are disposed on the way out.
                        return exported;
                    }
                }
            // Reached when the dialog is cancelled or closed without OK. Nothing is written and
            // the control reference is kept.
            return false;
        }

        /// <summary>
        /// Runs on the worker thread. It writes the scene and KML into a work folder, packs that
        /// folder into the package, deletes the folder, then tries to start the viewer. Any
        /// exception here ends the worker and reaches the completion handler through e.Error.
        /// </summary>
        private void ExportWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Argument layout is set by ExportDocument: [0] is the package path string, [1] is the
            // StruWalkerControl.
            List<object> parameters = e.Argument as List<object>;
            string kmzFileLocation = parameters[0] as string;
            StruWalkerControl struWalkerControl = parameters[1] as StruWalkerControl;

            // For a path with no folder part, GetDirectoryName gives an empty string and
            // Path.Combine leaves only the name, so the work folder is created relative to the
            // current directory.
            string filenameWithoutExt = Path.GetFileNameWithoutExtension(kmzFileLocation);
            // Work files go in a folder next to the chosen package, named after it. For example,
            // C:\out\My Model.kmz uses the folder C:\out\My Model and the scene file C:\out\My
            // Model\My_Model.dae.
            string toDeleteDir = Path.Combine(Path.GetDirectoryName(kmzFileLocation), filenameWithoutExt);
            // Spaces in the scene file name become underscores, because the name is reused below
            // as a package part URI.
            string colladaFileLocation = Path.Combine(toDeleteDir, filenameWithoutExt.Replace(' ', '_') + ColladaExtension);
            // CreateDirectory also succeeds when the folder already exists. Any files already in
            // it stay there and are packed along with the new ones.
            Directory.CreateDirectory(toDeleteDir);
            // A false result means the scene writer caught an exception while writing. The else
            // branch below handles that case.
            if (ManualWriteColladaFile(colladaFileLocation, struWalkerControl.StruWalkerDocument))
            {
                // The viewer opens a package through its KML document, which places the scene.
                WriteKmlFile(Path.Combine(toDeleteDir, "doc" + KMLExtension), filenameWithoutExt, Path.GetFileName(colladaFileLocation));
                // The package path is rebuilt from the folder name, so whatever extension the user
                // typed is replaced with .kmz.
                string zippedKMZFileLocation = toDeleteDir + ZippedKMLExtension;
                // Any older package is removed first. OpenOrCreate would otherwise open it, and
                // CreatePart would throw on a part URI that is already there.
                if (File.Exists(zippedKMZFileLocation))
                    File.Delete(zippedKMZFileLocation);
                // Disposing the package at the end of the using block closes it too. The explicit
                // Close inside writes the zip out before the work folder is deleted.
                using (Package package = Package.Open(zippedKMZFileLocation, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    // Every file in the work folder is packed, not just the scene file. Each one
                    // becomes a root-level part with the same file name.
                    string[] sourceFiles = Directory.GetFiles(toDeleteDir);
                    foreach (string sourceFile in sourceFiles)
                    {
                        // The part URI is the bare file name at the package root, for example
                        // /doc.kml and /My_Model.dae. System.IO.Packaging also adds its own
                        // [Content_Types].xml part listing the content type used.
                        Uri fileUri = new Uri("/" + Path.GetFileName(sourceFile), UriKind.Relative);
                        // Both the KML and the scene file are stored with the text/xml content
                        // type and normal compression.
                        PackagePart packagePart = package.CreatePart(fileUri, System.Net.Mime.MediaTypeNames.Text.Xml, CompressionOption.Normal);
                        Byte[] fileContents = File.ReadAllBytes(sourceFile);
                        // The part stream is written in full here and is not disposed separately.
                        // Its data goes into the zip when the package is closed.
                        packagePart.GetStream().Write(fileContents, 0, fileContents.Length);
                    }
                    package.Close();
                }
                // The work folder is deleted only after the package has been closed and holds its
                // own copy of the data.
                Directory.Delete(toDeleteDir, true);

                // Replaced by the registry read through its out parameter. It only matters when
                // that read succeeds.
                string googleEarthFilePath = String.Empty;
                // The viewer starts only if its install location is in the registry and the
                // executable exists there. If either check fails, the package stays on disk and
                // nothing is shown to the user.
                if (RegistryAccess.GetValue<string>(TALLENEX.Shared.Utility.RegistryAccess.RegistryRoot.LocalMachine,
                    KeyPath, KeyValueName, false, out googleEarthFilePath))
                {
                    // The executable path is the install folder joined with the relative
                    // executable path constant.
                    string googleEarthExeFilePath = Path.Combine(googleEarthFilePath, GoogleEarthExeName);
                    if (File.Exists(googleEarthExeFilePath))
                    {
                        // The package path is quoted so that a path with spaces reaches the viewer
                        // as a single argument.
                        ProcessStartInfo processStartInfo = new ProcessStartInfo(googleEarthExeFilePath, "\"" + zippedKMZFileLocation + "\"");
                        // The viewer is started from the worker thread without waiting for it. The
                        // returned process object is not kept.
                        Process.Start(processStartInfo);
                    }
                }
            }
            else
            {
                // The work folder, including any partly written scene file, is removed before the
                // error is raised.
                Directory.Delete(toDeleteDir, true);
                // The scene writer keeps its own exception, so the failure is raised here for the
                // completion handler to report.
                throw new IOException(StruCadErrorStrings.CadFileWriteError);
            }
        }

        /// <summary>
        /// Writes the whole COLLADA document with a forward-only writer. Libraries are written
        /// before the scene that refers to them, and any exception gives false, not a throw.
        /// </summary>
        private bool ManualWriteColladaFile(string fileName, StruWalkerDocument document)
        {
            try
            {
                // The scene file name without extension prefixes every library and scene ID. For
                // example, My_Model.dae gives My_Model-Effects, My_Model-Materials,
                // My_Model-Geometry and My_Model-StruWalkerScene.
                string filenameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
                // XmlTextWriter creates or overwrites the file. Its default formatting adds no
                // indentation, so the document is written without line breaks between elements.
                using (XmlTextWriter xmlWriter = new XmlTextWriter(fileName, Encoding.UTF8))
                {
                    // Writes the XML declaration with the UTF-8 encoding given to the writer.
                    xmlWriter.WriteStartDocument();

                    xmlWriter.WriteStartElement("COLLADA");
                    xmlWriter.WriteAttributeString("xmlns", "http://www.collada.org/2005/11/COLLADASchema");
                    // The version attribute is required on the root element. The element names and
                    // their order below follow the 1.4.1 schema.
                    xmlWriter.WriteAttributeString("version", "1.4.1");

                    // Write Asset
                    WriteColladaAsset(xmlWriter);

                    // Hidden entities are left out. The query is deferred, so each library pass
                    // below runs it again, and all passes see the same entities only while the
                    // document does not change during the export.
                    IEnumerable<Entity> documentEntities = document.Models.SelectMany(model => model.Entities).Where(entity => !entity.Hidden);

                    // Write Library of Effects  and Materials
                    Dictionary<EntityEffect, string> effectMaterialIDs = WriteLibraryEffectsAndMaterials(xmlWriter, filenameWithoutExt, documentEntities);

                    // Write Library of Geometry
                    Dictionary<Body, string> bodyGeometryIDs = WriteLibraryGeometries(xmlWriter, filenameWithoutExt, documentEntities, effectMaterialIDs);

                    // Written last among the libraries because its nodes need both ID maps. It
                    // returns the visual scene ID that instance_visual_scene refers to.
                    string sceneId = WriteLibraryVisualScene(xmlWriter, documentEntities, filenameWithoutExt, effectMaterialIDs, bodyGeometryIDs);

                    // Write scene
                    xmlWriter.WriteStartElement("scene");
                    xmlWriter.WriteStartElement("instance_visual_scene");
                    // COLLADA URLs point to an element id inside the same file, so they take a
                    // leading '#'.
                    xmlWriter.WriteAttributeString("url", '#' + sceneId);
                    // Closes instance_visual_scene, then scene. The next call closes the COLLADA
                    // root.
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteEndElement();

                    // WriteEndDocument closes any elements still open. Flush and Close then push
                    // the buffer to the file before the using block disposes the writer.
                    xmlWriter.WriteEndDocument();
                    xmlWriter.Flush();
                    xmlWriter.Close();
                }
                // True is returned only after the writer has been closed without an exception.
                return true;
            }
            catch (Exception)
            {
                // Any exception gives false, including a failed lookup in the ID maps or a file
                // access error. The exception itself is discarded, and the caller removes the
                // partly written file together with the work folder.
                return false;
            }
        }

        /// <summary>
        /// Writes the package's KML document: one placemark whose model links to the scene file in
        /// the package. The model keeps KML's default location, orientation and scale.
        /// </summary>
        private void WriteKmlFile(string fileName, string placemarkName, string colladaFileName)
        {
            // Creates or overwrites the file. The caller names it doc.kml and places it in the
            // work folder.
            using (XmlTextWriter xmlWriter = new XmlTextWriter(fileName, Encoding.UTF8))
            {
                xmlWriter.WriteStartDocument();
                // The root element is placed in the KML 2.2 namespace. Child elements started
                // without a namespace take that default namespace.
                xmlWriter.WriteStartElement("kml", "http://www.opengis.net/kml/2.2");
                xmlWriter.WriteStartElement("Placemark");
                // The placemark name is the package file name without extension, with its spaces
                // kept. The href below uses the underscored scene file name instead.
                xmlWriter.WriteElementString("name", placemarkName);
                xmlWriter.WriteStartElement("Model");
                xmlWriter.WriteStartElement("Link");
                // A relative href, resolved against the package root where the scene file is
                // stored as a part of the same name.
                xmlWriter.WriteElementString("href", colladaFileName);
                // Together with the next three calls, closes Link, Model, Placemark and kml in
                // that order.
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
            }
        }

        #region Asset Section
        /// <summary>
        /// Writes the asset header: creation and change times, unit, up axis and authoring tool.
        /// The writer is flushed at the end.
        /// </summary>
        private void WriteColladaAsset(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("asset");

            // Both timestamps are local time in round-trip ("o") format, including the offset.
            // DateTime.Now is read separately for each one, so the two can differ slightly.
            xmlWriter.WriteElementString("created", System.DateTime.Now.ToString("o"));
            xmlWriter.WriteElementString("modified", System.DateTime.Now.ToString("o"));

            xmlWriter.WriteStartElement("unit");
            // Model coordinates are written as they are, in millimetres; a viewer scales them by
            // 0.001 to get metres.
            xmlWriter.WriteAttributeString("meter", "0.001");
            // Only the meter factor sets the scale. The name is a label written alongside it.
            xmlWriter.WriteAttributeString("name", "millimeter");
            xmlWriter.WriteEndElement();

            // The model's Z axis is vertical, so the scene is marked Z-up and no axis swap is
            // done.
            xmlWriter.WriteElementString("up_axis", "Z_UP");

            xmlWriter.WriteStartElement("contributor");
            // Uses the product name once product data is initialised, and a fixed fallback name
            // otherwise.
            xmlWriter.WriteElementString("authoring_tool", ProductData.Initialised ? ProductData.ProductName : "BIMReview");
            xmlWriter.WriteEndElement();

            // Closes asset. The flush pushes the header to the file before the larger libraries
            // are written.
            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
        }
        #endregion
        #region Library Of Effects And Materials Section
        /// <summary>
        /// Writes one effect and one matching material for each distinct colour and transparency
        /// pair. For example, 500 visible members in 3 colours give Effect-0..Effect-2 and
        /// Material-0..Material-2.
        /// </summary>
        private Dictionary<EntityEffect, string> WriteLibraryEffectsAndMaterials(XmlTextWriter xmlWriter, string documentName, IEnumerable<Entity> documentEntities)
        {
            // Maps each distinct colour and transparency key to its material ID.
            // WriteNodeInstanceGeometry reads it to bind each entity's material.
            Dictionary<EntityEffect, string> effectMaterialIDs = new Dictionary<EntityEffect, string>();
            // Distinct and the dictionary lookups later rely on EntityEffect comparing by its
            // Color and Transparency values.
            IEnumerable<EntityEffect> documentEntityEffects = documentEntities.Select(entity => new EntityEffect { Color = entity.DisplayColor, Transparency = entity.Transparency }).Distinct();

            // Write Library of Effects
            xmlWriter.WriteStartElement("library_effects");
            // For example, a scene file My_Model.dae gives the library ID My_Model-Effects.
            string libraryEffectsIDName = documentName + @"-Effects";
            xmlWriter.WriteAttributeString("id", libraryEffectsIDName);
            xmlWriter.WriteAttributeString("name", libraryEffectsIDName);

            // Write detailed effect just once
            int entityEffectsCount = documentEntityEffects.Count();
            // Effect i and Material i are paired by index. Both loops must walk the distinct
            // effects in the same order so each material's instance_effect points at the right
            // effect.
            for (int i = 0; i < entityEffectsCount; ++i)
            {
                xmlWriter.WriteStartElement("effect");
                // IDs are numbered from 0 in the order the distinct keys are first met, for
                // example Effect-0, Effect-1, Effect-2.
                string effectIDName = String.Format(@"Effect-{0}", i);
                xmlWriter.WriteAttributeString("id", effectIDName);
                xmlWriter.WriteAttributeString("name", effectIDName);
                // ElementAt runs the deferred query again on every call. The pairing holds only
                // because the query gives the same order each time.
                WriteEffectProfile(xmlWriter, documentEntityEffects.ElementAt(i));
                xmlWriter.WriteEndElement();

                // The writer is flushed every 100 elements so large exports do not buffer the
                // whole library in memory.
                if (i % 100 == 0)
                    xmlWriter.Flush();
            }
            // Closes library_effects before library_materials opens, since both libraries are
            // siblings under the root.
            xmlWriter.WriteEndElement();

            xmlWriter.Flush();

            // Write Library of Materials

            xmlWriter.WriteStartElement("library_materials");
            string libraryMaterialsIDName = documentName + @"-Materials";
            xmlWriter.WriteAttributeString("id", libraryMaterialsIDName);
            xmlWriter.WriteAttributeString("name", libraryMaterialsIDName);
            for (int i = 0; i < entityEffectsCount; ++i)
            {
                xmlWriter.WriteStartElement("material");
                // Material IDs use the same counter as the effects, so Material-i is always
                // written next to a reference to #Effect-i.
                string materialIDName = String.Format(@"Material-{0}", i);
                xmlWriter.WriteAttributeString("id", materialIDName);
                xmlWriter.WriteAttributeString("name", materialIDName);
                xmlWriter.WriteStartElement("instance_effect");
                xmlWriter.WriteAttributeString("url", String.Format(@"#Effect-{0}", i));
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();

                // Add throws on a duplicate key. Distinct makes sure each effect appears only
                // once.
                effectMaterialIDs.Add(documentEntityEffects.ElementAt(i), materialIDName);

                // i % 100 == 0 is true for i = 0, 100, 200 and so on, so the first material also
                // triggers a flush.
                if (i % 100 == 0)
                    xmlWriter.Flush();
            }
            xmlWriter.WriteEndElement();

            xmlWriter.Flush();

            // Drops the deferred query. From here on the returned map is all that later passes
            // use.
            documentEntityEffects = null;

            return effectMaterialIDs;
        }

        /// <summary>
        /// Writes the effect body: a profile_COMMON element holding a technique with sid COMMON,
        /// which in turn holds the phong shading from WritePhongElement.
        /// </summary>
        private void WriteEffectProfile(XmlTextWriter xmlWriter, EntityEffect entityEffect)
        {
            xmlWriter.WriteStartElement("profile_COMMON");
            xmlWriter.WriteStartElement("technique");
            xmlWriter.WriteAttributeString("sid", "COMMON");

            WritePhongElement(xmlWriter, entityEffect);

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes fixed emission, ambient, specular and transparent colours, and takes the diffuse
        /// colour and the transparency value from the effect key. The children follow the schema's
        /// sequence for phong, so they must stay in this order.
        /// </summary>
        private void WritePhongElement(XmlTextWriter xmlWriter, EntityEffect entityEffect)
        {
            xmlWriter.WriteStartElement("phong");

            // Write Color Or Texture Types Sections.
            xmlWriter.WriteStartElement("emission");
            // Colours are RGBA floats from 0 to 1. Black emission and ambient leave the diffuse
            // colour as the only tint.
            xmlWriter.WriteElementString("color", "0.0 0.0 0.0 1");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("ambient");
            xmlWriter.WriteElementString("color", "0.0 0.0 0.0 1");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("diffuse");
            // Only R, G and B are read. The colour's own alpha is ignored, and the diffuse alpha
            // is fixed at 1.
            float[] floatColors = new float[3];
            // 8-bit channels are scaled into 0..1. For example, R=200 gives 200/255 = 0.784314
            // after rounding to 6 digits.
            floatColors[0] = entityEffect.Color.R / 255.0f;
            floatColors[1] = entityEffect.Color.G / 255.0f;
            floatColors[2] = entityEffect.Color.B / 255.0f;
            // InvariantCulture keeps '.' as the decimal mark whatever the user's locale, for
            // example 0.784314 and not 0,784314.
            xmlWriter.WriteElementString("color", String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} 1", Math.Round(floatColors[0], ColladaDigits), Math.Round(floatColors[1], ColladaDigits), Math.Round(floatColors[2], ColladaDigits)));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("specular");
            // The same mid-grey highlight is written for every effect. No shininess element is
            // written.
            xmlWriter.WriteElementString("color", "0.33 0.33 0.33 1");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("transparent");
            // An opaque white "transparent" colour makes the transparency float below the value
            // that sets the surface opacity.
            xmlWriter.WriteElementString("color", "1 1 1 1");
            xmlWriter.WriteEndElement();

            // The transparency value is written unrounded in invariant culture as a float, for
            // example 128 gives 0.5019608.
            xmlWriter.WriteStartElement("transparency");
            // Opacity is Transparency/255, the entity's alpha. For example, 255 gives 1 (fully
            // opaque), 128 gives about 0.502, and 0 gives 0.
            xmlWriter.WriteElementString("float", (entityEffect.Transparency / 255.0f).ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndElement();

            // Closes phong. WriteEffectProfile then closes technique and profile_COMMON.
            xmlWriter.WriteEndElement();
        }
        #endregion
        #region Library Of Geometries Section
        /// <summary>
        /// Writes one geometry for each distinct body among the visible entities and returns each
        /// body's geometry ID for the instances.
        /// </summary>
        private Dictionary<Body, string> WriteLibraryGeometries(XmlTextWriter xmlWriter, string documentName, IEnumerable<Entity> documentEntities, Dictionary<EntityEffect, string> effectMaterialIDs)
        {
            // Maps each body to its geometry ID. WriteNodeInstanceGeometry reads it for each
            // entity's url and for its material symbol.
            Dictionary<Body, string> bodyGeometryIDs = new Dictionary<Body, string>();
            // Distinct uses Body's equality, so entities whose bodies compare equal share one
            // geometry and are written once.
            IEnumerable<Body> documentBodies = documentEntities.Select(entity => entity.Body).Distinct();

            xmlWriter.WriteStartElement("library_geometries");
            // For example, My_Model-Geometry.
            string libraryIDName = documentName + @"-Geometry";
            xmlWriter.WriteAttributeString("id", libraryIDName);
            xmlWriter.WriteAttributeString("name", libraryIDName);

            // Geometry IDs run from Geometry-0 to Geometry-(count-1), in the order the distinct
            // bodies are first met among the visible entities.
            int entityCount = documentBodies.Count();
            for (int i = 0; i < entityCount; ++i)
            {
                xmlWriter.WriteStartElement("geometry");
                string geometryIDName = String.Format(@"Geometry-{0}", i);
                xmlWriter.WriteAttributeString("id", geometryIDName);
                xmlWriter.WriteAttributeString("name", geometryIDName);

                // Each geometry holds exactly one mesh. The geometry ID also prefixes that mesh's
                // sources, its vertices element and its material symbol.
                WriteMesh(xmlWriter, documentBodies.ElementAt(i), geometryIDName);
                xmlWriter.WriteEndElement();
                // Flushed after every geometry, since one mesh can be large.
                xmlWriter.Flush();

                // The ID is stored under the same body that was written, so the scene nodes can
                // find it in WriteNodeInstanceGeometry.
                bodyGeometryIDs.Add(documentBodies.ElementAt(i), geometryIDName);
            }

            xmlWriter.WriteEndElement();
            xmlWriter.Flush();

            documentBodies = null;

            return bodyGeometryIDs;
        }

        /// <summary>
        /// Writes the mesh children in the order the schema requires: the sources first, then
        /// vertices, then triangles.
        /// </summary>
        private void WriteMesh(XmlTextWriter xmlWriter, Body body, string geometryName)
        {
            xmlWriter.WriteStartElement("mesh");

            // Uses the medium detail solid when the body has one, and the high detail solid
            // otherwise.
            RenderableSolid renderableSolid = body.HasMediumDetailSolid ? body.GetMediumDetailSolid() : body.GetHighDetailSolid();

            // The positions source is written first. The vertices element refers to it by its ID.
            string positionsSourceName = WritePositionsSource(xmlWriter, renderableSolid, geometryName);

            // The normals source is not listed in vertices. The triangles' NORMAL input refers to
            // it directly.
            string normalsSourceName = WriteNormalsSource(xmlWriter, renderableSolid, geometryName);

            string verticesSourceName = WriteVerticesElement(xmlWriter, geometryName, positionsSourceName);

            // The triangles reuse the solid's own index list for both their VERTEX and NORMAL
            // inputs.
            WriteMeshTriangles(xmlWriter, geometryName, renderableSolid, verticesSourceName, normalsSourceName);

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes the source with id Geometry-n-Positions: a float_array of X Y Z values followed
        /// by a stride-3 accessor. Returns the source ID for the vertices element.
        /// </summary>
        private string WritePositionsSource(XmlTextWriter xmlWriter, RenderableSolid renderableSolid, string geometryName)
        {
            xmlWriter.WriteStartElement("source");
            string positionsSourceName = geometryName + "-Positions";
            xmlWriter.WriteAttributeString("id", positionsSourceName);

            // Positions and normals are read separately, but one index list is used for both
            // below, so they must be the same length and in the same order.
            List<Vector3> positions = renderableSolid.GetSafeVerticesList();

            // The float_array comes before technique_common inside the source, as the schema
            // orders them.
            string positionsArrayString = WriteVectorArray(xmlWriter, positions, positionsSourceName);

            // The count passed here is positions.Count, the number of vectors, not the number of
            // floats.
            WriteVectorSourceTechnique(xmlWriter, positions.Count, positionsArrayString);
            xmlWriter.WriteEndElement();

            return positionsSourceName;
        }

        /// <summary>
        /// Same layout as the positions source, using the -Normals suffix and the solid's normal
        /// list. Returns the source ID for the triangles' NORMAL input.
        /// </summary>
        private string WriteNormalsSource(XmlTextWriter xmlWriter, RenderableSolid renderableSolid, string geometryName)
        {
            xmlWriter.WriteStartElement("source");
            string normalsSourceName = geometryName + "-Normals";
            xmlWriter.WriteAttributeString("id", normalsSourceName);

            List<Vector3> normals = renderableSolid.GetSafeNormalsList();

            string normalsArrayString = WriteVectorArray(xmlWriter, normals, normalsSourceName);

            WriteVectorSourceTechnique(xmlWriter, normals.Count, normalsArrayString);
            xmlWriter.WriteEndElement();

            return normalsSourceName;
        }

        /// <summary>
        /// Writes one float_array for a list of 3D vectors and returns its ID, which is name +
        /// "-Array", for example Geometry-0-Positions-Array.
        /// </summary>
        private string WriteVectorArray(XmlTextWriter xmlWriter, List<Vector3> vectors, string name)
        {
            xmlWriter.WriteStartElement("float_array");
            string arrayId = name + "-Array";
            xmlWriter.WriteAttributeString("id", arrayId);
            // The count is scalar components, not vectors. For example, 100 vertices give
            // count="300".
            xmlWriter.WriteAttributeString("count", (vectors.Count * 3).ToString());
            xmlWriter.WriteAttributeString("magnitude", "0");

            StringBuilder stringBuilder = new StringBuilder();
            // An empty list gives count="0" and an element with empty text.
            foreach (Vector3 vector in vectors)
            {
                // Each component is rounded to ColladaDigits (6) places. For example,
                // 1234.56789012 is written as 1234.56789.
                stringBuilder.Append(Math.Round(vector.X, ColladaDigits).ToString(CultureInfo.InvariantCulture));
                stringBuilder.Append(' ');
                stringBuilder.Append(Math.Round(vector.Y, ColladaDigits).ToString(CultureInfo.InvariantCulture));
                stringBuilder.Append(' ');
                stringBuilder.Append(Math.Round(vector.Z, ColladaDigits).ToString(CultureInfo.InvariantCulture));
                stringBuilder.Append(' ');
            }
            // The trailing space after the last value is allowed, since float_array content is a
            // whitespace-separated list.
            xmlWriter.WriteValue(stringBuilder.ToString());
            // Clears the builder after its text has been handed to the writer.
            stringBuilder.Remove(0, stringBuilder.Length);
            xmlWriter.WriteEndElement();

            return arrayId;
        }

        /// <summary>
        /// Writes technique_common with an accessor that reads the float_array named by arrayID
        /// from offset 0, as X, Y, Z float triples.
        /// </summary>
        private void WriteVectorSourceTechnique(XmlTextWriter xmlWriter, int count, string arrayID)
        {
            xmlWriter.WriteStartElement("technique_common");
            xmlWriter.WriteStartElement("accessor");
            // The accessor count is in vectors, and stride 3 steps over X, Y, Z, so 300 floats
            // give count="100".
            xmlWriter.WriteAttributeString("count", count.ToString());
            xmlWriter.WriteAttributeString("offset", "0");
            xmlWriter.WriteAttributeString("source", '#' + arrayID);
            xmlWriter.WriteAttributeString("stride", "3");

            // The three params name the components in stride order: X is the first float of each
            // triple, Y the second and Z the third.
            xmlWriter.WriteStartElement("param");
            xmlWriter.WriteAttributeString("name", "X");
            xmlWriter.WriteAttributeString("type", "float");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("param");
            xmlWriter.WriteAttributeString("name", "Y");
            xmlWriter.WriteAttributeString("type", "float");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("param");
            xmlWriter.WriteAttributeString("name", "Z");
            xmlWriter.WriteAttributeString("type", "float");
            xmlWriter.WriteEndElement();

            // Closes accessor, then technique_common.
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes vertices with id Geometry-n-Vertices and a single POSITION input pointing at the
        /// positions source. Returns that ID for the triangles' VERTEX input.
        /// </summary>
        private string WriteVerticesElement(XmlTextWriter xmlWriter, string geometryName, string positionsSourceName)
        {
            xmlWriter.WriteStartElement("vertices");
            string verticesName = geometryName + "-Vertices";
            xmlWriter.WriteAttributeString("id", verticesName);

            xmlWriter.WriteStartElement("input");
            xmlWriter.WriteAttributeString("semantic", "POSITION");
            xmlWriter.WriteAttributeString("source", '#' + positionsSourceName);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();

            return verticesName;
        }

        private void WriteMeshTriangles(XmlTextWriter xmlWriter, string geometryName, RenderableSolid sourceSolid, string verticesSourceName, string normalsSourceName)
        {
            // The same index list serves positions and normals. The count attribute uses integer
            // division, so a list whose length is not a multiple of 3 is rounded down, for example
            // 38 indices give count="12".
            List<uint> indices = sourceSolid.GetSafeIndicesList();
            xmlWriter.WriteStartElement("triangles");
            // This symbol ("Material" + geometry ID, e.g. "MaterialGeometry-3") is the name each
            // instance binds. It must match the symbol written in WriteNodeInstanceGeometry.
            xmlWriter.WriteAttributeString("material", "Material" + geometryName);
            // Each triangle takes three indices. For example, 36 indices give count="12".
            xmlWriter.WriteAttributeString("count", (indices.Count / 3).ToString());

            xmlWriter.WriteStartElement("input");
            xmlWriter.WriteAttributeString("semantic", "VERTEX");
            xmlWriter.WriteAttributeString("source", '#' + verticesSourceName);
            // Offset 0 means the first index of each pair in <p> picks the vertex.
            xmlWriter.WriteAttributeString("offset", "0");
            xmlWriter.WriteAttributeString("set", "0");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("input");
            xmlWriter.WriteAttributeString("semantic", "NORMAL");
            xmlWriter.WriteAttributeString("source", '#' + normalsSourceName);
            // Normals use offset 1, so each corner in <p> holds two indices: vertex first, then
            // normal.
            xmlWriter.WriteAttributeString("offset", "1");
            xmlWriter.WriteAttributeString("set", "0");
            xmlWriter.WriteEndElement();

            StringBuilder stringBuilder = new StringBuilder();
            // Each index is written twice because vertex and normal share the same index. For
            // example, indices 0 1 2 become "0 0 1 1 2 2".
            foreach (uint indexPosition in indices)
            {
                stringBuilder.Append(indexPosition);
                stringBuilder.Append(' ');
                stringBuilder.Append(indexPosition);
                stringBuilder.Append(' ');
            }
            // <p> holds twice as many numbers as the solid has indices, for example 36 indices
            // give 72 numbers describing 12 triangles.
            xmlWriter.WriteElementString("p", stringBuilder.ToString());
            stringBuilder.Remove(0, stringBuilder.Length);

            // Closes triangles. WriteMesh then closes the mesh.
            xmlWriter.WriteEndElement();
        }
        #endregion
        #region Library Visual Scene
        /// <summary>
        /// Writes the single visual scene that holds every model node and returns its ID, which the
        /// top-level &lt;scene&gt; element refers to.
        /// </summary>
        private string WriteLibraryVisualScene(XmlTextWriter xmlWriter, IEnumerable<Entity> documentEntities,
            string documentName, Dictionary<EntityEffect, string> effectMaterialIDs, Dictionary<Body, string> bodyGeometryIDs)
        {
            // For example, My_Model-StruWalkerScene. This is both the visual scene's id and the
            // method's return value.
            string sceneName = documentName + @"-StruWalkerScene";
            xmlWriter.WriteStartElement("library_visual_scenes");
            xmlWriter.WriteStartElement("visual_scene");
            xmlWriter.WriteAttributeString("id", sceneName);
            xmlWriter.WriteAttributeString("name", sceneName);

            // Every model node goes directly under this one visual_scene, with entity nodes nested
            // one level below.
            WriteModelNodes(xmlWriter, documentEntities, effectMaterialIDs, bodyGeometryIDs);

            // Closes visual_scene, then library_visual_scenes.
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            return sceneName;
        }

        /// <summary>
        /// Writes one node per parent model, carrying that model's transform, and nests one node
        /// for each of its visible entities inside it.
        /// </summary>
        private void WriteModelNodes(XmlTextWriter xmlWriter, IEnumerable<Entity> documentEntities, Dictionary<EntityEffect, string> effectMaterialIDs, Dictionary<Body, string> bodyGeometryIDs)
        {
            // Entities are grouped by their parent model so that each model becomes one node. That
            // node's matrix applies to all of its entity nodes.
            var groupByModel = documentEntities.GroupBy(entity => entity.ParentModel).Select(
                   entityGroup => new { Model = entityGroup.First().ParentModel, Entities = entityGroup });

            // Groups come out in the order each model is first met among the visible entities. A
            // model with no visible entity gets no node.
            foreach (var modelGroup in groupByModel)
            {
                // The model name is used directly as the node id and name.
                string modelName = modelGroup.Model.Name + @"-Model";
                xmlWriter.WriteStartElement("node");
                xmlWriter.WriteAttributeString("id", modelName);
                xmlWriter.WriteAttributeString("name", modelName);

                Matrix4 transform = modelGroup.Model.ModelTransform;
                // The transform is transposed before it is flattened, so its 16 values come out in
                // the row order that the COLLADA matrix element reads.
                transform.Transpose();
                // A copy of the transform is changed here, not the model's own matrix, if Matrix4
                // is a value type. The entity loop works the same way.
                double[] values = transform.ToArray();
                // COLLADA's matrix element expects 16 space-separated values.
                string transformString = String.Empty;
                foreach (var val in values)
                {
                    // An empty string marks the first value, so the list has no leading space and
                    // exactly one space between values.
                    if (transformString == String.Empty)
                        transformString = Math.Round(val, ColladaDigits).ToString(CultureInfo.InvariantCulture);
                    else
                        transformString += ' ' + Math.Round(val, ColladaDigits).ToString(CultureInfo.InvariantCulture);
                }
                xmlWriter.WriteElementString("matrix", transformString);

                // The group is copied to a list so that WriteEntityNodes can index it by position.
                WriteEntityNodes(xmlWriter, modelGroup.Entities.ToList(), effectMaterialIDs, bodyGeometryIDs);
                // Closes the model node after its entity nodes, so they are its children and the
                // viewer composes their matrices with the model's matrix.
                xmlWriter.WriteEndElement();

                // Flushes once per model, after all of its entity nodes.
                xmlWriter.Flush();
            }
        }

        /// <summary>
        /// Writes one child node per entity, in list order, each holding the entity's transform and
        /// a geometry instance bound to its material.
        /// </summary>
        private void WriteEntityNodes(XmlTextWriter xmlWriter, List<Entity> modelEntities, Dictionary<EntityEffect, string> effectMaterialIDs, Dictionary<Body, string> bodyGeometryIDs)
        {
            int entityCount = modelEntities.Count;
            for (int i = 0; i < entityCount; ++i)
            {
                // Entity node IDs are numbered within each model and start again at Entity-0 for
                // every model.
                string entityNodeName = "Entity-" + i.ToString();
                xmlWriter.WriteStartElement("node");
                xmlWriter.WriteAttributeString("id", entityNodeName);
                xmlWriter.WriteAttributeString("name", entityNodeName);

                Entity entity = modelEntities[i];
                // The viewer applies this matrix inside the model node, composed with the model
                // node's matrix above it.
                Matrix4 transform = entity.EntityTransform;
                // Transposed, flattened, rounded and joined the same way as the model transform.
                transform.Transpose();
                double[] values = transform.ToArray();
                string transformString = String.Empty;
                foreach (var val in values)
                {
                    if (transformString == String.Empty)
                        transformString = Math.Round(val, ColladaDigits).ToString(CultureInfo.InvariantCulture);
                    else
                        transformString += ' ' + Math.Round(val, ColladaDigits).ToString(CultureInfo.InvariantCulture);
                }
                xmlWriter.WriteElementString("matrix", transformString);

                // Written after the matrix, because a node's transforms must come before its
                // instances in the schema.
                WriteNodeInstanceGeometry(xmlWriter, entityNodeName, entity, effectMaterialIDs, bodyGeometryIDs);

                xmlWriter.WriteEndElement();

                // Flushed every 50 entity nodes to keep the writer's buffer small.
                if (i % 50 == 0)
                    xmlWriter.Flush();
            }
        }

        /// <summary>
        /// Writes instance_geometry for one entity. It points at the geometry of the entity's body
        /// and binds that geometry's material symbol to the material for the entity's colour and
        /// transparency.
        /// </summary>
        private void WriteNodeInstanceGeometry(XmlTextWriter xmlWriter, string nodeName, Entity entity,
            Dictionary<EntityEffect, string> effectMaterialIDs, Dictionary<Body, string> bodyGeometryIDs)
        {
            xmlWriter.WriteStartElement("instance_geometry");
            // The indexer throws if the body has no geometry. This does not happen because
            // geometries were written from the same filtered entity set.
            xmlWriter.WriteAttributeString("url", '#' + bodyGeometryIDs[entity.Body]);
            {
                // bind_material, then technique_common, then instance_material is the path COLLADA
                // uses to map a mesh's material symbol to a material.
                xmlWriter.WriteStartElement("bind_material");
                xmlWriter.WriteStartElement("technique_common");
                {

                    xmlWriter.WriteStartElement("instance_material");
                    // The key is rebuilt from the same two fields used to build the material
                    // library, so value equality finds the material written for it.
                    EntityEffect entityEffect = new EntityEffect { Color = entity.DisplayColor, Transparency = entity.Transparency };
                    // The target looks like #Material-2, the material written for this colour and
                    // transparency pair. A missing key throws KeyNotFoundException, which
                    // ManualWriteColladaFile turns into a false result.
                    xmlWriter.WriteAttributeString("target", '#' + effectMaterialIDs[entityEffect]);
                    // This symbol must match the material attribute on this geometry's
                    // <triangles>, or the material is not bound to the mesh.
                    xmlWriter.WriteAttributeString("symbol", "Material" + bodyGeometryIDs[entity.Body]);
                    // Closes instance_material. The next three calls close technique_common,
                    // bind_material and instance_geometry.
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }
        #endregion
        #region Not Used

        /// <summary>
        /// Builds the whole scene as an object tree from the Collada library and saves it in one
        /// call. It returns false on any exception. Unlike the streamed writer, it takes every
        /// entity, hidden ones included.
        /// </summary>
        private bool WriteAlternativeColladaFile(string fileName, StruWalkerDocument document)
        {
            try
            {
                // Root object. Its libraries, scene, asset and version are attached near the end,
                // just before saving.
                Collada loCollada = new Collada();

                LibraryGeometries loLibraryGeometries = new LibraryGeometries();
                // Library IDs use the target file name without extension as their prefix, for
                // example My_Model-Geometry and My_Model-Effects.
                loLibraryGeometries.ID = Path.GetFileNameWithoutExtension(fileName) + "-Geometry";
                loLibraryGeometries.Name = loLibraryGeometries.ID;

                LibraryEffects loLibraryEffects = new LibraryEffects();
                loLibraryEffects.ID = Path.GetFileNameWithoutExtension(fileName) + "-Effects";
                loLibraryEffects.Name = loLibraryEffects.ID;

                LibraryMaterials loLibraryMaterials = new LibraryMaterials();
                loLibraryMaterials.ID = Path.GetFileNameWithoutExtension(fileName) + "-Materials";
                loLibraryMaterials.Name = loLibraryMaterials.ID;

                LibraryNodes loLibraryNodes = new LibraryNodes();
                loLibraryNodes.ID = Path.GetFileNameWithoutExtension(fileName) + "-Nodes";
                loLibraryNodes.Name = loLibraryNodes.ID;

                LibraryVisualScenes loLibraryVisualScenes = new LibraryVisualScenes();
                VisualScene loVisualScene = new VisualScene();
                loVisualScene.ID = Path.GetFileNameWithoutExtension(fileName) + "-StruWalkerScene";
                loVisualScene.Name = loVisualScene.ID;

                // One node per model, in document order. Slot i holds the model at index i in
                // document.Models.
                loVisualScene.Node = new StruMIS.BIMReview.Interop.Collada.Core.Scene.Node[document.Models.Count];
                for (int i = 0; i < document.Models.Count; ++i)
                {
                    StruWalkerModel model = document.Models[i];
                    StruMIS.BIMReview.Interop.Collada.Core.Scene.Node modelNode = new StruMIS.BIMReview.Interop.Collada.Core.Scene.Node();
                    modelNode.ID = model.Name + "-StruWalkerModel";
                    modelNode.Name = modelNode.ID;
                    // Each model node gets one slot per entity of that model. The slots are filled
                    // below at the entity's index in its model's entity list.
                    modelNode.Nodes = new StruMIS.BIMReview.Interop.Collada.Core.Scene.Node[model.Entities.Count];
                    modelNode.Type = NodeType.Join;
                    loVisualScene.Node[i] = modelNode;
                }

                // No Hidden filter is applied here, so every entity of every model is included.
                IEnumerable<Entity> documentEntities = document.Models.SelectMany(model => model.Entities);

                // The two maps are chained: an effect key gives its effect ID, and that effect ID
                // gives its material ID.
                Dictionary<EntityEffect, string> effectMaterialIDs = new Dictionary<EntityEffect, string>();
                Dictionary<string, string> materialEffectIDs = new Dictionary<string, string>();

                // Uses the same colour and transparency key as the streamed writer, made distinct
                // by value.
                IEnumerable<EntityEffect> documentEntityEffects = documentEntities.Select(entity => new EntityEffect { Color = entity.DisplayColor, Transparency = entity.Transparency }).Distinct();
                // Both arrays are sized to the number of distinct keys. Each Count call enumerates
                // the query again.
                loLibraryEffects.Effect = new StruMIS.BIMReview.Interop.Collada.FX.Effects.Effect[documentEntityEffects.Count()];
                loLibraryMaterials.Material = new StruMIS.BIMReview.Interop.Collada.FX.Materials.Material[documentEntityEffects.Count()];
                for (int i = 0; i < documentEntityEffects.Count(); ++i)
                {
                    // Effect i and material i are built together from the same key, so the pairing
                    // by index holds.
                    EntityEffect entityEffect = documentEntityEffects.ElementAt(i);

                    StruMIS.BIMReview.Interop.Collada.FX.Effects.Effect effect = CreateColladaEffectFromEntity(entityEffect.Color, entityEffect.Transparency, i);
                    loLibraryEffects.Effect[i] = effect;
                    effectMaterialIDs.Add(entityEffect, effect.ID);

                    StruMIS.BIMReview.Interop.Collada.FX.Materials.Material material = CreateColladaMaterialFromEntityEffect(i, loLibraryEffects.Effect[i]);
                    loLibraryMaterials.Material[i] = material;
                    materialEffectIDs.Add(effect.ID, material.ID);
                }

                Dictionary<Body, string> bodyGeometryIDs = new Dictionary<Body, string>();

                IEnumerable<Body> documentBodies = documentEntities.Select(entity => entity.Body).Distinct();
                // One geometry per distinct body, each built by CreateColladaGeometryFromBody from
                // the body's high detail solid.
                loLibraryGeometries.Geometry = new StruMIS.BIMReview.Interop.Collada.Core.Geometry.Geometry[documentBodies.Count()];
                for (int i = 0; i < documentBodies.Count(); ++i)
                {
                    Body body = documentBodies.ElementAt(i);

                    StruMIS.BIMReview.Interop.Collada.Core.Geometry.Geometry entityGeometry = CreateColladaGeometryFromBody(body, i);
                    loLibraryGeometries.Geometry[i] = entityGeometry;
                    bodyGeometryIDs.Add(body, entityGeometry.ID);
                }

                // Entities are walked in order. i doubles as the node number, so the fourth entity
                // gets StruWalkerEntity3.
                for (int i = 0; i < documentEntities.Count(); ++i)
                {
                    Entity entity = documentEntities.ElementAt(i);

                    // Add Effect and Material
                    EntityEffect entityEffect = new EntityEffect { Color = entity.DisplayColor, Transparency = entity.Transparency };


                    // Create the visual model node
                    StruMIS.BIMReview.Interop.Collada.Core.Scene.Node entityNode = new StruMIS.BIMReview.Interop.Collada.Core.Scene.Node();
                    entityNode.ID = String.Format("StruWalkerEntity{0}", i);
                    entityNode.Name = entityNode.ID;

                    // The entity's material ID is found in two steps, for example key to
                    // Entity2-Effect, then Entity2-Effect to Entity2-Material. That ID is set on
                    // the first triangles of the body's geometry.
                    loLibraryGeometries.Geometry.First(geometry => geometry.ID == bodyGeometryIDs[entity.Body]).Mesh.Triangles[0].Material = materialEffectIDs[effectMaterialIDs[entityEffect]];

                    // Adds the geometry instance, the bound material and the transposed transform
                    // to the entity node.
                    AddInstancesToEntityNode(entity.EntityTransform, entityNode, bodyGeometryIDs[entity.Body], materialEffectIDs[effectMaterialIDs[entityEffect]]);

                    // With several models, the entity's parent is found in the document's list to
                    // get the model node's index. With a single model, node 0 is used directly.
                    if (document.Models.Count > 1)
                    {
                        StruWalkerModel parentModel = document.Models.Where(model => model == entity.ParentModel).FirstOrDefault();
                        if (parentModel != null)
                        {
                            int parentModelIndex = document.Models.IndexOf(parentModel);
                            // The slot is the entity's index in its parent model's full entity
                            // list.
                            loVisualScene.Node[parentModelIndex].Nodes[entity.ParentModel.Entities.IndexOf(entity)] = entityNode;
                        }
                    }
                    else
                    {
                        loVisualScene.Node[0].Nodes[entity.ParentModel.Entities.IndexOf(entity)] = entityNode;
                    }
                }

                // A single visual scene holds all the model nodes.
                loLibraryVisualScenes.VisualScene = new StruMIS.BIMReview.Interop.Collada.Core.Scene.VisualScene[1] { loVisualScene };

                loCollada.Geometries = loLibraryGeometries;
                loCollada.Effects = loLibraryEffects;
                loCollada.Materials = loLibraryMaterials;
                loCollada.VisualScenes = loLibraryVisualScenes;

                Scene loScene = new Scene();
                loScene.VisualScene = new InstanceVisualScene();
                // The scene instance refers to the visual scene by '#' followed by its ID.
                loScene.VisualScene.URL = "#" + loVisualScene.ID;
                loCollada.Scene = loScene;

                Asset loAsset = new Asset();
                // Only the creation time is set on this asset.
                loAsset.Created = DateTime.Now;
                loAsset.UpAxis = "Z_UP";

                AssetContributor loAssetContributor = new AssetContributor();
                loAssetContributor.AuthoringTool = ProductData.Initialised ? ProductData.ProductName : "BIMReview";
                loAsset.Contributor = new AssetContributor[1] { loAssetContributor };

                AssetUnit loAssetUnit = new AssetUnit();
                loAssetUnit.Name = "millimeter";
                // Uses the same millimetre unit, 0.001 metres per unit, and the same Z-up axis as
                // the streamed writer's asset.
                loAssetUnit.Meter = 0.001;
                loAsset.Unit = loAssetUnit;
                loCollada.Asset = loAsset;

                loCollada.Version = "1.4.1";

                // The library writes the object tree to fileName. Any exception it throws is
                // caught below.
                Collada.SaveColladaFile(loCollada, fileName);

                loCollada = null;
                return true;
            }
            catch (Exception)
            {
                // Any exception gives false and is discarded.
                return false;
            }
        }

        /// <summary>
        /// Builds a scene from the control field's document with one geometry, one effect and one
        /// material per visible entity, rather than per distinct body or colour, and saves it
        /// through the Collada library. Returns false on any exception.
        /// </summary>
        private bool WriteColladaFile(string fileName)
        {
            try
            {
                Collada loCollada = new Collada();

                LibraryGeometries loLibraryGeometries = new LibraryGeometries();
                loLibraryGeometries.ID = Path.GetFileNameWithoutExtension(fileName) + "-Geometry";
                loLibraryGeometries.Name = loLibraryGeometries.ID;

                LibraryEffects loLibraryEffects = new LibraryEffects();
                loLibraryEffects.ID = Path.GetFileNameWithoutExtension(fileName) + "-Effects";
                loLibraryEffects.Name = loLibraryEffects.ID;

                LibraryMaterials loLibraryMaterials = new LibraryMaterials();
                loLibraryMaterials.ID = Path.GetFileNameWithoutExtension(fileName) + "-Materials";
                loLibraryMaterials.Name = loLibraryMaterials.ID;

                LibraryNodes loLibraryNodes = new LibraryNodes();
                loLibraryNodes.ID = Path.GetFileNameWithoutExtension(fileName) + "-Nodes";
                loLibraryNodes.Name = loLibraryNodes.ID;

                LibraryVisualScenes loLibraryVisualScenes = new LibraryVisualScenes();
                VisualScene loVisualScene = new VisualScene();
                loVisualScene.ID = Path.GetFileNameWithoutExtension(fileName) + "-StruWalkerScene";
                loVisualScene.Name = loVisualScene.ID;

                // The model nodes come from the document held by the control field, not from a
                // parameter.
                loVisualScene.Node = new StruMIS.BIMReview.Interop.Collada.Core.Scene.Node[mStruWalkerControl.StruWalkerDocument.Models.Count];
                for (int i = 0; i < mStruWalkerControl.StruWalkerDocument.Models.Count; ++i)
                {
                    StruWalkerModel model = mStruWalkerControl.StruWalkerDocument.Models[i];
                    StruMIS.BIMReview.Interop.Collada.Core.Scene.Node modelNode = new StruMIS.BIMReview.Interop.Collada.Core.Scene.Node();
                    modelNode.ID = model.Name + "-StruWalkerModel";
                    modelNode.Name = modelNode.ID;
                    modelNode.Nodes = new StruMIS.BIMReview.Interop.Collada.Core.Scene.Node[model.Entities.Count];
                    modelNode.Type = NodeType.Join;
                    loVisualScene.Node[i] = modelNode;
                }

                // Hidden entities are left out here, as in the streamed writer.
                IEnumerable<Entity> documentEntities = mStruWalkerControl.StruWalkerDocument.Models.SelectMany(model => model.Entities).Where(entity => !entity.Hidden);
                // Count enumerates the filtered query once. The three library arrays share this
                // size and this index.
                int documentEntityCount = documentEntities.Count();
                loLibraryGeometries.Geometry = new StruMIS.BIMReview.Interop.Collada.Core.Geometry.Geometry[documentEntityCount];
                loLibraryEffects.Effect = new StruMIS.BIMReview.Interop.Collada.FX.Effects.Effect[documentEntityCount];
                loLibraryMaterials.Material = new StruMIS.BIMReview.Interop.Collada.FX.Materials.Material[documentEntityCount];
                // Entity i gets geometry Entity{i}, effect Entity{i}-Effect and material
                // Entity{i}-Material, for example Entity4, Entity4-Effect and Entity4-Material.
                for (int i = 0; i < documentEntityCount; ++i)
                {
                    Entity entity = documentEntities.ElementAt(i);
                    StruMIS.BIMReview.Interop.Collada.Core.Geometry.Geometry entityGeometry = CreateColladaGeometryFromBody(entity.Body, i);
                    loLibraryGeometries.Geometry[i] = entityGeometry;

                    // Add Effect and Material
                    StruMIS.BIMReview.Interop.Collada.FX.Effects.Effect effect = CreateColladaEffectFromEntity(entity.DisplayColor, entity.Transparency, i);
                    loLibraryEffects.Effect[i] = effect;
                    StruMIS.BIMReview.Interop.Collada.FX.Materials.Material material = CreateColladaMaterialFromEntityEffect(i, loLibraryEffects.Effect[i]);
                    loLibraryMaterials.Material[i] = material;

                    // Create the visual model node
                    StruMIS.BIMReview.Interop.Collada.Core.Scene.Node entityNode = new StruMIS.BIMReview.Interop.Collada.Core.Scene.Node();
                    entityNode.ID = String.Format("StruWalkerEntity{0}", i);
                    entityNode.Name = entityNode.ID;
                    // The triangles' material symbol is the material's name, which
                    // CreateColladaMaterialFromEntityEffect sets equal to its ID.
                    loLibraryGeometries.Geometry[i].Mesh.Triangles[0].Material = material.Name;

                    // The node binds that same ID as both symbol and target, so it matches the
                    // symbol just set on the triangles.
                    AddInstancesToEntityNode(entity.EntityTransform, entityNode, loLibraryGeometries.Geometry[i].ID, loLibraryMaterials.Material[i].ID);

                    // The entity node lands in its model's slot at the entity's index among all of
                    // that model's entities, hidden ones included.
                    if (mStruWalkerControl.StruWalkerDocument.Models.Count > 1)
                    {
                        StruWalkerModel parentModel = mStruWalkerControl.StruWalkerDocument.Models.Where(model => model == entity.ParentModel).FirstOrDefault();
                        if (parentModel != null)
                        {
                            int parentModelIndex = mStruWalkerControl.StruWalkerDocument.Models.IndexOf(parentModel);
                            loVisualScene.Node[parentModelIndex].Nodes[entity.ParentModel.Entities.IndexOf(entity)] = entityNode;
                        }
                    }
                    else
                    {
                        loVisualScene.Node[0].Nodes[entity.ParentModel.Entities.IndexOf(entity)] = entityNode;
                    }
                }

                loLibraryVisualScenes.VisualScene = new StruMIS.BIMReview.Interop.Collada.Core.Scene.VisualScene[1] { loVisualScene };

                loCollada.Geometries = loLibraryGeometries;
                loCollada.Effects = loLibraryEffects;
                loCollada.Materials = loLibraryMaterials;
                loCollada.VisualScenes = loLibraryVisualScenes;

                Scene loScene = new Scene();
                loScene.VisualScene = new InstanceVisualScene();
                loScene.VisualScene.URL = "#" + loVisualScene.ID;
                loCollada.Scene = loScene;

                Asset loAsset = new Asset();
                loAsset.Created = DateTime.Now;
                loAsset.UpAxis = "Z_UP";

                AssetContributor loAssetContributor = new AssetContributor();
                loAssetContributor.AuthoringTool = ProductData.Initialised ? ProductData.ProductName : "BIMReview";
                loAsset.Contributor = new AssetContributor[1] { loAssetContributor };

                AssetUnit loAssetUnit = new AssetUnit();
                loAssetUnit.Name = "millimeter";
                loAssetUnit.Meter = 0.001;
                loAsset.Unit = loAssetUnit;
                loCollada.Asset = loAsset;

                loCollada.Version = "1.4.1";

                Collada.SaveColladaFile(loCollada, fileName);

                loCollada = null;
                return true;
            }
            catch
            {
                // A bare catch: any exception gives false.
                return false;
            }
        }

        /// <summary>
        /// Builds a mesh object for a body with geometry ID Entity{index}, for example Entity7. Its
        /// sources, vertices and single triangles list all take their IDs from that geometry ID.
        /// </summary>
        private StruMIS.BIMReview.Interop.Collada.Core.Geometry.Geometry CreateColladaGeometryFromBody(Body body, int index)
        {
            // Always uses the high detail solid, whereas the streamed writer prefers the medium
            // detail solid when the body has one.
            RenderableSolid sourceSolid = body.GetHighDetailSolid();

            StruMIS.BIMReview.Interop.Collada.Core.Geometry.Geometry loGeometry = new StruMIS.BIMReview.Interop.Collada.Core.Geometry.Geometry();
            loGeometry.ID = "Entity" + index;
            loGeometry.Name = loGeometry.ID;

            Mesh loMesh = new Mesh();

            Source loPositionsSource = GetEntitySolidPositionsSource(loGeometry, sourceSolid);
            Source loNormalsSource = GetEntitySolidNormalsSource(loGeometry, sourceSolid);
            Source loTextureCoordinatesSource = GetEntitySolidTexCoordsSource(loGeometry, sourceSolid);
            // Three sources are attached to the mesh: positions, normals and texture coordinates.
            loMesh.Source = new Source[3] { loPositionsSource, loNormalsSource, loTextureCoordinatesSource };

            // Vertices
            Vertices loVertices = new Vertices();
            // For example Entity7-Vertices, which refers to Entity7-Positions through its POSITION
            // input.
            loVertices.ID = loGeometry.ID + "-Vertices";
            InputUnshared loVertexInput = new InputUnshared();
            loVertexInput.Semantic = InputSemantic.POSITION;
            loVertexInput.Source = "#" + loPositionsSource.ID;
            loVertices.Input = new InputUnshared[1] { loVertexInput };
            loMesh.Vertices = loVertices;

            // Triangles
            Triangles loTriangles = new Triangles();
            List<uint> indices = sourceSolid.GetSafeIndicesList();
            // Triangle count by integer division, for example 36 indices give 12.
            loTriangles.Count = indices.Count / 3;
            StruMIS.BIMReview.Interop.Collada.Helpers.IntArrayString intArray = new StruMIS.BIMReview.Interop.Collada.Helpers.IntArrayString();
            // Each index is added twice, once per input offset, so 0 1 2 becomes "0 0 1 1 2 2".
            // The first value is set rather than appended, so the string has no leading space.
            foreach (uint indexPosition in indices)
            {
                if (String.IsNullOrEmpty(intArray.ValueString))
                {
                    intArray.ValueString = indexPosition.ToString();
                    intArray.ValueString += " " + indexPosition.ToString();
                }
                else
                {
                    intArray.ValueString += " " + indexPosition.ToString();
                    intArray.ValueString += " " + indexPosition.ToString();
                }
            }
            loTriangles.P = intArray;
            // The VERTEX input at offset 0 and the NORMAL input at offset 1 match the two copies
            // of each index in P.
            InputShared loTriangleInput1 = new InputShared();
            loTriangleInput1.Semantic = InputSemantic.VERTEX;
            loTriangleInput1.Source = "#" + loVertices.ID;
            loTriangleInput1.Offset = 0;
            InputShared loTriangleInput2 = new InputShared();
            loTriangleInput2.Semantic = InputSemantic.NORMAL;
            loTriangleInput2.Source = "#" + loNormalsSource.ID;
            loTriangleInput2.Offset = 1;
            InputShared loTriangleInput3 = new InputShared();
            loTriangleInput3.Semantic = InputSemantic.TEXCOORD;
            loTriangleInput3.Source = "#" + loTextureCoordinatesSource.ID;
            loTriangleInput3.Offset = 2;
            loTriangles.Input = new InputShared[2] { loTriangleInput1, loTriangleInput2 };
            loMesh.Triangles = new Triangles[1] { loTriangles };

            loGeometry.Mesh = loMesh;

            return loGeometry;
        }

        /// <summary>
        /// Builds a positions source with ID geometry ID + "-Positions". Its float array holds X Y
        /// Z for each vertex, rounded to 6 places, and its accessor counts vectors.
        /// </summary>
        private Source GetEntitySolidPositionsSource(StruMIS.BIMReview.Interop.Collada.Core.Geometry.Geometry entityGeometry, RenderableSolid entitySolid)
        {
            Source loPositionsSource = new Source();
            loPositionsSource.ID = entityGeometry.ID + "-Positions";

            FloatArray loPositionsFloatArray = new FloatArray();
            loPositionsFloatArray.ID = loPositionsSource.ID + "-Array";
            List<Vector3> positions = entitySolid.GetSafeVerticesList();
            // Three floats per vector, for example 100 vertices give 300.
            loPositionsFloatArray.Count = positions.Count * 3;
            loPositionsFloatArray.Digits = 6;
            foreach (Vector3 position in positions)
            {
                // The first vector starts the string and later ones are appended with a leading
                // space, so the values are separated by single spaces.
                if (String.IsNullOrEmpty(loPositionsFloatArray.ValueString) || loPositionsFloatArray.ValueString.Length == 0)
                {
                    loPositionsFloatArray.ValueString = Math.Round(position.X, loPositionsFloatArray.Digits).ToString();
                    loPositionsFloatArray.ValueString += " " + Math.Round(position.Y, loPositionsFloatArray.Digits).ToString();
                    loPositionsFloatArray.ValueString += " " + Math.Round(position.Z, loPositionsFloatArray.Digits).ToString();
                }
                else
                {
                    loPositionsFloatArray.ValueString += " " + Math.Round(position.X, loPositionsFloatArray.Digits).ToString();
                    loPositionsFloatArray.ValueString += " " + Math.Round(position.Y, loPositionsFloatArray.Digits).ToString();
                    loPositionsFloatArray.ValueString += " " + Math.Round(position.Z, loPositionsFloatArray.Digits).ToString();
                }
            }

            // The accessor count is the number of vectors, cast to uint for the library's
            // Accessor.
            loPositionsSource.TechniqueCommon = GetPositionsSourceTechnique(loPositionsFloatArray.ID, (uint)positions.Count);

            loPositionsSource.FloatArray = loPositionsFloatArray;

            // The list is cleared after its values have been copied into the string.
            positions.Clear();
            return loPositionsSource;
        }

        /// <summary>
        /// Same layout as the positions source, using the solid's normal list and the -Normals
        /// suffix. It reuses the X, Y, Z accessor builder.
        /// </summary>
        private Source GetEntitySolidNormalsSource(StruMIS.BIMReview.Interop.Collada.Core.Geometry.Geometry entityGeometry, RenderableSolid entitySolid)
        {
            Source loNormalsSource = new Source();
            loNormalsSource.ID = entityGeometry.ID + "-Normals";

            FloatArray loNormalsFloatArray = new FloatArray();
            loNormalsFloatArray.ID = loNormalsSource.ID + "-Array";
            List<Vector3> normals = entitySolid.GetSafeNormalsList();
            loNormalsFloatArray.Count = normals.Count * 3;
            loNormalsFloatArray.Digits = 6;
            foreach (Vector3 normal in normals)
            {
                if (String.IsNullOrEmpty(loNormalsFloatArray.ValueString) || loNormalsFloatArray.ValueString.Length == 0)
                {
                    loNormalsFloatArray.ValueString = Math.Round(normal.X, loNormalsFloatArray.Digits).ToString();
                    loNormalsFloatArray.ValueString += " " + Math.Round(normal.Y, loNormalsFloatArray.Digits).ToString();
                    loNormalsFloatArray.ValueString += " " + Math.Round(normal.Z, loNormalsFloatArray.Digits).ToString();
                }
                else
                {
                    loNormalsFloatArray.ValueString += " " + Math.Round(normal.X, loNormalsFloatArray.Digits).ToString();
                    loNormalsFloatArray.ValueString += " " + Math.Round(normal.Y, loNormalsFloatArray.Digits).ToString();
                    loNormalsFloatArray.ValueString += " " + Math.Round(normal.Z, loNormalsFloatArray.Digits).ToString();
                }
            }

            loNormalsSource.TechniqueCommon = GetPositionsSourceTechnique(loNormalsFloatArray.ID, (uint)normals.Count);

            loNormalsSource.FloatArray = loNormalsFloatArray;

            normals.Clear();
            return loNormalsSource;
        }

        /// <summary>
        /// Builds a two-component source with the -UVs suffix from the solid's texture coordinates.
        /// </summary>
        private Source GetEntitySolidTexCoordsSource(StruMIS.BIMReview.Interop.Collada.Core.Geometry.Geometry entityGeometry, RenderableSolid entitySolid)
        {
            Source loUVsSource = new Source();
            loUVsSource.ID = entityGeometry.ID + "-UVs";

            FloatArray loUVsFloatArray = new FloatArray();
            loUVsFloatArray.ID = loUVsSource.ID + "-Array";
            List<Vector2> texCoords = entitySolid.GetSafeTexCoordsList();
            // Two floats per coordinate, for example 50 coordinates give 100.
            loUVsFloatArray.Count = texCoords.Count * 2;
            loUVsFloatArray.Digits = 6;
            foreach (Vector2 texCoord in texCoords)
            {
                if (String.IsNullOrEmpty(loUVsFloatArray.ValueString) || loUVsFloatArray.ValueString.Length == 0)
                {
                    loUVsFloatArray.ValueString = Math.Round(texCoord.X, loUVsFloatArray.Digits).ToString();
                    loUVsFloatArray.ValueString += " " + Math.Round(texCoord.Y, loUVsFloatArray.Digits).ToString();
                }
                else
                {
                    loUVsFloatArray.ValueString += " " + Math.Round(texCoord.X, loUVsFloatArray.Digits).ToString();
                    loUVsFloatArray.ValueString += " " + Math.Round(texCoord.Y, loUVsFloatArray.Digits).ToString();
                }
            }

            // Uses the stride-2 accessor with S and T parameters.
            loUVsSource.TechniqueCommon = GetTexCoordsSourceTechnique(loUVsFloatArray.ID, (uint)texCoords.Count);

            loUVsSource.FloatArray = loUVsFloatArray;

            texCoords.Clear();
            return loUVsSource;
        }

        /// <summary>
        /// Builds an accessor that reads the array named by sourceId as X, Y, Z float triples, with
        /// count given in vectors. Both the positions and the normals sources use it.
        /// </summary>
        private TechniqueCommonSource GetPositionsSourceTechnique(string sourceId, uint count)
        {
            TechniqueCommonSource loTechniqueCommonSource = new TechniqueCommonSource();

            Accessor loAccessor = new Accessor();
            loAccessor.Source = "#" + sourceId;
            loAccessor.Count = count;
            loAccessor.Stride = 3;
            Parameter loX = new Parameter();
            loX.Name = "X";
            loX.Type = "float";
            Parameter loY = new Parameter();
            loY.Name = "Y";
            loY.Type = "float";
            Parameter loZ = new Parameter();
            loZ.Name = "Z";
            loZ.Type = "float";
            loAccessor.Parameters = new Parameter[3] { loX, loY, loZ };
            loTechniqueCommonSource.Accessor = loAccessor;

            return loTechniqueCommonSource;
        }

        /// <summary>
        /// Builds an accessor that reads the array named by sourceId as S, T float pairs, with
        /// stride 2 and count given in coordinate pairs.
        /// </summary>
        private TechniqueCommonSource GetTexCoordsSourceTechnique(string sourceId, uint count)
        {
            TechniqueCommonSource loTechniqueCommonSource = new TechniqueCommonSource();

            Accessor loAccessor = new Accessor();
            loAccessor.Source = "#" + sourceId;
            loAccessor.Count = count;
            loAccessor.Stride = 2;
            Parameter loS = new Parameter();
            loS.Name = "S";
            loS.Type = "float";
            Parameter loT = new Parameter();
            loT.Name = "T";
            loT.Type = "float";
            loAccessor.Parameters = new Parameter[2] { loS, loT };
            loTechniqueCommonSource.Accessor = loAccessor;

            return loTechniqueCommonSource;
        }

        /// <summary>
        /// Builds a phong effect object with ID Entity{index}-Effect: black ambient and emission,
        /// grey specular, an opaque white transparent colour, and the display colour as diffuse.
        /// </summary>
        private StruMIS.BIMReview.Interop.Collada.FX.Effects.Effect CreateColladaEffectFromEntity(System.Drawing.Color displayColor, float entityTransparency, int index)
        {
            StruMIS.BIMReview.Interop.Collada.FX.Effects.Effect loEffect = new StruMIS.BIMReview.Interop.Collada.FX.Effects.Effect();
            loEffect.ID = String.Format("Entity{0}-Effect", index);
            loEffect.Name = loEffect.ID;
            ProfileCOMMON loProfileCommon = new ProfileCOMMON();
            TechniqueCOMMON loTechnique = new TechniqueCOMMON();
            loTechnique.SID = "COMMON";
            Phong loPhong = new Phong();

            // ambient
            CommonColorOrTextureType loAmbient = new CommonColorOrTextureType();
            StruMIS.BIMReview.Interop.Collada.Core.Lighting.Color loAmbientColor = new StruMIS.BIMReview.Interop.Collada.Core.Lighting.Color();
            loAmbientColor.ValueString = @"0.000000 0.000000 0.000000 1";
            loAmbient.Color = loAmbientColor;
            loPhong.Ambient = loAmbient;

            // diffuse
            CommonColorOrTextureType loDiffuse = new CommonColorOrTextureType();
            StruMIS.BIMReview.Interop.Collada.Core.Lighting.Color loDiffuseColor = new StruMIS.BIMReview.Interop.Collada.Core.Lighting.Color();
            float[] floatColors = new float[3];
            floatColors[0] = displayColor.R / 255.0f;
            floatColors[1] = displayColor.G / 255.0f;
            floatColors[2] = displayColor.B / 255.0f;
            // Each channel is divided by 255 and rounded to ColladaDigits, with alpha fixed at 1.
            // For example, R=200 gives 0.784314.
            loDiffuseColor.ValueString = String.Format("{0} {1} {2} 1", Math.Round(floatColors[0],ColladaDigits), Math.Round(floatColors[1],ColladaDigits), Math.Round(floatColors[2],ColladaDigits));
            loDiffuse.Color = loDiffuseColor;
            loPhong.Diffuse = loDiffuse;
            
            // emission
            CommonColorOrTextureType loEmission = new CommonColorOrTextureType();
            StruMIS.BIMReview.Interop.Collada.Core.Lighting.Color loEmissionColor = new StruMIS.BIMReview.Interop.Collada.Core.Lighting.Color();
            loEmissionColor.ValueString = @"0.000000 0.000000 0.000000 1";
            loEmission.Color = loEmissionColor;
            loPhong.Emission = loEmission;
            
            // specular
            CommonColorOrTextureType loSpecular = new CommonColorOrTextureType();
            StruMIS.BIMReview.Interop.Collada.Core.Lighting.Color loSpecularColor = new StruMIS.BIMReview.Interop.Collada.Core.Lighting.Color();
            loSpecularColor.ValueString = @"0.330000 0.330000 0.330000 1";
            loSpecular.Color = loSpecularColor;
            loPhong.Specular = loSpecular;
            
            // transparent
            CommonColorOrTextureType loTransparent = new CommonColorOrTextureType();
            StruMIS.BIMReview.Interop.Collada.Core.Lighting.Color loTransparentColor = new StruMIS.BIMReview.Interop.Collada.Core.Lighting.Color();
            loTransparentColor.ValueString = @"1 1 1 1";
            loTransparent.Color = loTransparentColor;
            loPhong.Transparent = loTransparent;
            
            // transparency
            CommonFloatOrParameterType loFloatOrParameter = new CommonFloatOrParameterType();
            StruMIS.BIMReview.Interop.Collada.Types.SIDFloat loTransparency = new StruMIS.BIMReview.Interop.Collada.Types.SIDFloat();
            // The transparency value here is 1 minus Transparency/255, so 255 gives 0, 51 gives
            // 0.8 and 0 gives 1.
            loTransparency.Value = 1.0f - (float)entityTransparency / 255.0f;
            loFloatOrParameter.Float = loTransparency;
            loPhong.Transparency = loFloatOrParameter;

            loTechnique.Phong = loPhong;
            loProfileCommon.Technique = loTechnique;
            loEffect.ProfileCOMMON = new ProfileCOMMON[1] { loProfileCommon };

            return loEffect;
        }

        /// <summary>
        /// Builds the material Entity{index}-Material. Its instance_effect points at the given
        /// effect's ID, for example #Entity3-Effect.
        /// </summary>
        private StruMIS.BIMReview.Interop.Collada.FX.Materials.Material CreateColladaMaterialFromEntityEffect(int index, StruMIS.BIMReview.Interop.Collada.FX.Effects.Effect entityEffect)
        {
            StruMIS.BIMReview.Interop.Collada.FX.Materials.Material loMaterial = new StruMIS.BIMReview.Interop.Collada.FX.Materials.Material();
            loMaterial.ID = String.Format("Entity{0}-Material", index);
            loMaterial.Name = loMaterial.ID;

            InstanceEffect loInstanceEffect = new InstanceEffect();
            loInstanceEffect.URL = "#" + entityEffect.ID;

            loMaterial.InstanceEffect = loInstanceEffect;

            return loMaterial;
        }

        /// <summary>
        /// Fills an entity node with one geometry instance, its material binding and its
        /// transposed, flattened transform.
        /// </summary>
        private void AddInstancesToEntityNode(Matrix4 transform, StruMIS.BIMReview.Interop.Collada.Core.Scene.Node entityNode, string entityGeometryID, string entityMaterialID)
        {
            InstanceGeometry loGeometryInstance = new InstanceGeometry();
            loGeometryInstance.URL = "#" + entityGeometryID;
            BindMaterial loMaterialBind = new BindMaterial();
            TechniqueCommonBindMaterial loTechniqueCommon = new TechniqueCommonBindMaterial();
            InstanceMaterialGeometry loInstanceMaterialGeometry = new InstanceMaterialGeometry();
            // Symbol and target both come from the material ID. The symbol matches the triangles
            // only because each caller sets the triangles' material to that same ID.
            loInstanceMaterialGeometry.Symbol = entityMaterialID;
            loInstanceMaterialGeometry.Target = "#" + entityMaterialID;
            loTechniqueCommon.InstanceMaterial = new InstanceMaterialGeometry[1] { loInstanceMaterialGeometry };
            loMaterialBind.TechniqueCommon = loTechniqueCommon;
            loGeometryInstance.BindMaterial = new BindMaterial[1] { loMaterialBind };
            entityNode.InstanceGeometry = new InstanceGeometry[1] { loGeometryInstance };

            Matrix loModelTransformMatrix = new Matrix();
            // Copied into a local, then transposed and flattened as in the streamed writer, with
            // each value rounded to ColladaDigits.
            Matrix4 loTransform = transform;
            loTransform.Transpose();
            double[] loTransformValues = loTransform.ToArray();
            foreach (var val in loTransformValues)
            {
                // An empty ValueString marks the first value, so the list has no leading space.
                if (String.IsNullOrEmpty(loModelTransformMatrix.ValueString))
                    loModelTransformMatrix.ValueString = Math.Round(val, ColladaDigits).ToString();
                else
                    loModelTransformMatrix.ValueString += " " + Math.Round(val, ColladaDigits).ToString();
            }

            // The node gets a single matrix transform.
            entityNode.Matrix = new Matrix[1] { loModelTransformMatrix };
        }
        #endregion
        #endregion
    }
}
