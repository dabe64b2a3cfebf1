/*
 * Manages the control's current document, held in mStruWalkerDocument. It clones a document by a
 * binary round-trip through memory. It unloads the document after checking for running clash jobs
 * and offering to save. It loads files by routing each extension to its format loader, unpacking
 * .ifczip archives first; LoadDocuments chooses between loading one file and combining several,
 * calling UnloadModel before combining and LoadDocument for each file. Other members query or open
 * CAM files for the selection, fit the camera to entities left visible by the enabled clip planes,
 * and export models, entities and assemblies as index-linked XML. GUID filtering resets all entity
 * transparency, styles one matched assembly tree, then refits the view through the same fitting
 * method.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Management;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml;
using Infragistics.Win.UltraWinSchedule;
using TALLENEX.Shared.Clash;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Controls.BaseControls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.ModelObjects.PieceImplementations;
using TALLENEX.Shared.ModelObjects.PieceImplementations.Fitting;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;

using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Applications.StruWalker.Controls.ViewPoints;
using Ionic.Zip;

namespace TALLENEX.Applications.StruWalker.Controls
{
	public partial class StruWalkerControl : BaseControl, IUnitsProvider
	{
		#region Private methods

		/// <summary>
		/// Create a new StruWalkerDocument.
		/// </summary>
		/// <returns></returns>
		private StruWalkerDocument CloneDocument(
			StruWalkerDocument document
		) {
			// Deep-copies a document by writing it to one memory stream and reading it back. The
			// formatter handles the object graph, then hand-written sections follow in a fixed
			// order that the read side below must mirror exactly.
			StruWalkerDocument clone;

			IFormatter serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

			using (Stream stream = new MemoryStream()) {
				serializer.Serialize(stream, document);

				// Serialize the embedded models
				var writer = new BinaryWriter(stream);
				// Layout after the formatter data: an Int32 model count and each model's own data,
				// then, for file versions above 2, three more count-prefixed lists in the order
				// clash jobs, selection sets, viewpoints. These counts and items are taken from
				// mStruWalkerDocument.
				writer.Write(mStruWalkerDocument.Models.Count);
				foreach (var model in mStruWalkerDocument.Models)
					model.Serialize(writer);


				// Serialize the clash jobs
				if (mStruWalkerDocument.DocumentFileVersion > 2) {
					writer.Write(mStruWalkerDocument.ClashJobs.Count);
					mStruWalkerDocument.ClashJobs.ForEach(job => job.Serialize(writer, mStruWalkerDocument.DocumentFileVersion));

					writer.Write(mStruWalkerDocument.ClashSelectionSets.Count);
					mStruWalkerDocument.ClashSelectionSets.ForEach(selectionSet => selectionSet.Serialize(writer));

					writer.Write(mStruWalkerDocument.ViewPoints.Count);
					mStruWalkerDocument.ViewPoints.ForEach(viewpoint => viewpoint.Serialize(writer, mStruWalkerDocument.DocumentFileVersion));
				}

				// Rewinding puts the reader back at the formatter data; without it Deserialize
				// would start at the end of the stream.
				stream.Seek(0, SeekOrigin.Begin);

				// Deserialize the document from the stream
				clone = (StruWalkerDocument)serializer.Deserialize(stream);

				// Deserialize the models
				var reader = new BinaryReader(stream);
				// The count is read only to step past it. The loop walks clone.Models, which the
				// formatter has already filled, and each model reads its own data in the order it
				// was written.
				Int32 modelCount = reader.ReadInt32();
				foreach (var model in clone.Models)
					model.Deserialize(reader);

				// Deserialize the clash jobs
				if (clone.DocumentFileVersion > 2) {
					// New empty lists replace whatever the formatter restored, so these three
					// collections come only from the sections that follow.
					clone.ClashJobs = new List<ClashJob>();
					clone.ClashSelectionSets = new List<ClashSelection>();
					clone.ViewPoints = new List<ViewPoint>();

					Int32 clashJobCount = reader.ReadInt32();
					for (Int32 j = 0; j < clashJobCount; j++) {
						// Each job starts with metric units and resolves its references against
						// clone.Models, which is why the models must be read before the jobs.
						var job = new ClashJob(UnitsOfMeasurement.Metric);
						job.Deserialize(reader, clone.Models, clone.DocumentFileVersion);
						clone.ClashJobs.Add(job);
					}

					Int32 clashSelectionCount = reader.ReadInt32();
					for (Int32 l = 0; l < clashSelectionCount; l++) {
						var set = new ClashSelection();
						set.Deserialize(reader);
						clone.ClashSelectionSets.Add(set);
					}
					// BinaryReader.PeekChar returns -1 once no bytes remain, so the viewpoint
					// section is read only when data follows the selection sets.
					if (reader.PeekChar() > -1) // Check if this exists so the code doesn't go boom for version 2 StruWalker Files
					{
						Int32 viewPointCount = reader.ReadInt32();
						for (Int32 k = 0; k < viewPointCount; k++) {
							var point = new ViewPoint();
							// Viewpoints are handed the clone itself while they deserialize,
							// unlike jobs and selection sets.
							point.Deserialize(reader, clone);
							clone.ViewPoints.Add(point);
						}
					}
				}

                stream.Close();
			}

			//No Serialization Point, so just copy this over.
			clone.OriginalFileVersion = clone.DocumentFileVersion;
			return clone;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Replaces the current document with an empty one after two checks. cancel comes back
		/// true, with the document untouched, when the user declines at the running-clash-jobs
		/// prompt, picks Cancel at the save prompt, or the save still leaves changes pending.
		/// </summary>
		public void UnloadModel( out bool cancel ) {
			cancel = false;

			List<ClashJob> jobsRunning = new List<ClashJob>();
			var initialResult = VerifyRunningClashJobs( ref jobsRunning, StruCadSystemStrings.StruWalkerClashJobsRunningExitCaption );

			if ( initialResult == DialogResult.No ) {
				cancel = true;
				return;
			}

			// The save prompt appears only for a changed document with at least one model and a
			// mode other than StruMIS; in every other case pending changes are dropped without
			// asking.
			if ( ChangesMade ) {
				if ( mStruWalkerDocument.Models.Count > 0
					&& Mode != StruWalkerMode.StruMIS ) {
					string message = StruCadSystemStrings.SaveChangesMessageBoxCaption;
					// Once product data is initialised, the text bim-review in the caption is
					// replaced by the product name, ignoring case.
					if ( ProductData.Initialised )
						message = message.Replace( "bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase );

					var dialogResult = MessageBox.Show( message, StruCadSystemStrings.SaveChangesMessageBoxTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk );
					if ( dialogResult == DialogResult.Yes ) {
						SaveModel( false );
						if ( ChangesMade ) { // The user may have cancelled the operation
							cancel = true;
							return; // Cancel where a change is made to a directly loaded BSW / BSWX
						}
					} else if ( dialogResult == DialogResult.Cancel ) {
						cancel = true;
						return;
					}
				}
			}

			// The handler is detached before the reference is replaced, so the discarded document
			// no longer calls back into this control.
			mStruWalkerDocument.BoundingBoxChanged -= StruWalkerDocument_BoundingBoxChanged;
			mStruWalkerDocument = new StruWalkerDocument();

			// Listeners are told only after the new empty document is in place.
			OnModelChanged();

			// A full garbage collection is requested right after the old document becomes
			// unreachable.
			GC.Collect();
		}

		/// <summary>
		/// Load a single document into the viewer
		/// </summary>
		public void LoadDocuments(
			String[] files,
			Boolean importToExistingDocument,
			Boolean waitUntilFinished,
			Boolean useAlternateImportHandling
		) {
			// Builds a flat list of files to load. Each .ifczip archive is unpacked into its own
			// folder and replaced by its extracted entries; any other name passes through
			// unchanged.
			List<string> filesList = new List<string>();

			foreach ( var filename in files ) {
				// Handle possible zipped files
				if ( Path.GetExtension( filename ).ToLower().Equals( ".ifczip" ) ) {
					string pathToExtractTo = Path.GetDirectoryName( filename );
					using ( var zip = Ionic.Zip.ZipFile.Read( filename ) ) {
						foreach ( ZipEntry entry in zip ) {
							// Entries whose path would resolve outside the archive's folder are
							// neither extracted nor loaded.
							if ( !IsEntryInsideFolder( pathToExtractTo, entry.FileName ) )
								continue;
							// Existing files with the same name are overwritten without a prompt.
							entry.Extract( pathToExtractTo, ExtractExistingFileAction.OverwriteSilently );
							filesList.Add( Path.Combine( pathToExtractTo, entry.FileName ) );
						}
					}

				} else 
					filesList.Add( filename );

			}

			var modelCancel = false;
			// The count is taken after extraction, so an archive with one entry takes the
			// single-file path and one with several takes the combine path. An empty list loads
			// nothing.
			if ( filesList.Count() == 1 ) { // User opened just one file, not going to be too intrusive
				LoadDocument( filesList[0], importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
			} else if(filesList.Count() > 1) { // User opened more than 1, assume they want to combine models
				// Before combining, the current document is unloaded unless the caller asked to
				// import or to use alternate handling. If the user cancels that unload, none of
				// the files are loaded.
				if ( !importToExistingDocument && !useAlternateImportHandling )
					this.UnloadModel( out modelCancel );

				if ( modelCancel == false ) {
					foreach ( var filename in filesList ) {
						// Each file is imported into the same document, whatever value
						// importToExistingDocument had.
						LoadDocument( filename, true, waitUntilFinished, useAlternateImportHandling );
					}
				}
			}


		}

		/// <summary>
		/// Resolves both paths to absolute form and checks that the entry stays beneath the folder,
		/// ignoring case. The added trailing separator matters: for folder C:\data the entry
		/// ..\data2\a.ifc resolves to C:\data2\a.ifc, which starts with C:\data but not with
		/// C:\data\, so it is rejected. A null or empty folder means the current directory.
		/// </summary>
		private static bool IsEntryInsideFolder( string folder, string entryName ) {
			var basePath = Path.GetFullPath( string.IsNullOrEmpty( folder ) ? "." : folder );
			if ( !basePath.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
				basePath += Path.DirectorySeparatorChar;
			var targetPath = Path.GetFullPath( Path.Combine( basePath, entryName ) );
			return targetPath.StartsWith( basePath, StringComparison.OrdinalIgnoreCase );
		}

		public void LoadDocument(
			String filename,
			Boolean importToExistingDocument,
			Boolean waitUntilFinished,
			Boolean useAlternateImportHandling
		) {
			// Dispatches on the lower-cased extension. .stp/.step and .xml files are further split
			// by the Check helpers, tried in the order shown, with the last loader as the
			// fallback.
			var fileExtension = Path.GetExtension(filename).ToLower();
			switch (fileExtension) {
				case ".bswx":
					LoadDocumentFromFile( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					break;

				case ".bsw":
					LoadDocumentFromBsw( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					break;

				case ".wrl":
					LoadDocumentFromVrml( filename, null, importToExistingDocument, 1, waitUntilFinished, useAlternateImportHandling );
					break;

				case ".stp":
				case ".step":
					if ( this.CheckCIS2File( filename ) )
						this.LoadDocumentFromCis2( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					else
						this.LoadDocumentFromSTEP( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					break;

				case ".ifc":
					this.LoadDocumentFromIFC( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					break;

				case ".xml":
					if ( CheckSD2File( filename ) )
						LoadDocumentFromSdsXml( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					else if ( CheckBocadFile( filename ) )
						LoadDocumentFromBocadXml( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					else
						LoadDocumentFromMbsXml( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					break;
				
				case ".igs":
				case ".iges":
					this.LoadDocumentFromIGES( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					break;

				case ".dgn":
					// These suffix tests use the filename as given and are case-sensitive, unlike
					// the extension switch; a .dgn name matching neither suffix loads nothing.
					if ( filename.EndsWith( ".i.dgn" ) ) {
						this.LoadDocumentFromIModel( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					} else if ( filename.EndsWith( ".ism.dgn" ) ) {
						this.LoadDocumentFromISM( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					}
					break;
				case ".dxf":
				case ".dwg":
					this.LoadDocumentFromOpenDWG( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					break;

				case ".gtcx":
				case ".smlx":
					this.LoadDocumentFromGtc( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					break;

				case ".sat":
					this.LoadDocumentFromSat( filename, importToExistingDocument, waitUntilFinished, useAlternateImportHandling );
					break;

				case ".asproj":
					this.LoadDocumentFromSharedProject( filename, waitUntilFinished );
					break;

				default:
					MessageBox.Show(StruCadSystemStrings.UnrecognisedFileExtensionCaption + fileExtension, StruCadSystemStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
			}

			// These two steps run after every case, including the unrecognised-extension message.
			// The file's folder becomes the initial save folder and the name joins the recent
			// list.
			mInitialSaveDirectory = Path.GetDirectoryName(filename);

			this.AddToMostRecent( filename );
			
		}

		public void LoadDocument(
			String filename,
			Boolean importToExistingDocument,
			Boolean waitUntilFinished,
			Boolean useAlternateImportHandling,
			ImportSelectionResult selectionResult
		) {
			// Variant for callers that already hold an ImportSelectionResult. It is passed on only
			// to the .bswx, .bsw and .wrl loaders, alternate import handling is always false, and
			// .sat and .asproj files get the unrecognised-extension message.
			var fileExtension = Path.GetExtension( filename ).ToLower();
			switch ( fileExtension ) {
				case ".bswx":
					LoadDocumentFromFile( filename, importToExistingDocument, waitUntilFinished, false, selectionResult );
					break;

				case ".bsw":
					LoadDocumentFromBsw( filename, importToExistingDocument, waitUntilFinished, false, selectionResult );
					break;

				case ".wrl":
					LoadDocumentFromVrml( filename, null, importToExistingDocument, 1, waitUntilFinished, false, selectionResult );
					break;

				case ".stp":
				case ".step":
					if ( this.CheckCIS2File( filename ) )
						this.LoadDocumentFromCis2( filename, importToExistingDocument, waitUntilFinished, false );
					else
						this.LoadDocumentFromSTEP( filename, importToExistingDocument, waitUntilFinished, false );
					break;

				case ".ifc":
					this.LoadDocumentFromIFC( filename, importToExistingDocument, waitUntilFinished, false );
					break;

				case ".xml":
					if ( CheckSD2File( filename ) )
						LoadDocumentFromSdsXml( filename, importToExistingDocument, waitUntilFinished, false );
					else if ( CheckBocadFile( filename ) )
						LoadDocumentFromBocadXml( filename, importToExistingDocument, waitUntilFinished, false );
					else
						LoadDocumentFromMbsXml( filename, importToExistingDocument, waitUntilFinished, false );
					break;

				case ".igs":
				case ".iges":
					this.LoadDocumentFromIGES( filename, importToExistingDocument, waitUntilFinished, false );
					break;

				case ".dgn":
					if ( filename.EndsWith( ".i.dgn" ) ) {
						this.LoadDocumentFromIModel( filename, importToExistingDocument, waitUntilFinished, false );
					} else if ( filename.EndsWith( ".ism.dgn" ) ) {
						this.LoadDocumentFromISM( filename, importToExistingDocument, waitUntilFinished, false );
					}
					break;
				case ".dxf":
				case ".dwg":
					this.LoadDocumentFromOpenDWG( filename, importToExistingDocument, waitUntilFinished, false );
					break;

				case ".gtcx":
				case ".smlx":
					this.LoadDocumentFromGtc( filename, importToExistingDocument, waitUntilFinished, false );
					break;

				default:
					MessageBox.Show( StruCadSystemStrings.UnrecognisedFileExtensionCaption + fileExtension, StruCadSystemStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error );
					break;
			}

			// As in the other overload, these run whatever the extension.
			mInitialSaveDirectory = Path.GetDirectoryName( filename );

			this.AddToMostRecent( filename );

		}

		///<summary>
		///  Unlock StruWalker with a new license key.
		///</summary>
		///<returns>The license state.</returns>
		public LicenseChecker.LicenseState UnlockStruWalker(String licenseKey) {
			return LicenseChecker.PerformLicenseChecks(licenseKey);
		}

		public Boolean CheckForStoredDrawingsAndCamFiles() {
			// Stops at the first model that holds drawings or CAM files; a document with no models
			// gives false.
			foreach ( var model in mStruWalkerDocument.Models ) {
				if ( model.ModelContainsDrawings() || model.ModelContainsCamFiles() )
					return true;
			}

			return false;
		}

		public void ClearSelection() {
			mStruWalkerDocument.DeselectAllEntities();
			mView3DControl.Invalidate();
			OnSelectionChanged();
		}

		public Boolean SelectionContainsCamFiles() {
			var containsCamFiles = false;
			String camFile;
			// True as soon as any selected body has a non-empty CamFile attribute.
			foreach ( var body in this.GetSelectedBodies() ) {
				if ( body.GetAttribute( "CamFile", out camFile ) && !String.IsNullOrEmpty( camFile ) ) {
					containsCamFiles = true;
					break;
				}
			}
			return containsCamFiles;
		}

		private void ShowCamFiles( CamFileContainer container, List<string> camFiles ) {
			// Each path the container returns for the listed names is shown in turn.
			foreach ( var cam in container.ExtractCamFiles( camFiles ) ) {
				ShowCam( cam );
			}
		}

		private void ShowCam( string path ) {
			// The parent form opens the file when it implements the viewer interface. Otherwise
			// the request goes to subscribers of the show-CAM event, and nothing happens when
			// there are none.
			var form = this.ParentForm as IStruWalkerFormInterface;
			if ( form != null ) {
				form.ShowCamFile( path );
			} else {
				if ( mShowCamFileHandlers != null )
					mShowCamFileHandlers( this, new LoadFileEventArgs( path ) );
			}
		}

		public void ShowSelectedCamFiles() {
			foreach(var model in this.StruWalkerDocument.Models)
			{
				// Names are gathered per model because each model has its own CAM container.
				// Unlike SelectionContainsCamFiles, empty values are kept, and a model with no
				// selected bodies still calls ShowCamFiles with an empty list.
				List<string> camFileNames = new List<string>();
				foreach(var body in model.GetSelectedBodies() )
				{
					var camFile = "";
					if ( body.GetAttribute( "CamFile", out camFile ) )
					{
						camFileNames.Add(camFile);
					}
				}
				ShowCamFiles(model.CamFileContainer, camFileNames);
			}
		}

		public Boolean SelectionHasShoppedFittings() {
			var containsShoppedFittings = false;
			OwnershipType ownershipType;

			// Walks the child entities of each selected entity and returns true at the first one
			// with External ownership. The attribute is read from the child, or from its body when
			// the child has none.
			foreach ( var entity in this.GetSelectedEntities() ) {
				foreach ( var childEntity in entity.GetChildEntities( true ) ) {
					if ( childEntity.GetAttribute( "Ownership", out ownershipType ) || childEntity.Body.GetAttribute( "Ownership", out ownershipType ) ) {
						if ( ownershipType == OwnershipType.External ) {
							containsShoppedFittings = true;
							break;
						}
					}

				}
				// The inner break leaves only the child loop; this one also ends the outer loop.
				if ( containsShoppedFittings )
					break;
			}
			return containsShoppedFittings;

		}

		/// <summary>
		/// Event to raise a request to bring a clash into the taskpane.
		/// </summary>
		/// <param name="task"></param>
		public void BringTaskIntoView( Task task )
		{
			// Raised only when something has subscribed.
			if ( mTaskUpdatedHandlers != null )
				mTaskUpdatedHandlers( this, new TaskEventArgs( task ) );
		}

		#region Fit view to clipped

		/// <summary>
		/// Builds a box around the origins of all clip planes, enabled or not. With no planes the
		/// box stays undefined and the given box is returned unchanged.
		/// </summary>
		private Box CalculateClippedBox( Box transformedBox ) {
			Box clippedBox = new Box();
			foreach ( var plane in mStruWalkerDocument.ClipPlanes ) {
				clippedBox.Expand( plane.Origin );
			}

			if ( clippedBox.IsDefined ) {
				return clippedBox;
			}

			return transformedBox;
		}

		/// <summary>
		/// Fit the whole view onto the new bounding box of the document.
		/// </summary>
		public void FitViewToTransformedClippedBox() {
			// Builds the fit box from non-hidden entities whose centres lie on the kept side of
			// every enabled clip plane.
			Box transformedBox = new Box();
			var enabledClipPlanes = this.mStruWalkerDocument.ClipPlanes.Where( x => x.Enabled );

			foreach ( var model in mStruWalkerDocument.Models ) {
				foreach ( var entity in model.Entities.Where( x => x.Hidden == false ) ) {
					bool isClipped = false;
					foreach ( var clip in enabledClipPlanes ) {
						var plane = clip.Plane;
						// The centre is moved into world space by the model transform before the
						// test. A negative distance puts it behind the plane, and one such plane
						// excludes the whole entity, even when part of its box is on the kept
						// side.
						if ( plane.DistanceToPoint( model.ModelTransform * entity.BoundingBox.Centre ) < 0 ) {
							isClipped = true;
							break;
						}
					}

					if ( !isClipped ) {
						// The whole transformed box is added, not just the centre, so the fit
						// covers the entity's full extent.
						transformedBox.Expand( entity.BoundingBox.GetTransformedBox( model.ModelTransform ) );
					}
				}
			}

			mView3DControl.Camera.FitBox( transformedBox, AnimateViews );

			mView3DControl.Invalidate();
		}

		#endregion Fit view to clipped

		#region Import / Export XML

		public void ExportDocumentToKMZ() {
			GoogleEarthExport export = new GoogleEarthExport( this );
			export.ExportDocument();
		}

		public bool ExportCadInterfaceXML( string outputFileName ) {
			var outputCompleted = true;
			// Any failure while building or saving, such as an invalid path, becomes a false
			// result instead of an exception.
			try {
				var xmlDocument = this.GetCadInterfaceXML();
				xmlDocument.Save( outputFileName );
			} catch ( Exception ) {
				outputCompleted = false;
			}

			return outputCompleted;
		}

		#region Exporting to XML

		public XmlDocument GetCadInterfaceXML() {
			// Returns an empty XmlDocument when there is no document or it has no models.
			// Otherwise the root Document element carries both file versions and has one Model
			// child per model. Each Model holds all its Entity nodes followed by its Assembly
			// nodes. Links are written as list positions, so a consumer rebuilds references by
			// index.
			XmlDocument document = new XmlDocument();

			if ( this.mStruWalkerDocument != null && this.mStruWalkerDocument.Models.Count > 0 ) {
				XmlNode documentNode = document.CreateNode( XmlNodeType.Element, "Document", string.Empty );

				var documentFileVersionAttribute = document.CreateAttribute( "DocumentFileVersion" );
				documentFileVersionAttribute.Value = mStruWalkerDocument.DocumentFileVersion.ToString();
				documentNode.Attributes.Append( documentFileVersionAttribute );

				var originalFileVersionAttribute = document.CreateAttribute( "OriginalFileVersion" );
				originalFileVersionAttribute.Value = mStruWalkerDocument.OriginalFileVersion.ToString();
				documentNode.Attributes.Append( originalFileVersionAttribute );

				foreach ( var model in mStruWalkerDocument.Models ) {
					XmlNode modelNode = document.CreateNode( XmlNodeType.Element, "Model", string.Empty );

					var modelIndexAttribute = document.CreateAttribute( "Index" );
					// Index is the model's position in the document's list; entities and
					// assemblies point back to it through ParentModelIndex.
					modelIndexAttribute.Value = mStruWalkerDocument.Models.IndexOf( model ).ToString();
					modelNode.Attributes.Append( modelIndexAttribute );

					var modelNameAttribute = document.CreateAttribute( "Name" );
					modelNameAttribute.Value = model.Name;
					modelNode.Attributes.Append( modelNameAttribute );

					var modelSourceAttribute = document.CreateAttribute( "Source" );
					modelSourceAttribute.Value = model.Source.ToString();
					modelNode.Attributes.Append( modelSourceAttribute );

					var modelGuidAttribute = document.CreateAttribute( "Guid" );
					modelGuidAttribute.Value = model.Identifier;
					modelNode.Attributes.Append( modelGuidAttribute );

					this.AddEntitiesXML( document, modelNode, model );
					this.AddAssembliesXML( document, modelNode, model );

					documentNode.AppendChild( modelNode );
				}

				document.AppendChild( documentNode );
			}
			return document;
		}

		private void AddEntitiesXML( XmlDocument document, XmlNode modelNode, StruWalkerModel model ) {
			foreach ( var loopEntity in model.Entities ) {
				XmlNode entityNode = document.CreateNode( XmlNodeType.Element, "Entity", string.Empty );

				var entityIndexAttribute = document.CreateAttribute( "Index" );
				// Index and the parent indexes are positions in the model's lists, found with
				// IndexOf. ParentAssemblyIndex and ParentEntityIndex are written only when the
				// entity has that parent.
				entityIndexAttribute.Value = model.Entities.IndexOf( loopEntity ).ToString();
				entityNode.Attributes.Append( entityIndexAttribute );

				var parentModelIndexAttribute = document.CreateAttribute( "ParentModelIndex" );
				parentModelIndexAttribute.Value = mStruWalkerDocument.Models.IndexOf( loopEntity.ParentModel ).ToString();
				entityNode.Attributes.Append( parentModelIndexAttribute );

				if ( loopEntity.ParentAssembly != null ) {
					var parentAssemblyIndexAttribute = document.CreateAttribute( "ParentAssemblyIndex" );
					parentAssemblyIndexAttribute.Value = model.Assemblies.IndexOf( loopEntity.ParentAssembly ).ToString();
					entityNode.Attributes.Append( parentAssemblyIndexAttribute );
				}

				if ( loopEntity.ParentEntity != null ) {
					var parentEntityIndexAttribute = document.CreateAttribute( "ParentEntityIndex" );
					parentEntityIndexAttribute.Value = model.Entities.IndexOf( loopEntity.ParentEntity ).ToString();
					entityNode.Attributes.Append( parentEntityIndexAttribute );
				}

				var addedAttributes = new HashSet<String>();
				// Each attribute definition of the model yields at most one XML attribute per
				// entity: the entity's value when it has one, otherwise a default for the type.
				foreach ( var attribute in model.AttributeDefinitions )
				{
					object value = null;
					// Names become XML attribute names in three steps: spaces are removed, then
					// every character other than letters, digits and underscore, then any leading
					// digits and hyphens. For example, 2 Piece-Mark # becomes 2Piece-Mark#, then
					// 2PieceMark, then PieceMark.
					string valueName = attribute.Name.Replace( " ", string.Empty );
					if ( loopEntity.GetAttribute( attribute, out value ) ) {
						if ( !addedAttributes.Contains( valueName ) ) {
							valueName = Regex.Replace( valueName, "[^a-zA-Z0-9_]", string.Empty );
							valueName = Regex.Replace( valueName, @"^[\d-]*\s*", string.Empty );

							var attr = document.CreateAttribute( valueName );
							attr.Value = value.ToString();
							entityNode.Attributes.Append( attr );

							// The set holds the sanitised names already written for this entity.
							addedAttributes.Add( valueName );
						}

					} else //SDS/2 Work Around, these attributes don't always exist, so we need to handle that
					  {
						if ( !addedAttributes.Contains( valueName ) ) {
							valueName = Regex.Replace( valueName, "[^a-zA-Z0-9_]", string.Empty );
							valueName = Regex.Replace( valueName, @"^[\d-]*\s*", string.Empty );
							// A default is added only when no attribute of that name is on the
							// node yet, so a real value written earlier is kept.
							if ( entityNode.Attributes.GetNamedItem( valueName ) == null ) {
								// Defaults by type: 0 for int and bool; 0.0 formatted with
								// ToString for floating-point and unit types such as Length, Area,
								// Volume and Mass; an empty string for anything else.
								if ( attribute.DataType == typeof( int ) || attribute.DataType == typeof( bool ) ) {
									var attr = document.CreateAttribute( valueName );
									attr.Value = "0";
									entityNode.Attributes.Append( attr );
								} else if ( attribute.DataType == typeof( double ) || attribute.DataType == typeof( float ) || attribute.DataType == typeof( Length ) || attribute.DataType == typeof( Area ) || attribute.DataType == typeof( Volume ) || attribute.DataType == typeof( Mass ) ) {
									var attr = document.CreateAttribute( valueName );
									value = 0.0;
									attr.Value = value.ToString();
									entityNode.Attributes.Append( attr );
								} else {
									var attr = document.CreateAttribute( valueName );
									attr.Value = string.Empty;
									entityNode.Attributes.Append( attr );
								}

								addedAttributes.Add( valueName );
							}
						}
					}
				}

				modelNode.AppendChild( entityNode );
			}
		}

		private void AddAssembliesXML( XmlDocument document, XmlNode modelNode, StruWalkerModel model ) {
			// Assemblies follow the entity layout: Index, ParentModelIndex and an optional
			// ParentAssemblyIndex, then the member entities and the assembly's own attributes.
			foreach ( var assembly in model.Assemblies ) {
				XmlNode assemblyNode = document.CreateNode( XmlNodeType.Element, "Assembly", string.Empty );

				var assemblyIndexAttribute = document.CreateAttribute( "Index" );
				assemblyIndexAttribute.Value = model.Assemblies.IndexOf( assembly ).ToString();
				assemblyNode.Attributes.Append( assemblyIndexAttribute );

				var parentModelIndexAttribute = document.CreateAttribute( "ParentModelIndex" );
				parentModelIndexAttribute.Value = mStruWalkerDocument.Models.IndexOf( assembly.ParentModel ).ToString();
				assemblyNode.Attributes.Append( parentModelIndexAttribute );

				if ( assembly.ParentAssembly != null ) {
					var parentAssemblyIndexAttribute = document.CreateAttribute( "ParentAssemblyIndex" );
					parentAssemblyIndexAttribute.Value = model.Assemblies.IndexOf( assembly.ParentAssembly ).ToString();
					assemblyNode.Attributes.Append( parentAssemblyIndexAttribute );
				}

				var entityIndexes = String.Empty;
				// Member entities are written as comma-separated positions in model.Entities.
				// Members at 4, 7 and 9 give 4,7,9, and an assembly with no entities gets an empty
				// value.
				for ( var i = 0; i < assembly.Entities.Count; i++ ) {
					if ( entityIndexes == String.Empty )
						entityIndexes = model.Entities.IndexOf( assembly.Entities[i] ).ToString();
					else
						entityIndexes += "," + model.Entities.IndexOf( assembly.Entities[i] ).ToString();
				}
				var entityIndexAttribute = document.CreateAttribute( "EntityIndexes" );
				entityIndexAttribute.Value = entityIndexes.ToString();
				assemblyNode.Attributes.Append( entityIndexAttribute );

				var addedAttributes = new HashSet<String>();
				// Only attributes the assembly actually holds are written. Names are sanitised as
				// for entities, and no typed defaults are added.
				foreach ( var attribute in assembly.Attributes ) {
					String valueName = attribute.Key.Name.Replace( " ", string.Empty );
					if ( !addedAttributes.Contains( valueName ) ) {
						valueName = Regex.Replace( valueName, "[^a-zA-Z0-9_]", string.Empty );
						valueName = Regex.Replace( valueName, @"^[\d-]*\s*", string.Empty );

						var attr = document.CreateAttribute( valueName );
						attr.Value = attribute.Value.ToString();
						assemblyNode.Attributes.Append( attr );

						addedAttributes.Add( valueName );
					}
				}
				modelNode.AppendChild( assemblyNode );
			}
		}

		public string GetCadInterfaceXMLString() {
			// InnerXml of the whole document, so the string is empty when there are no models.
			return this.GetCadInterfaceXML().InnerXml;
		}

		#endregion Exporting to XML

		#region Filtering by assemblyMark
		private string GetModelMarkAttributeKey( StruWalkerModel model ) {
			// Only Tekla-sourced models have a mark key; every other source gives null.
			if ( model.Source == StruWalkerModel.ModelSource.TeklaBswx ) {
				return "Mark";
			}
			return null;
		}

		private string GetModelGUIDAttributeKey( StruWalkerModel model ) {
			// Tekla models keep the assembly GUID under GUID and SDS/2 models under Manufacturing
			// GUID. Any other source returns null, which both callers treat as no match.
			if ( model.Source == StruWalkerModel.ModelSource.TeklaBswx ) {
				return "GUID";
			} else if ( model.Source == StruWalkerModel.ModelSource.SDSTwo ) {
				return "Manufacturing GUID";
			}
			return null;
		}


		public bool VerifyAssemblyGuidExists( string guidToFilter, StruWalkerModel model ) {
			// Compares the GUID with each assembly's value after lower-casing both sides, so the
			// match ignores case. Sources without a GUID key give false.
			var key = GetModelGUIDAttributeKey( model );
			if ( String.IsNullOrWhiteSpace( key ) )
				return false;

			foreach ( var assembly in model.Assemblies ) {
				string value = string.Empty;
				if ( assembly.GetAttribute<string>( key, out value ) && guidToFilter.ToLower() == value.ToLower() ) {
					return true;
				}
			}
			return false;
		}

		public void FilterToAssemblyByGuid( string guidToFilter, StruWalkerModel model ) {
			var key = GetModelGUIDAttributeKey( model );
			if ( String.IsNullOrWhiteSpace( key ) )
				return;

			// Every entity's face and edge transparency is reset to 0 before a match is applied,
			// so the styling from an earlier filter does not linger.
			model.Entities.ToList().ForEach( entity =>
			{
				entity.EdgeTransparency = entity.Transparency = 0;
			} );

			foreach ( var assembly in model.Assemblies ) {
				string value = string.Empty;
				// Only the first assembly with a matching GUID is styled. If none matches, all
				// entities keep the reset values.
				if ( assembly.GetAttribute<string>( key, out value ) && guidToFilter.ToLower() == value.ToLower() ) {
					// 178 and 128 are the face and edge transparency given to the matched assembly
					// and to every assembly nested in it.
					RecursivelyApplyAssemblyAppearance( assembly, 178, 128 );
					break;
				}
			}

			// The refit covers all non-hidden, unclipped entities in the document, not only the
			// matched assembly.
			this.FitViewToTransformedClippedBox();
		}

		private void RecursivelyApplyAssemblyAppearance( Assembly assembly, Byte faceTransparency, Byte edgeTransparency ) {
			// Nested assemblies are handled first, depth-first, and then this assembly's own
			// entities, so every entity under the assembly receives the same pair of values.
			foreach ( var child in assembly.GetChildAssemblies( false ) ) {
				RecursivelyApplyAssemblyAppearance( child, faceTransparency, edgeTransparency );
			}

			foreach ( var entity in assembly.Entities ) {
				entity.Transparency = faceTransparency;
				entity.EdgeTransparency = edgeTransparency;
			}

		}
		#endregion

		#endregion Import / Export XML

		#endregion Methods
	}

}
