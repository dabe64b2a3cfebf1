/*
 * Covers drawing, erection-sequence, markup-event, recent-file and save operations of the
 * StruWalkerControl. Drawing names are read from the "Drawing" or "ShaftDrawing" attributes of
 * selected assemblies and bodies and filtered by body type. They are then resolved through each
 * model's DrawingsContainer and printed or shown through the parent form. Erection animations are
 * driven through one animator field, which a Generate call must create before the start, pause,
 * stop and speed methods are used. SaveModel asks for a target version and file, then runs the
 * save on a BackgroundWorker while pumping UI messages; the background save may strip drawings and
 * CAM files before writing and puts them back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Collections;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinSchedule;
using Infragistics.Win.UltraWinToolbars;
using TALLENEX.Applications.StruWalker.Controls.Forms;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Applications.StruWalker.Controls.Printing;
using TALLENEX.Shared.Controls.BaseControls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Imports;
using TALLENEX.Shared.ModelObjects;
using TALLENEX.Shared.ModelObjects.PieceImplementations;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.StruCad.Constants;
using TALLENEX.Shared.Clash;
using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Applications.StruWalker.Controls.Properties;
using TALLENEX.Applications.StruWalker.Core.Properties;
using TALLENEX.Shared.StruCad;

#pragma warning disable 1591

namespace TALLENEX.Applications.StruWalker.Controls
{
	public partial class StruWalkerControl : BaseControl, IUnitsProvider
	{
		/// <summary>
		/// Collects the drawing names of the selected items for each model and prints them. For
		/// Assembly the names come from selected assemblies; for the other types they come from
		/// selected bodies. Any DrawingType other than the four handled raises ArgumentException
		/// before anything is printed.
		/// </summary>
		public void PrintSelectedDrawings(DrawingType drawingType)
		{
			string attribName;
			// Fabrication, fitting and assembly drawings share the "Drawing" attribute; only shaft
			// drawings use a separate one.
			switch (drawingType)
			{
				case DrawingType.Fabrication:
				case DrawingType.Fitting:
				case DrawingType.Assembly:
					attribName = "Drawing";
					break;
				case DrawingType.Shaft:
					attribName = "ShaftDrawing";
					break;
				default:
					throw new ArgumentException();
			}

			foreach (StruWalkerModel model in mStruWalkerDocument.Models)
			{
				// A fresh list is built per model, because each model resolves names through its
				// own DrawingsContainer.
				List<string> drawingsToPrint = new List<string>();

				if (drawingType == DrawingType.Assembly)
				{
					// Assembly names are added without a duplicate check, unlike in the body
					// branch below.
					foreach (Assembly assembly in model.GetSelectedAssemblies())
					{
						string drawing;
						if (assembly.GetAttribute(attribName, out drawing))
							drawingsToPrint.Add(drawing);
					}
				}
				else
				{
					foreach (Body member in model.GetSelectedBodies())
					{
						Body.BodyType bodyType;
						// Skips members when fitting drawings are asked for, and non-members when
						// fabrication drawings are asked for. A body without a BodyType attribute
						// is never skipped, and Shaft requests skip nothing. For example, a Member
						// body is skipped for Fitting but kept for Fabrication and Shaft.
						if(member.GetAttribute("BodyType", out bodyType) &&
							(bodyType == Body.BodyType.Member && drawingType == DrawingType.Fitting || bodyType != Body.BodyType.Member && drawingType == DrawingType.Fabrication))
							continue;

						string drawing;
						// The Contains check keeps one copy of a drawing shared by several bodies.
						if (member.GetAttribute(attribName, out drawing) && !drawingsToPrint.Contains(drawing))
							drawingsToPrint.Add(drawing);
					}
				}
				// Called for every model, even when its list is empty.
				PrintDrawings(model.DrawingsContainer, drawingsToPrint);
			}
		}

		/// <summary>
		/// Resolves the names to paths through the container's ExtractDrawings. PDF paths go to
		/// PDFPrinter. Any other path goes to the parent form, and is skipped when the parent form
		/// does not implement IStruWalkerFormInterface.
		/// </summary>
		public void PrintDrawings(DrawingsContainer container, List<string> drawings)
		{
			bool sentToPrinter = false;
			PDFPrinter pdfPrinter = new PDFPrinter();
			foreach (string path in container.ExtractDrawings(drawings))
			{
				// This is a case-sensitive substring test. ".pdf" anywhere in the path, not only
				// as the extension, selects the PDF printer, while ".PDF" does not.
				if (path.Contains(".pdf"))
				{
					pdfPrinter.PrintPDF(path);
				}
				else
				{
					var parentForm =(ParentForm as IStruWalkerFormInterface);
					if (parentForm != null)
					{
						// Only the first non-PDF path in this call is passed true; every later one
						// gets false. sentToPrinter is local, so each PrintDrawings call starts
						// over.
						if (!sentToPrinter)
						{
							parentForm.PrintDrawing(path, true);
							sentToPrinter = true;
						}
						else
							parentForm.PrintDrawing(path, false);
					}
				}
			}
		}

		/// <summary>
		/// Uses the same attribute lookup and body-type filtering as PrintSelectedDrawings. The
		/// difference is that each attribute value is split into several drawing names before they
		/// are shown, model by model.
		/// </summary>
		public void ShowSelectedDrawings(DrawingType drawingType)
		{
			string attribName;
			switch (drawingType)
			{
				case DrawingType.Fabrication:
				case DrawingType.Fitting:
				case DrawingType.Assembly:
					attribName = "Drawing";
					break;
				case DrawingType.Shaft:
					attribName = "ShaftDrawing";
					break;
				default:
					throw new ArgumentException();
			}

			foreach (StruWalkerModel model in mStruWalkerDocument.Models)
			{
				List<string> drawingsToShow = new List<string>();

				// An attribute value may list several drawings joined by any of these characters;
				// for example, "A1;A2|A3" yields "A1", "A2" and "A3". Empty pieces produced by
				// adjacent separators are kept.
				char[] separators = new char[] {'@','/',';','\\','|',':', '&', '%' ,'$', ('#')};

				if (drawingType == DrawingType.Assembly)
				{
					foreach (Assembly assembly in model.GetSelectedAssemblies())
					{
						string drawing;
						if (assembly.GetAttribute(attribName, out drawing))
						{
							List<string> drawings = new List<string>(drawing.Split(separators).ToList());
							foreach (string path in drawings)
							{
								// No duplicate check is made here; ShowDrawings drops duplicates
								// after extraction.
								drawingsToShow.Add(path);
							}
						}
					}
				}
				else
				{
					foreach (Body member in model.GetSelectedBodies())
					{
						Body.BodyType bodyType;
						if (member.GetAttribute("BodyType", out bodyType) &&
							(bodyType == Body.BodyType.Member && drawingType == DrawingType.Fitting ||
							bodyType != Body.BodyType.Member && drawingType == DrawingType.Fabrication))
							continue;

						string drawing;
						if (member.GetAttribute(attribName, out drawing))
						{
							List<string> drawings = new List<string>(drawing.Split(separators).ToList());
							foreach (string path in drawings)
							{
								drawingsToShow.Add(path);
							}
						}
					}
				}
				ShowDrawings(model.DrawingsContainer, drawingsToShow);
			}
		}

		/// <summary>
		/// Reports which drawing types the current selection can offer, using the control's own
		/// selection across all models. The set is empty when nothing selected carries a drawing
		/// attribute.
		/// </summary>
		public HashSet<DrawingType> GetSelectionDrawings()
		{
			HashSet<DrawingType> drawingTypes = new HashSet<DrawingType>();

			string drawing;
			foreach (Assembly selectedAssembly in GetSelectedAssemblies())
			{
				// One assembly with a "Drawing" attribute is enough, so the loop stops at the
				// first one.
				if (selectedAssembly.GetAttribute("Drawing", out drawing))
				{
					drawingTypes.Add(DrawingType.Assembly);
					break;
				}
			}

			foreach (Body selectedMember in GetSelectedBodies())
			{
				if (selectedMember.GetAttribute("Drawing", out drawing))
				{
					// Defaults to Member, so bodies whose BodyType is never read count as
					// fabrication.
					Body.BodyType bodyType = Body.BodyType.Member;

					// For TeklaBswx, SDSTwo and Bocad models the || short-circuits, so BodyType is
					// never read and the body counts as Fabrication. For other sources the body
					// counts only when it has a BodyType attribute: a Member gives Fabrication and
					// any other type gives Fitting. A body with a drawing but no BodyType adds
					// nothing.
					if (selectedMember.ParentModel.Source == StruWalkerModel.ModelSource.TeklaBswx
							|| selectedMember.ParentModel.Source == StruWalkerModel.ModelSource.SDSTwo
							|| selectedMember.ParentModel.Source == StruWalkerModel.ModelSource.Bocad
							|| selectedMember.GetAttribute("BodyType", out bodyType))
					{
						if (bodyType == Body.BodyType.Member)
							drawingTypes.Add(DrawingType.Fabrication);
						else
							drawingTypes.Add(DrawingType.Fitting);
					}
				}

				// Checked independently of the branch above, so one body can contribute both a
				// fabrication or fitting type and Shaft.
				if (selectedMember.GetAttribute("ShaftDrawing", out drawing))
				{
					drawingTypes.Add(DrawingType.Shaft);
				}
			}

			return drawingTypes;
		}

		/// <summary>
		/// Returns true as soon as one selected entity carries the key, either on itself or on its
		/// body. The definition is looked up in each entity's own model; an entity whose model
		/// lacks that definition is skipped.
		/// </summary>
		public bool SelectionHasAttribute(string attributeKey)
		{
			var selectedEntities = GetSelectedEntities();
			foreach (var entity in selectedEntities)
			{
				var attributeDefinition = entity.ParentModel.GetAttributeDefinition(attributeKey);
				if (attributeDefinition != null && (entity.Attributes.ContainsKey(attributeDefinition) 
					|| entity.Body.Attributes.ContainsKey(attributeDefinition)))
						return true;
			}
			return false;
		}

		/// <summary>
		/// Extracted paths are first reduced to distinct ones in first-seen order, then each is
		/// shown.
		/// </summary>
		public void ShowDrawings(DrawingsContainer container, List<string> drawings)
		{
			List<string> drawingsList = new List<string>();
			foreach (string path in container.ExtractDrawings(drawings))
			{
				if (!drawingsList.Contains(path))
					drawingsList.Add(path);
			}

			// Avoid showing duplicates
			foreach (string path in drawingsList)
				ShowDrawing(path);
		}

		/// <summary>
		/// Prefers the parent form. When the parent form does not implement
		/// IStruWalkerFormInterface, the path is raised to mShowDrawingFileHandlers, and nothing
		/// happens if there are no subscribers.
		/// </summary>
		public void ShowDrawing(string path)
		{
			var parentForm = (ParentForm as IStruWalkerFormInterface);
			if (parentForm != null)
			{
				parentForm.ShowDrawing(path);
			}
			else
			{
				if (mShowDrawingFileHandlers != null)
					mShowDrawingFileHandlers(this, new LoadFileEventArgs(path));
			}
		}

	    	/// <summary>
	    	/// Replaces any previous animator with a new ErectionSequenceAnimator, then has it
	    	/// build the sequence from the attribute. The cast reaches the generate method on the
	    	/// concrete type.
	    	/// </summary>
	    	public void GenerateErectionSequenceFromAttribute(AttributeDefinition attribute)
		{

			mErectionSequenceAnimator = null;
		    	mErectionSequenceAnimator = new ErectionSequenceAnimator(this);
		    
		    	((ErectionSequenceAnimator)mErectionSequenceAnimator).GenerateErectionSequenceFromAttribute(attribute);
		}

		/// <summary>
		/// Replaces the animator in the same way with a Gantt-based one built from the chart and
		/// calendar. The date display control is created only on the first call and reused
		/// afterwards.
		/// </summary>
		public void GenerateErectionSequenceFromGanttChart(GanttChartDocument document, UltraCalendarInfo calendar)
		{
	        	mErectionSequenceAnimator = null;

	        	mErectionSequenceAnimator = new GanttErectionSequenceAnimator(this);

	        	((GanttErectionSequenceAnimator)mErectionSequenceAnimator).GenerateErectionSequenceFromGanttChart(document, calendar);

            	if (mDateDisplayControl == null)
            	{
                	mDateDisplayControl = new DateDisplayControl();
                	// Black and Silver Office 2007 schemes get the dark footer colour; every other
                	// scheme gets the blue one.
                	if (Office2007ColorTable.ColorScheme == Office2007ColorScheme.Black || Office2007ColorTable.ColorScheme == Office2007ColorScheme.Silver)
                    	mDateDisplayControl.BackColor = TALLENEX.Shared.StruCad.Constants.UserInterface.DefaultBlackFooterColour;
                	else
                    	mDateDisplayControl.BackColor = TALLENEX.Shared.StruCad.Constants.UserInterface.DefaultBlueFooterColour;

                	mDateDisplayControl.BorderStyle = BorderStyle.FixedSingle;
                	mDateDisplayControl.DateString = String.Empty;
                	mDateDisplayControl.FormBackgroundStyle = BackgroundStyle.None;
            	}
	    	}

		/// <summary>
		/// Start, pause, stop and speed all act on mErectionSequenceAnimator, so one of the
		/// Generate methods must have run first or the field is null.
		/// </summary>
		public void StartErectionSequenceAnimation()
	    	{
			mErectionSequenceAnimator.Enabled = true;
		 }

		public void PauseErectionSequenceAnimation()
		{
			// Pause only clears Enabled and leaves AnimationTime unchanged, unlike Stop.
			mErectionSequenceAnimator.Enabled = false;
		}

		public void StopErectionSequenceAnimation()
		{
			// Besides disabling the animator, this rewinds AnimationTime to zero and sets every
			// entity's Transparency back to 255, the top of the byte range. It then repaints the
			// 3D view.
			mErectionSequenceAnimator.Enabled = false;
			mErectionSequenceAnimator.AnimationTime = TimeSpan.Zero;

			foreach (Entity entity in GetAllEntities())
				entity.Transparency = 255;

			mView3DControl.Invalidate();
		}

		public void SetErectionSequenceSpeed(double speedModifier)
		{
			// The modifier is passed through unchecked; its effect depends on the animator.
			mErectionSequenceAnimator.AnimationSpeedModifier = speedModifier;
		}

		/// <summary>
		/// Applies one alpha to every selected entity, to either its edges or its body
		/// transparency, never both in one call. It then repaints the view.
		/// </summary>
		public void SetSelectedTransparency(byte alpha, bool setEdgeTransparency)
		{
			foreach (Entity selectedEntity in GetSelectedEntities())
			{
				if (setEdgeTransparency)
					selectedEntity.EdgeTransparency = alpha;
				else
					selectedEntity.Transparency = alpha;
			}

			mView3DControl.Invalidate();
		}

		/// <summary>
		/// Adds the shop-owned child entities of the selected entities to the selection. Ownership
		/// is read from the child first and then from its body; children with neither attribute are
		/// ignored.
		/// </summary>
		public void HighlightSelectedShopFittings()
		{
			bool changesMade = false;

			foreach (Entity entity in GetSelectedEntities())
			{
				foreach (Entity childentity in entity.GetChildEntities(true))
				{
					TALLENEX.Shared.ModelObjects.PieceImplementations.Fitting.OwnershipType ownershipType;
					if (childentity.GetAttribute("Ownership", out ownershipType) || childentity.Body.GetAttribute("Ownership", out ownershipType))
					{
						// Only children that are not already selected count as changes.
						// OnSelectionChanged therefore fires at most once, and not at all when
						// nothing new was selected.
						if (ownershipType == TALLENEX.Shared.ModelObjects.PieceImplementations.Fitting.OwnershipType.Shop && !childentity.Selected)
						{
							childentity.Selected = true;
							changesMade = true;
						}
					}
				}
			}

			if (changesMade)
				OnSelectionChanged();
		}

		#region Events

		/// <summary>
		/// The markup and annotation events below share one pattern: raise the handlers if any are
		/// subscribed, then set ChangesMade. The document counts as modified even when no one is
		/// subscribed.
		/// </summary>
		public void OnMarkUpAdded(MarkUp markup)
		{
			if (mMarkUpAddedHandlers != null)
				mMarkUpAddedHandlers(this, new MarkUpEventArgs(markup));

			ChangesMade = true;
		}

		public void OnMarkUpRemoved(MarkUp markup)
		{
			if (mMarkUpRemovedHandlers != null)
				mMarkUpRemovedHandlers(this, new MarkUpEventArgs(markup));

			ChangesMade = true;
		}

		public void OnMarkUpChanged(MarkUp markup)
		{
			if (mMarkUpChangedHandlers != null)
				mMarkUpChangedHandlers(this, new MarkUpEventArgs(markup));

			ChangesMade = true;
		}

		public void OnMarkUpTextChanged(MarkUp markup, string markUpText, System.Drawing.Font font)
		{
			if (mMarkUpTextChangedHandlers != null)
			{
				// Text and font travel on the event args, which are only built when someone is
				// listening.
				MarkUpEventArgs eventArgs = new MarkUpEventArgs(markup);
				eventArgs.MarkUpText = markUpText;
				eventArgs.MarkUpFont = font;
				mMarkUpTextChangedHandlers(this, eventArgs);
			}

			ChangesMade = true;
		}

		public void OnAnnotationAdded(Annotation annotation)
		{
			if (mAnnotationAddedHandlers != null)
				mAnnotationAddedHandlers(this, new AnnotationEventArgs(annotation));

			ChangesMade = true;
		}

		public void OnAnnotationRemoved(Annotation annotation)
		{
			if (mAnnotationRemovedHandlers != null)
				mAnnotationRemovedHandlers(this, new AnnotationEventArgs(annotation));

			ChangesMade = true;
		}

		public void OnAnnotationChanged(Annotation annotation)
		{
			// Colours are reassigned before the handlers run, so handlers see the recoloured
			// annotation.
			AssignAnnotationColorsByCategory();

			if (mAnnotationChangedHandlers != null)
				mAnnotationChangedHandlers(this, new AnnotationEventArgs(annotation));

			ChangesMade = true;
		}

		/// <summary>
		/// Unlike the other events, this one leaves ChangesMade untouched.
		/// </summary>
		public void OnAnnotationTranslationsChanged()
		{
			if (mAnnotationTranslationsChangedHandlers != null)
				mAnnotationTranslationsChangedHandlers(this, new EventArgs());
		}

		#endregion

		public void ApplySceneSettings(SceneSettings scene)
		{
			// Applies the scene to the document, then repaints the 3D view so the change appears.
			mStruWalkerDocument.ApplySceneSettings(scene);
			mView3DControl.Invalidate();
		}

        #region List of recently-used documents

        public void LoadRecentList()
		{
			// Reloads the settings from storage so the list reflects what was last saved, then
			// takes the MRU collection as the recent list.
			StruWalkerSettings.Default.Reload();
			mRecentList.Clear();
			mRecentList = StruWalkerSettings.Default.MRU;
		}

		/// <summary>
		/// Moves or adds the file to the end of the MRU list and saves the settings. For example,
		/// with [a, b, c] and newFile b the list becomes [a, c, b]. If the count then exceeds
		/// MaxRecentItems, the oldest entry at index 0 is dropped. Null or empty names are ignored.
		/// </summary>
		public void AddToMostRecent(string newFile)
		{
			if (string.IsNullOrEmpty(newFile))
				return;

			mRecentList = StruWalkerSettings.Default.MRU;

			if (mRecentList.Contains(newFile))
				mRecentList.Remove(newFile);

			mRecentList.Add(newFile);

			if (mRecentList.Count > MaxRecentItems)
				mRecentList.RemoveAt(0);

			StruWalkerSettings.Default.MRU = mRecentList;
			StruWalkerSettings.Default.Save();
		}

		#endregion

		#region Saving

		/// <summary>
		/// Set true by SaveModelInBackground only after the file is written. SaveModel resets it
		/// before each run and reads it afterwards to decide whether to clear ChangesMade.
		/// </summary>
		private bool mBackgroundSaveSucceeded;

		/// <summary>
		/// With the flag set, running clash jobs prompt the user: Yes stops them and saves, and No
		/// cancels. With no running jobs the result is None and the save goes ahead. Without the
		/// flag, every clash job is stopped without asking.
		/// </summary>
		public void SaveModel(bool bPerformClashJobRunningCheck)
		{
			if (bPerformClashJobRunningCheck)
			{
				List<ClashJob> clashJobs = new List<ClashJob>();
				DialogResult result = VerifyRunningClashJobs(ref clashJobs, StruCadSystemStrings.StruWalkerSaveStopClashCaption);

				if (result == DialogResult.Yes)
				{
					// stop all the clash jobs...
					foreach (ClashJob clashJob in clashJobs)
						clashJob.Stop();
				}
				else if (result == DialogResult.No)
				{
					return;
				}
			}
			else
			{
				mStruWalkerDocument.ClashJobs.ForEach(job => job.Stop());
			}

			string saveFilename = StruCadSystemStrings.StruWalkerFileCaption;
			// When ProductData is initialised, "bim-review" in the caption is replaced by the
			// product name, ignoring case.
			if (ProductData.Initialised)
				saveFilename = saveFilename.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);

			SaveFileDialog dlgSaveFile = new SaveFileDialog();

			// The nine filter entries all write .bswx and differ only in the target version.
			dlgSaveFile.Filter = saveFilename +	" V4 (*.bswx)|*.bswx|" +
								saveFilename + " V5 (*.bswx)|*.bswx|" +
								saveFilename +	" V6 (*.bswx)|*.bswx|" +
								saveFilename +	" V7 (*.bswx)|*.bswx|" +
								saveFilename +	" V7.1 (*.bswx)|*.bswx|" +
								saveFilename +	" V7.2 (*.bswx)|*.bswx|" +
								saveFilename +	" V8 (*.bswx)|*.bswx|" +
								saveFilename +	" V8.2 (*.bswx)|*.bswx|" +
								saveFilename +	" V8.3 (*.bswx)|*.bswx";
			
			// SaveFileDialog filter indices start at 1, and OriginalFileVersion picks the
			// preselected entry. SaveIndexVersionMap later turns the chosen index into the file
			// version byte.
			dlgSaveFile.FilterIndex = mStruWalkerDocument.OriginalFileVersion;

			dlgSaveFile.InitialDirectory = mInitialSaveDirectory;

			if (dlgSaveFile.ShowDialog(this) == DialogResult.OK)
			{
				// The background save overwrites DocumentFileVersion with the chosen version. The
				// current value is kept here and restored after the save, so the open document
				// keeps its own version.
				byte serialisedFileVersion = mStruWalkerDocument.DocumentFileVersion;

                string message = StruCadSystemStrings.SavingStruWalkerCaption;
                if (ProductData.Initialised)
                    message = message.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);

				using (ActivityIndicatorForm activityForm = new ActivityIndicatorForm(StruCadSystemStrings.SavingCaption, message))
				{
					// The parent form is disabled so the user cannot act on the document while the
					// worker runs.
					ParentForm.Enabled = false;
					activityForm.Show(ParentForm);

					BackgroundWorker saveWorker = new BackgroundWorker();
					saveWorker.DoWork += new DoWorkEventHandler(SaveWorker_DoWork);
					// Exceptions thrown in the worker arrive as e.Error and are shown in an error
					// message box.
					saveWorker.RunWorkerCompleted += (s, e) =>
					{
						if (e.Error != null)
							MessageBox.Show(this, e.Error.Message, StruCadSystemStrings.SaveCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
					};

					// The order is document, version byte, file name, camera, matching the
					// parameters of SaveModelInBackground.
					List<object> saveParameters = new List<object>();
					saveParameters.Add(mStruWalkerDocument);
					saveParameters.Add(StruWalkerDocument.SaveIndexVersionMap[dlgSaveFile.FilterIndex]);
					saveParameters.Add(dlgSaveFile.FileName);
					saveParameters.Add(mView3DControl.Camera);

					// Reset first, so a failed or declined save leaves ChangesMade set.
					mBackgroundSaveSucceeded = false;
					saveWorker.RunWorkerAsync(saveParameters);

					// wait until done
					while (saveWorker.IsBusy)
					{
						// The UI thread waits here but keeps pumping messages with DoEvents. This
						// lets the worker's Invoke calls for message boxes and the drawing
						// selection form run; a plain blocking wait would leave those calls unable
						// to complete.
						Thread.Sleep(10);
						Application.DoEvents();
					}

					ParentForm.Enabled = true;
				}

				mStruWalkerDocument.DocumentFileVersion = serialisedFileVersion;

				if (mBackgroundSaveSucceeded)
					ChangesMade = false;
			}
		}

		/// <summary>
		/// Fills runningClashJobs with the jobs whose status is Running, and asks only when there
		/// is at least one. With none, it returns DialogResult.None without showing anything.
		/// </summary>
		private DialogResult VerifyRunningClashJobs(ref List<ClashJob> runningClashJobs, string message)
		{
			DialogResult result = DialogResult.None;

			runningClashJobs = mStruWalkerDocument.ClashJobs.Where(job => job.Status == ClashJob.ClashStatus.Running).ToList();

			if (runningClashJobs.Count > 0)
				result = MessageBox.Show(message, StruCadSystemStrings.ClashCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

			return result;
		}

		/// <summary>
		/// Writes synchronously with the live camera, then records the file as recent. There are no
		/// prompts, no stripping of drawings and no change of file version.
		/// </summary>
		private void SaveModelNoPrompts(string filename)
		{
			mStruWalkerDocument.SerializeToFile(filename, StruWalkerDocument.FileFormat.GZipBinary,
			                                    new AdditionalSerialisedData() {Camera = mView3DControl.Camera});
			AddToMostRecent(filename);
		}

		/// <summary>
		/// Runs on the save worker, so every prompt goes through Invoke onto the control's thread.
		/// The target version is set on the document first.
		/// </summary>
		private void SaveModelInBackground(StruWalkerDocument document, byte fileVersion, string fileName, Camera camera)
		{
			document.DocumentFileVersion = fileVersion;

			// Versions below 16 ask for confirmation. No returns before anything is written,
			// leaving mBackgroundSaveSucceeded false.
			if (fileVersion < 16)
			{
				string message = StruCadSystemStrings.StruWalkerFileVersionSaveCaption;
				if (ProductData.Initialised)
					message = message.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);

				DialogResult result = (DialogResult)Invoke(new Func<DialogResult>(() => MessageBox.Show(message, StruCadSystemStrings.SaveCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Information)));
				if (result == DialogResult.No)
					return;
			}

			Dictionary<StruWalkerModel, DrawingsContainer> drawingsContainerList = null;
			Dictionary<StruWalkerModel, CamFileContainer> camFileContainerList = null;
			Dictionary<StruWalkerModel, Pair<HashSet<EntityDrawing>, HashSet<AssemblyDrawing>>> storedDrawingsPerModel = null;

			// Extract list of drawings and CAM files
			IEnumerable<StruWalkerModel> modelsCollection = mStruWalkerDocument.Models.Where(
					model => (model.Source == StruWalkerModel.ModelSource.StruwalkerBswx || model.Source == StruWalkerModel.ModelSource.StruCadBsw));
			// Only BSWX- and BSW-sourced models are considered, and only when
			// CheckForStoredDrawingsAndCamFiles returns true. Otherwise the file is written with
			// drawings and CAM files as they are.
			if (modelsCollection.Count() > 0 && CheckForStoredDrawingsAndCamFiles())
			{
				foreach (var model in modelsCollection)
				{
					if (!model.DrawingsContainer.IsEmpty)
					{
						if (drawingsContainerList == null)
							drawingsContainerList = new Dictionary<StruWalkerModel, DrawingsContainer>();

						// Containers built from each model's current ones are kept so they can be
						// put back after the write, whatever the user strips.
						drawingsContainerList.Add(model, new DrawingsContainer(model.DrawingsContainer));
					}

					if (!model.CamFileContainer.IsEmpty)
					{
						if (camFileContainerList == null)
							camFileContainerList = new Dictionary<StruWalkerModel, CamFileContainer>();

						camFileContainerList.Add(model, new CamFileContainer(model.CamFileContainer));
					}

					// Extract Entity Drawings
					if (storedDrawingsPerModel == null)
					{
						storedDrawingsPerModel = new Dictionary<StruWalkerModel, Pair<HashSet<EntityDrawing>, HashSet<AssemblyDrawing>>>();
					}
					HashSet<EntityDrawing> entityDrawings = new HashSet<EntityDrawing>();
					foreach (var member in model.GetBodies())
					{
						string mark = String.Empty;

						// Only bodies with a Mark are recorded, and the mark is the key used to
						// find the record again when restoring. Missing Drawing, ShaftDrawing or
						// CamFile attributes are stored as empty strings.
						if (member.GetAttribute("Mark", out mark))
						{
							string attrib = string.Empty;

							EntityDrawing drawing = new EntityDrawing();
							drawing.Mark = mark;
							drawing.FabricationDrawing = (member.GetAttribute("Drawing", out attrib)) ? attrib : string.Empty;
							drawing.ShaftDrawing = (member.GetAttribute("ShaftDrawing", out attrib)) ? attrib : string.Empty;
							drawing.CamFile = (member.GetAttribute("CamFile", out attrib)) ? attrib : string.Empty;

							entityDrawings.Add(drawing);
						}
					}

					// Extract Assembly Drawings
					HashSet<AssemblyDrawing> assemblyDrawings = new HashSet<AssemblyDrawing>();
					foreach (var assembly in model.Assemblies)
					{
						string mark = String.Empty;

						// Assemblies follow the same rule, recording only the Drawing attribute.
						if (assembly.GetAttribute("Mark", out mark))
						{
							string attrib = string.Empty;

							AssemblyDrawing drawing = new AssemblyDrawing();
							drawing.Mark = mark;
							drawing.Drawing = (assembly.GetAttribute("Drawing", out attrib)) ? attrib : string.Empty;

							assemblyDrawings.Add(drawing);
						}
					}

					// Each considered model gets a pair: First holds the body records and Second
					// holds the assembly records.
					storedDrawingsPerModel.Add(model, new Pair<HashSet<EntityDrawing>,HashSet<AssemblyDrawing>>(entityDrawings, assemblyDrawings));
				}

				// Prompt for removal of drawings and CAM files, if any are stored
				string message = StruCadSystemStrings.SaveDrawingsAndCamFilesMessageCaption;
				if (ProductData.Initialised)
					message = message.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);
				
				DialogResult result = (DialogResult)Invoke(new Func<DialogResult>(() => MessageBox.Show(message, StruCadSystemStrings.SaveDrawingsTitleCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Information)));

				// Yes lets the user choose in the selection form what to keep. No strips drawings
				// and CAM files from every model before the file is written. The questions and the
				// form are shown on the control's thread, as this runs on the save worker.
				if (result == DialogResult.Yes)
				{
					Invoke(new Action(() =>
					{
						using (var drawingSelectionForm = new DrawingSelectionForm(document))
						{
							drawingSelectionForm.ShowDialog();
						}
					}));
				}
				else if (result == DialogResult.No)
				{
					foreach (var model in document.Models)
					{
						model.RemoveDrawingsFromModel();
						model.RemoveCamFilesFromModel();
					}
				}
			}

			// Save BSWX
			try
			{
				// On success the file joins the recent list and the flag is raised. An exception
				// skips both and propagates to the worker after the finally block has run.
				document.SerializeToFile(fileName, StruWalkerDocument.FileFormat.GZipBinary,
				                         new AdditionalSerialisedData() {Camera = camera});
				AddToMostRecent(fileName);
				mBackgroundSaveSucceeded = true;
			}
			finally
			{

			// Get Drawings and CAM files back from the StruWalker document
			for (int i = 0; i < mStruWalkerDocument.Models.Count; i++)
			{
				// The finally block runs whether or not serialising threw, restoring each model's
				// kept containers and drawing attributes. Models without a kept container keep
				// their current one.
				if (drawingsContainerList != null && drawingsContainerList.ContainsKey(mStruWalkerDocument.Models[i]))
					mStruWalkerDocument.Models[i].DrawingsContainer = drawingsContainerList[mStruWalkerDocument.Models[i]];

				if (camFileContainerList != null && camFileContainerList.ContainsKey(mStruWalkerDocument.Models[i]))
					mStruWalkerDocument.Models[i].CamFileContainer = camFileContainerList[mStruWalkerDocument.Models[i]];

				// Restore drawing information on entity attributes
				foreach (var entity in mStruWalkerDocument.Models[i].Entities)
				{
					string mark = String.Empty;
					// Each entity with a Mark on its body has its three attributes rewritten from
					// the record with the same mark. Attributes that were absent are set to empty
					// strings. First requires a matching record and throws
					// InvalidOperationException when none exists.
					if (entity.Body.GetAttribute("Mark", out mark))
					{
						if (storedDrawingsPerModel != null && storedDrawingsPerModel.ContainsKey(mStruWalkerDocument.Models[i]))
						{
							var drawingsStore = storedDrawingsPerModel[mStruWalkerDocument.Models[i]];
							var entityDrawing = drawingsStore.First.First(drawing => drawing.Mark == mark);

							entity.Body.SetAttribute("Drawing", entityDrawing.FabricationDrawing);
							entity.Body.SetAttribute("ShaftDrawing", entityDrawing.ShaftDrawing);
							entity.Body.SetAttribute("CamFile", entityDrawing.CamFile);
						}
					}
				}


				// Restore drawing information on assembly attributes
				foreach (var assembly in mStruWalkerDocument.Models[i].Assemblies)
				{
					string mark = String.Empty;
					// Assemblies get their Drawing attribute back the same way, from the pair's
					// Second set.
					if (assembly.GetAttribute("Mark", out mark))
					{
						if (storedDrawingsPerModel != null && storedDrawingsPerModel.ContainsKey(mStruWalkerDocument.Models[i]))
						{
							var assemblyDrawings = storedDrawingsPerModel[mStruWalkerDocument.Models[i]].Second;
							var assemblyDrawing = assemblyDrawings.First(drawing => drawing.Mark == mark);

							assembly.SetAttribute("Drawing", assemblyDrawing.Drawing);
						}
					}
				}
			}
			}
		}
		#endregion
	}
}
