/*
 * Gathers weld data for an assembly found by its mark or GUID attribute, drives the clash-notes
 * editor overlay, creates the 3D view and wires its events, checks file text for CIS/2, SD2 and
 * Bocad patterns, removes a model with its dependent clash jobs, selection sets and viewpoints,
 * and exports drawings and CAM files to a zip package or a folder. The members share
 * mStruWalkerDocument, mView3DControl, mClashEditControl and mActiveClashResult.
 * EditClashResultText stores the active result, which FinishEditClashResultText then updates and
 * clears. The 3D view's events reach the handlers here only after CreateView3DControl has created
 * the view and attached them. Folder exports pass every target path through GetPathInsideFolder,
 * which returns null for any path that falls outside the chosen folder.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using System.IO.Packaging;
using System.Xml.XPath;
using System.Web;
using Point = System.Drawing.Point;
using System.Security.Permissions;
using System.Xml.Serialization;
using System.Security.Cryptography;
using TALLENEX.Applications.StruWalker.Controls.AWS;
using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Applications.StruWalker.Controls.Properties;
using TALLENEX.Applications.StruWalker.Core.Properties;
using TALLENEX.Applications.StruWalker.Controls.ViewPoints;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Shared.Controls.BaseControls;
using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;
using HtmlAgilityPack;

namespace TALLENEX.Applications.StruWalker.Controls
{
	///<summary>A Windows control that provides 3D visualisation of StruCad models.</summary>
	public partial class StruWalkerControl : BaseControl, IUnitsProvider
	{
		#region Public Methods
		/// <summary>Returns a collection of welding information about welds attached to parts of an assembly.</summary>
		/// <param name="mark">The assembly mark to search for.</param>
		/// <returns>A collection of welding information.</returns>
		public List<Dictionary<string, object>> GetMarkWeldData(string mark)
		{
			// entityFound separates two results: null when no model holds an assembly with the
			// mark, and an empty list when an assembly is found but has no welds.
			bool entityFound = false;
			List<Dictionary<string, object>> markWeldData = new List<Dictionary<string,object>>();
			// Models are searched in document order, and the break below stops at the first model
			// that holds a matching assembly.
			foreach (StruWalkerModel model in this.mStruWalkerDocument.Models)
			{
				// Get attribute definition for mark                
				string markAttributeName = this.GetModelMarkAttributeKey(model);
				// Models with no mark attribute key are skipped.
				if (markAttributeName != null)
				{
					var markAttribute = model.GetAttributeDefinitionByName(markAttributeName);
					// The lambda below captures markValue and overwrites it for each assembly.
					// Because of the &&, it is read only when GetAttribute has just returned true
					// for that assembly.
					object markValue = null;

					// Search for all assemblies matching the given mark
					List<Assembly> selectedAssemblies = model.Assemblies.Where(assembly => assembly.GetAttribute(markAttributeName, out markValue) && markValue.ToString() == mark).ToList();

					// Take the first matching assembly and get its mark only welds
					Assembly onlyAssembly = selectedAssemblies.FirstOrDefault();
					// When several assemblies share the mark, only the first is used.
					if (onlyAssembly != null)
					{
						string guidAttributeName = this.GetModelGUIDAttributeKey(model);
						AttributeDefinition guidAttribute = null;
						// guidAttribute stays null when the model has no GUID key, and it is
						// passed on to GetWeldInformation as null.
						if (guidAttributeName != null)
						{
							guidAttribute = model.GetAttributeDefinitionByName(guidAttributeName);
						}

						// Only Weld entities of the assembly are collected, and each gives one
						// dictionary in the assembly's entity order.
						List<Entity> welds = onlyAssembly.Entities.Where(entity => entity is Weld).ToList();
						foreach (Entity weldEntity in welds)
						{
							var weld = weldEntity as Weld;
							markWeldData.Add(this.GetWeldInformation(markAttribute, guidAttribute, weld));
						}
						entityFound = true;
						break;
					}
				}
			}
			if (entityFound)
			{
				return markWeldData;
			}
			// Reached only when no model had an assembly with the given mark.
			return null;
		}
		/// <summary>Returns a collection of welding information from a weld entity.</summary>
		/// <returns>A collection of welding information.</returns>
		private Dictionary<string, object> GetWeldInformation(AttributeDefinition markAttribute, AttributeDefinition guidAttribute, Weld weldEntity)
		{
			// Callers read values by these fixed key names. The Above* keys exist only when
			// HasAbovePath is true, and the Below* keys only when HasBelowPath is true, so the key
			// set can differ from weld to weld.
			Dictionary<string, object> entityMarkWeldData = new Dictionary<string, object>();
			object mainPartMark = null;
			// The return value of GetAttribute is ignored and each value is then converted with
			// Convert.ToString, so a part that lacks the attribute gives an empty string.
			weldEntity.MainPart.GetAttribute(markAttribute, out mainPartMark);
			entityMarkWeldData.Add("MainPartMark", Convert.ToString(mainPartMark));
			object mainPartGUID = null;
			weldEntity.MainPart.GetAttribute(guidAttribute, out mainPartGUID);
			entityMarkWeldData.Add("MainPartGUID", Convert.ToString(mainPartGUID));
			object secondaryPartMark = null;
			weldEntity.SecondaryPart.GetAttribute(markAttribute, out secondaryPartMark);
			entityMarkWeldData.Add("SecondaryPartMark", Convert.ToString(secondaryPartMark));
			object secondaryPartGUID = null;
			weldEntity.SecondaryPart.GetAttribute(guidAttribute, out secondaryPartGUID);
			entityMarkWeldData.Add("SecondaryPartGUID", Convert.ToString(secondaryPartGUID));
			entityMarkWeldData.Add("HasAbovePath", weldEntity.AbovePath != null);
			if (weldEntity.AbovePath != null)
			{
				// The path length is computed against the weld's parent model and rounded to three
				// decimals in millimetres, so 152.34567 becomes 152.346.
				entityMarkWeldData.Add("AboveLength", Math.Round(weldEntity.AbovePath.CalculateLength(weldEntity.ParentModel).Millimeters, 3));
				entityMarkWeldData.Add("AboveGrooveAngle", weldEntity.AbovePath.GrooveAngle);
				entityMarkWeldData.Add("AboveContour", weldEntity.AbovePath.Contour.ToString());
				// Measurements are stored as millimetre doubles and enumerations as their string
				// names.
				entityMarkWeldData.Add("AboveEffectiveThroat", weldEntity.AbovePath.EffectiveThroat.Millimeters);
				// The weld counts as a stitch weld only when both stitch length and stitch pitch
				// are non-zero. A length of 50 with a pitch of 0 gives false.
				entityMarkWeldData.Add("AboveStitchWeld", weldEntity.AbovePath.StitchLength != 0 && weldEntity.AbovePath.StitchPitch != 0);
				entityMarkWeldData.Add("AboveStitchLength", weldEntity.AbovePath.StitchLength.Millimeters);
				entityMarkWeldData.Add("AboveStitchPitch", weldEntity.AbovePath.StitchPitch.Millimeters);
				entityMarkWeldData.Add("AboveSize", weldEntity.AbovePath.Size.Millimeters);
				entityMarkWeldData.Add("AboveType", weldEntity.AbovePath.WeldType.ToString());
			}
			entityMarkWeldData.Add("HasBelowPath", weldEntity.BelowPath != null);
			if (weldEntity.BelowPath != null)
			{
				entityMarkWeldData.Add("BelowLength", Math.Round(weldEntity.BelowPath.CalculateLength(weldEntity.ParentModel).Millimeters, 3));
				entityMarkWeldData.Add("BelowGrooveAngle", weldEntity.BelowPath.GrooveAngle);
				entityMarkWeldData.Add("BelowContour", weldEntity.BelowPath.Contour.ToString());
				entityMarkWeldData.Add("BelowEffectiveThroat", weldEntity.BelowPath.EffectiveThroat.Millimeters);
				entityMarkWeldData.Add("BelowStitchWeld", weldEntity.BelowPath.StitchLength != 0 && weldEntity.BelowPath.StitchPitch != 0);
				entityMarkWeldData.Add("BelowStitchLength", weldEntity.BelowPath.StitchLength.Millimeters);
				entityMarkWeldData.Add("BelowStitchPitch", weldEntity.BelowPath.StitchPitch.Millimeters);
				entityMarkWeldData.Add("BelowSize", weldEntity.BelowPath.Size.Millimeters);
				entityMarkWeldData.Add("BelowType", weldEntity.BelowPath.WeldType.ToString());
			}
			// The remaining keys describe the whole weld and are added whether or not any path
			// exists.
			entityMarkWeldData.Add("Finish", weldEntity.Finish.ToString());
			entityMarkWeldData.Add("RootFace", weldEntity.RootFace.Millimeters);
			entityMarkWeldData.Add("RootFaceOpening", weldEntity.RootOpening.Millimeters);
			// Standard, ReferenceText and ShopWeld are stored as they are, without string
			// conversion.
			entityMarkWeldData.Add("Standard", weldEntity.Standard);
			entityMarkWeldData.Add("ElectrodeStrength", weldEntity.ElectrodeClassification.ToString());
			entityMarkWeldData.Add("NDTInspection", weldEntity.NDTInspection.ToString());
			entityMarkWeldData.Add("ProcessType", weldEntity.Type.ToString());
			entityMarkWeldData.Add("ReferenceText", weldEntity.ReferenceText);
			entityMarkWeldData.Add("ShopWeld", weldEntity.ShopWeld);

			return entityMarkWeldData;
		}
		/// <summary>Returns the total length of all welded parts' length.</summary>
		/// <param name="assemblyGuid">The guid of the assembly to return the length of.</param>
		/// <param name="partGuids">A collection of parts within the given assembly.</param>
		/// <returns>The length of the welded parts.</returns>
		public double GetAssemblyLength(string assemblyGuid, List<string> partGuids)
		{
			// Zero is returned when no model has an assembly with the given GUID.
			double assemblyLength = 0;
			foreach (StruWalkerModel model in this.mStruWalkerDocument.Models)
			{
				// Search for all assemblies matching the given guid
				string guidAttributeName = this.GetModelGUIDAttributeKey(model);
				// Models without a GUID attribute key are skipped.
				if (guidAttributeName != null)
				{
					object guidValue = null;
					// The captured guidValue is read only when GetAttribute succeeds for that
					// assembly, because of the short-circuiting &&.
					List<Assembly> selectedAssemblies = model.Assemblies.Where(assembly => assembly.GetAttribute(guidAttributeName, out guidValue) && guidValue.ToString() == assemblyGuid).ToList();

					// Take the first matching assembly and get its mark only welds
					Assembly onlyAssembly = selectedAssemblies.FirstOrDefault();
					if (onlyAssembly != null)
					{
						// Use weld rules helper to determine the given assembly's length
						var wrh = new WeldingRulesHelper(onlyAssembly);
						// WeldingRulesHelper computes the length from the first matching assembly
						// and the given part GUIDs. The break then ends the search across models.
						assemblyLength = wrh.AssemblyLength(partGuids);
						break;
					}
				}
			}
			return assemblyLength;
		}
		/// <summary>Returns the minimum inside radius of the welded parts; this is not calculated and is always zero.</summary>
		/// <param name="assemblyGuid">The guid of the assembly to return the radius of.</param>
		/// <param name="partGuids">A collection of parts within the given assembly.</param>
		/// <returns>Always zero.</returns>
		public double GetAssemblyRadius(string assemblyGuid, List<string> partGuids)
		{
			double totalRadius = 0;
			return totalRadius;
		}
		/// <summary>Placeholder for creating the AWS Welding File; no file is written.</summary>
		/// <param name="filePath">The file path for the output.</param>
		/// <param name="fileName">The AWS Welding Output File Name.</param>
		/// <param name="assemblyGuid">The assembly Guid of the assembly in question.</param>
		/// <param name="partGuids">The part Guids that are welded.</param>
		/// <returns>Always False.</returns>
		public bool OutputAwsFile(string filePath, string fileName, string assemblyGuid, List<string> partGuids)
		{
			return false;
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// A single notes editor is created on first use and reused after that. Its finish and
		/// cancel events route to the handlers that call FinishEditClashResultText.
		/// </summary>
		public void EditClashResultText(ClashResult result)
		{
			// Stored so that FinishEditClashResultText knows which result to update.
			mActiveClashResult = result;
			if (mClashEditControl == null)
			{
				mClashEditControl = new ClashNotesEditControl();
				mClashEditControl.ClashResultNotesText = string.Empty;
				mClashEditControl.FinishEditEvent += new EventHandler(ClashEditControl_FinishEditEvent);
				mClashEditControl.CancelEditEvent += new EventHandler(ClashEditControl_CancelEditEvent);

				Controls.Add(mClashEditControl);
			}

			// Label offsets in pixels for the clash marker, centred on its origin.
			Point clashCircleOffset = result.GetLabelOffsets(22, Render.IconOrigin.Centre);
			// Converts pixel offsets into world units at the depth of the clash location, so the
			// editor keeps the same on-screen distance from the marker at any zoom.
			Double scalePerPixel = mView3DControl.Camera.GetScalePerPixel(result.Location);

			// The world anchor moves right by the horizontal offset plus two text-box paddings.
			// With offset X 10, padding 4 and scale 0.5, that gives (10 + 8) * 0.5 = 9 units along
			// Camera.Right.
			var zeroPosition = result.Location + ((clashCircleOffset.X + Render.TextBoxPadding * 2) * scalePerPixel * mView3DControl.Camera.Right);
			// The anchor then moves up by half the vertical offset before it is projected to
			// client coordinates.
			zeroPosition = zeroPosition + ((clashCircleOffset.Y / 2) * scalePerPixel * mView3DControl.Camera.Up);

			var point = mView3DControl.GetClientPosition(zeroPosition);
			// When a result has no notes, the reused editor is cleared.
			if (result.Notes != string.Empty)
			{
				mClashEditControl.ClashResultNotesText = mActiveClashResult.Notes;
			}
			else
			{
				mClashEditControl.ClashResultNotesText = string.Empty;
			}

			// Shifts the editor up by half its height so it is vertically centred on the projected
			// point.
			point.Y = point.Y - (mClashEditControl.Size.Height / 2);
			mClashEditControl.Location = point;
			mClashEditControl.BringToFront();
			mClashEditControl.Visible = true;
			mClashEditControl.StartEdit();
		}
		/// <summary>
		/// Does nothing when no result is active, so a second finish or cancel after the first has
		/// no effect.
		/// </summary>
		private void FinishEditClashResultText(bool saveChanges)
		{
			if (mActiveClashResult != null)
			{
				if (saveChanges)
				{
					// Notes are copied back, and the edited event raised, only when saving.
					// Cancelling leaves the result's notes unchanged.
					mActiveClashResult.Notes = mClashEditControl.ClashResultNotesText;
					if (mClashResultEditedHandlers != null)
					{
						mClashResultEditedHandlers(this, new ClashResultEventArgs(mActiveClashResult));
					}
				}
				// In both cases the active result is cleared, the editor is hidden, and focus and
				// a redraw go back to the 3D view.
				mActiveClashResult = null;
				mClashEditControl.Visible = false;
				mView3DControl.Focus();
				mView3DControl.Invalidate();
			}
		}
		/// <summary>
		/// Creates the view at most once. It needs mInitialise3DControl set and no existing view.
		/// If construction throws, an error box is shown and false is returned, and because
		/// mInitialise3DControl stays set, a later call tries again.
		/// </summary>
		public bool CreateView3DControl()
		{
			bool success = true;
			if (mInitialise3DControl && mView3DControl == null)
			{
				// Check for current render api before creating a view.
				try
				{
					// The rendering API comes from the saved settings, and lite mode is passed
					// through to the view.
					mView3DControl = new View3DControl(StruWalkerSettings.Default.RenderAPI, mLiteMode);
				}
				catch (Exception e)
				{
					const string ERROR_DESCRIPTION = "";
					System.Windows.Forms.MessageBox.Show(e.Message + ERROR_DESCRIPTION, "Failed to create 3D view.", MessageBoxButtons.OK, MessageBoxIcon.Error);
					mView3DControl = null;
					success = false;
				}

				if (mView3DControl != null)
				{
					mView3DControl.BackColor = Color.DarkBlue;
					mView3DControl.DrawFullDetailAfterDelay = true;
					mView3DControl.DrawLogo = false;
					mView3DControl.MouseHoverEnabled = false;
					mView3DControl.MouseHoverTime = 400;
					mView3DControl.Dock = DockStyle.Fill;
					// Sets the draw mode on the static Render class, which applies beyond this
					// view.
					Render.CurrentDrawMode = Render.DrawMode.Quick;
					// Handlers are attached before the view joins the Controls collection and is
					// first invalidated.
					AttachView3DControlHandlers();
					Controls.Add(mView3DControl);
					mView3DControl.BringToFront();
					mView3DControl.Visible = true;
					mView3DControl.Invalidate();
					// Textures are loaded only after the view exists. The flag is then cleared so
					// later calls skip creation.
					LoadTextures();
					mInitialise3DControl = false;

					// Create our default lights.
					mStruWalkerDocument.SetupDefaultLights();
				}
			}

			return success;
		}
		/// <summary>
		/// Camera and camera-path events are wired only when the view has a camera. The other view
		/// events are always wired.
		/// </summary>
		private void AttachView3DControlHandlers()
		{
			if (mView3DControl.Camera != null)
			{
				mView3DControl.Camera.ViewChanged += new EventHandler(Camera_ViewChanged);
				mView3DControl.Camera.CameraPath.EnabledChanged += new EventHandler(CameraPath_EnabledChanged);
			}

			mView3DControl.UpdateEvent += new UpdateEventHandler(View3DControl_Update);
			mView3DControl.KeyDown += new KeyEventHandler(View3DControl_KeyDown);
			mView3DControl.DoCompressVideoEvent += new EventHandler<CompressVideoEventArgs>(View3DControl_DoCompressVideoEvent);
			mView3DControl.VideoCaptureStarted += new EventHandler(View3DControl_VideoCaptureStarted);
			mView3DControl.VideoCaptureFinished += new EventHandler<CompressVideoEventArgs>(View3DControl_VideoCaptureFinished);
			mView3DControl.MouseMove += new MouseEventHandler(View3DControl_MouseMove);
			mView3DControl.MouseDown += new MouseEventHandler(View3DControl_MouseDown);
			mView3DControl.DrawEvent += new DrawEventHandler(DrawCallback);
			mView3DControl.PickDrawEvent += new PickDrawEventHandler(PickDrawCallback);
			mView3DControl.PickResultEvent += new PickResultEventHandler(PickResultCallback);
			mView3DControl.IdleEvent += new IdleEventHandler(IdleCallback);
			mView3DControl.ScreenDrawEvent += new DrawEventHandler(ScreenDrawCallback);

			// Lite mode starts with the rotate tool, and any other mode starts with the
			// multi-purpose select tool.
			if (mLiteMode)
			{
				mView3DControl.SelectUserTool(new RotateTool(mView3DControl));
			}
			else
			{
				mView3DControl.SelectMultiPurposeSelectTool();
			}
		}
		/// <summary>
		/// Reads line by line and returns true at the first line that matches StepFileSchema and
		/// also either the structural frame or the data section pattern. It returns false at end of
		/// file. The reader is closed in the finally block on every exit, while errors from opening
		/// or reading still reach the caller.
		/// </summary>
		private bool CheckCIS2File(string filePath)
		{
			StreamReader sr = null;
			try
			{
				string currentLine = string.Empty;
				sr = new StreamReader(filePath);
				while ((currentLine = sr.ReadLine()) != null)
				{
					if (Regex.IsMatch(currentLine, StepFileSchema))
					{
						if (Regex.IsMatch(currentLine, StepStructuralFrameSchema) || Regex.IsMatch(currentLine, StepDataSectionSchema))
						{
							return true;
						}
					}
				}
				return false;
			}
			finally
			{
				if (sr != null)
				{
					sr.Close();
				}
			}
		}
		/// <summary>
		/// Returns true at the first line matching DesignDataTransferElement and false at end of
		/// file. The finally block closes the reader on every exit.
		/// </summary>
		private bool CheckSD2File(string filePath)
		{
			StreamReader sr = null;
			try
			{
				string currentLine = string.Empty;
				sr = new StreamReader(filePath);
				while ((currentLine = sr.ReadLine()) != null)
				{
					if (Regex.IsMatch(currentLine, DesignDataTransferElement))
					{
						return true;
					}
				}
				return false;
			}
			finally
			{
				if (sr != null)
				{
					sr.Close();
				}
			}
		}
		/// <summary>
		/// Returns true at the first line matching BocadTransferElement and false at end of file.
		/// The finally block closes the reader on every exit.
		/// </summary>
		private bool CheckBocadFile(string filePath)
		{
			StreamReader sr = null;
			try
			{
				string currentLine = string.Empty;
				sr = new StreamReader(filePath);
				while ((currentLine = sr.ReadLine()) != null)
				{
					if (Regex.IsMatch(currentLine, BocadTransferElement))
					{
						return true;
					}
				}
				return false;
			}
			finally
			{
				if (sr != null)
				{
					sr.Close();
				}
			}
		}
		///<summary>Remove the specified model from the document.</summary>
		///<param name="model">The model to remove.</param>
		public void RemoveModel(StruWalkerModel model)
		{
			DialogResult removePromptResult = MessageBox.Show(string.Format(TALLENEX.Shared.StruCad.StruCadSystemStrings.StruWalkerRemoveModelPromptCaption, model.Name), TALLENEX.Shared.StruCad.StruCadSystemStrings.StruWalkerRemoveModelTitleCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
			// Nothing is removed unless the user answers Yes.
			if (removePromptResult == DialogResult.Yes && model != null)
			{
				// Loop through the document clash jobs
				for (int i = 0; i < this.mStruWalkerDocument.ClashJobs.Count; i++)
				{
					var clashJob = this.mStruWalkerDocument.ClashJobs[i];
					var groups = clashJob.SelectionGroups;
					if (groups.Where(group => group.ModelIdentifier == model.Identifier).Count() > 0)
					{
						this.mStruWalkerDocument.ClashJobs.Remove(clashJob);
						i = i - 1;
					}
				}
				// Loop through the document clash selections
				for (int i = 0; i < this.mStruWalkerDocument.ClashSelectionSets.Count; i++)
				{
					var clashSelection = this.mStruWalkerDocument.ClashSelectionSets[i];
					if (clashSelection.ModelIdentifier == model.Identifier)
					{
						this.mStruWalkerDocument.ClashSelectionSets.Remove(clashSelection);
						i = i - 1;
					}
				}
				// Loop through the document viewpoints
				for (int i = 0; i < this.mStruWalkerDocument.ViewPoints.Count; i++)
				{
					var viewPoint = this.mStruWalkerDocument.ViewPoints[i];
					if (viewPoint.ParentModelIdentifiers.Contains(model.Identifier))
					{
						this.mStruWalkerDocument.ViewPoints.Remove(viewPoint);
						i = i - 1;
					}
				}
				// Dependent items are removed before the model itself. The document is then
				// flagged as changed.
				this.mStruWalkerDocument.RemoveModel(model);
				OnModelChanged();
				ChangesMade = true;
			}
		}
		#region DrawingMethods
		/// <summary>
		/// Asks for a zip path, then asks whether to strip the drawings, writes every drawing of
		/// every model as a package part, and only after the package is closed carries out the
		/// removal.
		/// </summary>
		public void ExtractAllDrawingsToZip()
		{
			SaveFileDialog dlgSave = new SaveFileDialog();
			dlgSave.Filter = string.Format("{0} (*.zip)|*.zip", StruCadSystemStrings.ZipArchiveCaption);
			if (dlgSave.ShowDialog(this) == DialogResult.OK)
			{
				string applicationNamePrompt = StruCadSystemStrings.StruWalkerEvolutionApplicationCaption;
				if (ProductData.Initialised)
				{
					// Every occurrence of that caption text, matched without regard to case, is
					// replaced with the product name.
					applicationNamePrompt = applicationNamePrompt.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);
				}
				DialogResult removeDrawingsPrompt = MessageBox.Show(StruCadSystemStrings.RemoveDrawingsAfterExtractionCaption, applicationNamePrompt, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
				// An existing file is deleted first, because OpenOrCreate would otherwise open the
				// old package with its existing parts.
				if (File.Exists(dlgSave.FileName))
				{
					File.Delete(dlgSave.FileName);
				}
				using (Package pa = Package.Open(dlgSave.FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
				{
					foreach (StruWalkerModel model in mStruWalkerDocument.Models)
					{
						foreach (string fileName in model.DrawingsContainer.DrawingFiles.Keys)
						{
							string drawingName = fileName;
							// Sanitise name before exporting
							if (drawingName.Contains(" "))
							{
								drawingName = drawingName.Replace(" ", "_");
							}
							Uri uriTest = new System.Uri("/" + drawingName, UriKind.Relative);
							// Part URIs must be unique within a package. The same name in two
							// models, or names that differ only by a space versus an underscore,
							// make CreatePart throw.
							PackagePart pp2 = pa.CreatePart(uriTest, "application/octet-stream", CompressionOption.Maximum);
							pp2.GetStream().Write(model.DrawingsContainer.DrawingFiles[fileName].Data, 0, model.DrawingsContainer.DrawingFiles[fileName].Data.Length);
						}
					}
					pa.Close();
				}
				// Empties each drawing container and removes the Drawing attribute from entities,
				// their bodies and assemblies. The ShaftDrawing body attribute is removed only for
				// StruCadBswx models.
				if (removeDrawingsPrompt == DialogResult.Yes)
				{
					foreach (StruWalkerModel model in mStruWalkerDocument.Models)
					{

						model.DrawingsContainer.EmptyContainer();
						foreach (Entity e in model.Entities)
						{
							e.RemoveAttribute("Drawing");
							e.Body.RemoveAttribute("Drawing");
							if (model.Source == StruWalkerModel.ModelSource.StruCadBswx)
							{
								e.Body.RemoveAttribute("ShaftDrawing");
							}
						}
						foreach (Assembly a in model.Assemblies)
						{
							a.RemoveAttribute("Drawing");
						}
					}
				}
			}
		}

		/// <summary>
		/// Follows the same flow as the drawing export, but for CAM files and the CamFile
		/// attribute. There is no source-specific attribute here.
		/// </summary>
		public void ExtractAllCamFilesToZip()
		{
			SaveFileDialog dlgSave = new SaveFileDialog();
			dlgSave.Filter = string.Format("{0} (*.zip)|*.zip", StruCadSystemStrings.ZipArchiveCaption);
			if (dlgSave.ShowDialog(this) == DialogResult.OK)
			{
				string applicationNamePrompt = StruCadSystemStrings.StruWalkerEvolutionApplicationCaption;
				if (ProductData.Initialised)
				{
					applicationNamePrompt = applicationNamePrompt.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);
				}
				DialogResult removeCamFilesPrompt = MessageBox.Show(StruCadSystemStrings.RemoveCamFilesAfterExtractionCaption, applicationNamePrompt, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
				if (File.Exists(dlgSave.FileName))
				{
					File.Delete(dlgSave.FileName);
				}
				using (Package pa = Package.Open(dlgSave.FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
				{
					foreach (StruWalkerModel model in mStruWalkerDocument.Models)
					{
						foreach (string fileName in model.CamFileContainer.CamFiles.Keys)
						{
							string camFileName = fileName;
							// Sanitise name before exporting
							if (camFileName.Contains(" "))
							{
								camFileName = camFileName.Replace(" ", "_");
							}
							Uri uriTest = new System.Uri("/" + camFileName, UriKind.Relative);
							PackagePart pp2 = pa.CreatePart(uriTest, "application/octet-stream", CompressionOption.Maximum);
							pp2.GetStream().Write(model.CamFileContainer.CamFiles[fileName].Data, 0, model.CamFileContainer.CamFiles[fileName].Data.Length);
						}
					}
					pa.Close();
				}
				if (removeCamFilesPrompt == DialogResult.Yes)
				{
					foreach (StruWalkerModel model in mStruWalkerDocument.Models)
					{
						model.CamFileContainer.EmptyContainer();
						foreach (Entity e in model.Entities)
						{
							e.RemoveAttribute("CamFile");
							e.Body.RemoveAttribute("CamFile");
						}
						foreach (Assembly a in model.Assemblies)
						{
							a.RemoveAttribute("CamFile");
						}
					}
				}
			}
		}
		/// <summary>
		/// Writes each named drawing as given. Unlike the parameterless overload, it does not
		/// follow dependencies.
		/// </summary>
		public void ExtractSelectedDrawings(StruWalkerModel model, string folder, List<string> drawings)
		{
			foreach (string fileName in drawings)
			{
				WriteDrawing(model, folder, fileName);
			}
		}

		/// <summary>
		/// Gathers drawing keys from the bodies of selected entities, including ShaftDrawing for
		/// StruCadBswx models, and from selected assemblies. Each drawing is written together with
		/// its dependencies.
		/// </summary>
		public void ExtractSelectedDrawings()
		{
			FolderBrowserDialog dlgBrowse = new FolderBrowserDialog();
			if (dlgBrowse.ShowDialog(this) == DialogResult.OK)
			{
				foreach (Entity e in this.mStruWalkerDocument.Models.SelectMany(model => model.GetSelectedEntities()))
				{
					string drawingKey = null;
					// For entities, the key is read from the body, not from the entity itself.
					if (e.Body.GetAttribute<string>("Drawing", out drawingKey))
					{
						DrawingFile drawingFile = e.ParentModel.DrawingsContainer.DrawingFiles[drawingKey];
						WriteDrawing(e.ParentModel, dlgBrowse.SelectedPath, drawingKey);
						foreach (DrawingFile dependency in drawingFile.Dependencies)
						{
							// The dependency's RelativePath is used as the lookup key in
							// WriteDrawing. A file shared by several selections is written again
							// each time and overwritten.
							WriteDrawing(e.ParentModel, dlgBrowse.SelectedPath, dependency.RelativePath);
						}
					}
					if (e.ParentModel.Source == StruWalkerModel.ModelSource.StruCadBswx)
					{
						if (e.Body.GetAttribute<string>("ShaftDrawing", out drawingKey))
						{
							DrawingFile drawingFile = e.ParentModel.DrawingsContainer.DrawingFiles[drawingKey];
							WriteDrawing(e.ParentModel, dlgBrowse.SelectedPath, drawingKey);
							foreach (DrawingFile dependency in drawingFile.Dependencies)
							{
								WriteDrawing(e.ParentModel, dlgBrowse.SelectedPath, dependency.RelativePath);
							}
						}
					}
				}
				foreach (Assembly a in this.mStruWalkerDocument.Models.SelectMany(model => model.GetSelectedAssemblies()))
				{
					var drawingKey = string.Empty;
					if (a.GetAttribute<string>("Drawing", out drawingKey))
					{
						DrawingFile drawingFile = a.ParentModel.DrawingsContainer.DrawingFiles[drawingKey];
						WriteDrawing(a.ParentModel, dlgBrowse.SelectedPath, drawingKey);
						foreach (DrawingFile dependency in drawingFile.Dependencies)
						{
							WriteDrawing(a.ParentModel, dlgBrowse.SelectedPath, dependency.RelativePath);
						}
					}
				}
			}
		}
		/// <summary>
		/// The key selects the drawing, but the output location comes from its RelativePath. Paths
		/// outside the folder are skipped without notice, and File.WriteAllBytes overwrites
		/// existing files and does not create missing subfolders.
		/// </summary>
		private void WriteDrawing(StruWalkerModel model, string folder, string file)
		{
			var drawingFile = model.DrawingsContainer.DrawingFiles[file];
			string path = GetPathInsideFolder(folder, drawingFile.RelativePath);
			if (path != null)
			{
				File.WriteAllBytes(path, drawingFile.Data);
			}
		}
		/// <summary>
		/// Returns the full path, or null when relativePath resolves outside folder. A null or
		/// empty folder means the current directory.
		/// </summary>
		private static string GetPathInsideFolder(string folder, string relativePath)
		{
			string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
			// The trailing separator keeps a sibling folder such as C:\out2 from passing the
			// prefix test for C:\out.
			if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				baseFolder += Path.DirectorySeparatorChar;
			}
			// With folder C:\out, "sub\a.dwg" gives C:\out\sub\a.dwg, while "..\a.dwg" gives
			// C:\a.dwg and so null. A rooted relativePath is taken as is by Path.Combine and then
			// checked the same way.
			string fullPath = Path.GetFullPath(Path.Combine(baseFolder, relativePath));
			if (!fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			return fullPath;
		}

		/// <summary>
		/// CAM keys come from the bodies of selected entities and from selected assemblies. No
		/// dependencies are followed.
		/// </summary>
		public void ExtractSelectedCamFiles()
		{
			FolderBrowserDialog dlgBrowse = new FolderBrowserDialog();
			if (dlgBrowse.ShowDialog(this) == DialogResult.OK)
			{
				foreach (Entity e in this.mStruWalkerDocument.Models.SelectMany(model => model.GetSelectedEntities()))
				{
					var camFileKey = string.Empty;
					if (e.Body.GetAttribute<string>("CamFile", out camFileKey))
					{
						WriteCamFile(e.ParentModel, dlgBrowse.SelectedPath, camFileKey);
					}
				}
				foreach (Assembly a in this.mStruWalkerDocument.Models.SelectMany(model => model.GetSelectedAssemblies()))
				{
					var camFileKey = string.Empty;
					if (a.GetAttribute<string>("CamFile", out camFileKey))
					{
						WriteCamFile(a.ParentModel, dlgBrowse.SelectedPath, camFileKey);
					}
				}
			}
		}
		/// <summary>
		/// Like WriteDrawing, the target is the CAM file's RelativePath kept inside the folder, and
		/// existing files are overwritten.
		/// </summary>
		private void WriteCamFile(StruWalkerModel model, string folder, string file)
		{
			CamFile camFile = model.CamFileContainer.CamFiles[file];
			string path = GetPathInsideFolder(folder, camFile.RelativePath);
			if (path != null)
			{
				File.WriteAllBytes(path, camFile.Data);
			}
		}
		#endregion
		#endregion
		#region Private Event Handlers
		/// <summary>
		/// Any change to the camera view hides the tooltip.
		/// </summary>
		private void Camera_ViewChanged(object sender, EventArgs e)
		{
			HideToolTip();
		}
		/// <summary>
		/// Disabling the camera path while a video is recording ends the capture.
		/// </summary>
		private void CameraPath_EnabledChanged(Object sender, EventArgs e)
		{
			CameraPath currentPath = (CameraPath)sender;
			if (!currentPath.Enabled && mView3DControl.VideoRecording)
			{
				mView3DControl.EndVideoCapture();
			}
		}
		/// <summary>
		/// Leaving the annotation editor commits the edit, the same as finishing it, and cancelling
		/// discards it.
		/// </summary>
		private void AnnotationEditControl_Leave(object sender, EventArgs e)
		{
			FinishEditAnnotation(true);
		}
		private void AnnotationEditControl_FinishEditEvent(object sender, EventArgs e)
		{
			FinishEditAnnotation(true);
		}
		private void AnnotationEditControl_CancelEditEvent(object sender, EventArgs e)
		{
			FinishEditAnnotation(false);
		}
		private void MarkUpTextControl_Leave(object sender, EventArgs e)
		{
			FinishEditAnnotation(true);
		}
		private void MarkUpTextControl_FinishEditEvent(object sender, EventArgs e)
		{
			FinishEditMarkUp(true);
		}
		private void MarkUpTextControl_CancelEditEvent(object sender, EventArgs e)
		{
			FinishEditAnnotation(false);
		}
		private void MarkUpEditControl_Leave(object sender, EventArgs e)
		{
			FinishEditMarkUp(true);
		}
		private void MarkUpEditControl_OnRedLineDeleteClickedEvent(object sender, EventArgs e)
		{
			DeleteRedLine();
		}
		private void MarkUpEditControl_OnMarkUpCompleteClickedEvent(object sender, EventArgs e)
		{
			MarkUpCompleted(true);
		}
		/// <summary>
		/// Progress is path time over total time. 15 s of 60 s gives 25, and the int cast
		/// truncates, so 24.9 shows as 24.
		/// </summary>
		private void View3DControl_Update(object sender, TimeSpan elapsedTime)
		{
			if (mVideoRecordingProgressForm != null)
			{
				double percent = 100 * (mView3DControl.Camera.CameraPath.Time.TotalSeconds / mView3DControl.Camera.CameraPath.TotalTime.TotalSeconds);
				mVideoRecordingProgressForm.ProgressValue = (int)percent;
			}
			// The erection sequence animator advances only while it is enabled.
			if (mErectionSequenceAnimator.Enabled)
			{
				mErectionSequenceAnimator.Update(elapsedTime);
			}
		}
		/// <summary>
		/// In any mode other than embedded console, Escape is resolved in priority order: leave
		/// full screen, else delete the active annotation, else cancel the tool action, else
		/// restore the previous tool, else change tool. Escape is marked handled in every mode.
		/// </summary>
		private void View3DControl_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				if (mMode != StruWalkerMode.EmbeddedConsole)
				{
					if (FullScreen)
					{
						SetFullScreen(false);
					}
					else if (mActiveAnnotation != null)
					{
						DeleteActiveAnnotation();
					}
					else if (!(mView3DControl.CancelToolAction()) && !(mView3DControl.RestorePreviousTool()))
					{
						// Any tool other than the rotate tool is replaced by DefaultUserTool, or
						// by a new rotate tool when no default is set. When the rotate tool is
						// already active, Escape deselects everything instead.
						if (mView3DControl.CurrentUserTool.GetType() != typeof(RotateTool))
						{
							if (DefaultUserTool == null)
							{
								mView3DControl.SelectUserTool(new RotateTool(mView3DControl));
							}
							else
							{
								mView3DControl.SelectUserTool(DefaultUserTool);
							}
						}
						else
						{
							mStruWalkerDocument.DeselectAllEntities();
							mView3DControl.Invalidate();
						}
					}
				}
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.End)
			{
				FitViewToTransformedClippedBox();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.F5)
			{
				// F5 is forwarded only when the parent form implements the interface, and it is
				// not marked handled here.
				if (this.ParentForm is IStruWalkerFormInterface)
				{
					(this.ParentForm as IStruWalkerFormInterface).KeyDown(Keys.F5);
				}
			}
		}
		/// <summary>
		/// Keeps the camera's notion of model size in step with the document's bounding box.
		/// </summary>
		private void StruWalkerDocument_BoundingBoxChanged(object sender, EventArgs e)
		{
			mView3DControl.Camera.UpdateModelSize(mStruWalkerDocument.BoundingBox);
		}
		#endregion
	}
}
