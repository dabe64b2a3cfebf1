/*
 * Hosts the viewer control as the program's main window and turns the control's commands into
 * menus. Menus whose entries depend on the document are rebuilt each time they open. The
 * constructor builds every control and menu. OnLoad then readies the control's view and recent
 * list and loads the start files, and OnShown checks the licence. Commands that need the 3D view
 * go through WithView, which does nothing until the control has a view. PickedTool keeps the
 * current tool when it already has the wanted type. The form also serves the control as its form
 * interface, opening drawings through the shell and listing clash results, and as its progress
 * sink, driving the status bar's progress bar, label and timer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Applications.StruWalker.Controls.ViewPoints;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.StruCad;

namespace TALLENEX.Applications.StruWalker
{
	/// <summary>
	/// The program's main window: the viewer control filling it, a menu of the control's commands
	/// and tools, and a status bar showing the progress of loads.
	/// </summary>
	public partial class StruWalkerForm : Form, IStruWalkerFormInterface, IProgress
	{
		/// <summary>
		/// Filter for the open dialog: one entry covering all model extensions at once, then one
		/// for all files. In each entry, the part before '|' is the caption and the part after it
		/// lists the patterns, separated by ';'.
		/// </summary>
		private const string OpenFileFilter = "Models (*.bswx;*.bsw;*.ifc;*.ifczip;*.xml;*.wrl;*.stp;*.step;*.igs;*.iges;*.dwg;*.dxf;*.dgn;*.gtcx;*.smlx;*.sat;*.asproj)|*.bswx;*.bsw;*.ifc;*.ifczip;*.xml;*.wrl;*.stp;*.step;*.igs;*.iges;*.dwg;*.dxf;*.dgn;*.gtcx;*.smlx;*.sat;*.asproj|All files (*.*)|*.*";

		private readonly StruWalkerControl mStruWalkerControl;
		/// <summary>
		/// Files given on the command line. It is never null, so OnLoad can test its length
		/// directly.
		/// </summary>
		private readonly string[] mStartFiles;
		private readonly MenuStrip mMenuStrip = new MenuStrip();
		private readonly StatusStrip mStatusStrip = new StatusStrip();
		private readonly ToolStripStatusLabel mStatusLabel = new ToolStripStatusLabel();
		private readonly ToolStripProgressBar mProgressBar = new ToolStripProgressBar();
		/// <summary>
		/// A Windows Forms timer, so it ticks on the UI thread. It clears a timed status message
		/// and stops itself on the first tick, so each message is cleared only once.
		/// </summary>
		private readonly Timer mStatusTimer = new Timer();
		/// <summary>
		/// These menus are kept as fields because their entries are rebuilt after construction, by
		/// UpdateRecentMenu, UpdateViewPointsMenu and UpdateClashMenu.
		/// </summary>
		private ToolStripMenuItem mRecentMenu;
		private ToolStripMenuItem mViewPointsMenu;
		private ToolStripMenuItem mClashJobsMenu;

		public StruWalkerForm(string[] files)
		{
			// A null array counts as no files.
			mStartFiles = files ?? new string[0];
			Text = ApplicationName;
			Size = new Size(1200, 850);
			StartPosition = FormStartPosition.CenterScreen;
			// Lets the form see key presses before the focused control does.
			KeyPreview = true;

			mStruWalkerControl = new StruWalkerControl();
			mStruWalkerControl.Dock = DockStyle.Fill;
			// Both events can change the document path that the title shows.
			mStruWalkerControl.DocumentImported += (sender, e) => UpdateTitle();
			mStruWalkerControl.ModelChanged += (sender, e) => UpdateTitle();

			// The bar is shown only between TaskStarted and TaskEnded.
			mProgressBar.Visible = false;
			// Spring makes the label take the strip's free width, which pushes the progress bar to
			// the right end.
			mStatusLabel.Spring = true;
			mStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
			mStatusStrip.Items.Add(mStatusLabel);
			mStatusStrip.Items.Add(mProgressBar);
			// The timer is stopped before the label is cleared, so the message clears once and the
			// timer stays idle until the next timed message.
			mStatusTimer.Tick += (sender, e) => { mStatusTimer.Stop(); mStatusLabel.Text = string.Empty; };

			// BuildMenus reads the control's document to fill the viewpoints, clash and sequence
			// menus, so the control must be created first, as it is above.
			BuildMenus();

			// With docking, controls added later are laid out first. The menu strip therefore
			// takes the top and the status strip the bottom before the viewer fills what is left.
			Controls.Add(mStruWalkerControl);
			Controls.Add(mStatusStrip);
			Controls.Add(mMenuStrip);
			MainMenuStrip = mMenuStrip;
		}

		/// <summary>
		/// Falls back to the plain name while the product data is not initialised.
		/// </summary>
		private static string ApplicationName => ProductData.Initialised ? ProductData.ProductName : "StruWalker";

		#region Start and close

		/// <summary>
		/// Sets up the control's view and recent files, then opens the files named on the command
		/// line.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// The recent list is loaded before UpdateRecentMenu fills the submenu from it. The
			// view is created here, once the form's handle exists; until then WithView skips every
			// view command.
			base.OnLoad(e);
			mStruWalkerControl.LoadRecentList();
			mStruWalkerControl.CreateView3DControl();
			UpdateRecentMenu();

			if (mStartFiles.Length > 0)
			{
				// Names that no longer exist are dropped without a message. The first false means
				// the files are not imported into an open document, as with the Open command.
				mStruWalkerControl.LoadDocuments(mStartFiles.Where(File.Exists).ToArray(), false, false, false);
			}
		}

		/// <summary>
		/// Once the window shows, asks the licensing service about the licence and, without one,
		/// shows the registration prompt.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The state is stored on the control before it is tested, so the control keeps the
			// result for its own use.
			mStruWalkerControl.LicenseState = mStruWalkerControl.UnlockStruWalker(string.Empty);
			if (mStruWalkerControl.LicenseState != LicenseChecker.LicenseState.Licensed)
			{
				ShowRegistrationPrompt();
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			bool cancel;
			// UnloadModel reports through cancel whether unloading was stopped. That value cancels
			// the close, so the window stays open with the model loaded.
			mStruWalkerControl.UnloadModel(out cancel);
			e.Cancel = cancel;
			base.OnFormClosing(e);
		}

		private void UpdateTitle()
		{
			string path = mStruWalkerControl.StruWalkerDocument.DocumentPath;
			// For a document at ...\frame.bswx the title reads "frame.bswx - " followed by the
			// application name; with no path it is the name alone.
			Text = string.IsNullOrEmpty(path) ? ApplicationName : string.Format("{0} - {1}", Path.GetFileName(path), ApplicationName);
		}

		#endregion

		#region Menus

		/// <summary>
		/// Builds a command entry. A shortcut is set only when one is given, and KeyDown below also
		/// finds the entry by that shortcut.
		/// </summary>
		private static ToolStripMenuItem Item(string text, EventHandler click, Keys shortcut = Keys.None)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text, null, click);
			if (shortcut != Keys.None)
			{
				item.ShortcutKeys = shortcut;
			}
			return item;
		}

		/// <summary>
		/// A check item that mirrors a boolean of the control. Its check is refreshed from get each
		/// time the parent menu opens, and that refresh raises CheckedChanged too. The comparison
		/// with get stops the refresh from writing the value back, so set runs only when a click
		/// changes the check.
		/// </summary>
		private ToolStripMenuItem Toggle(ToolStripMenuItem menu, string text, Func<bool> get, Action<bool> set)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text);
			item.CheckOnClick = true;
			item.CheckedChanged += (sender, e) => { if (get() != item.Checked) set(item.Checked); };
			menu.DropDownOpening += (sender, e) => item.Checked = get();
			return item;
		}

		/// <summary>
		/// Builds the fixed menus in the order File, View, Camera, Viewpoints, Clash and Erection
		/// sequence, then lets AddToolMenus add the tool menus after them.
		/// </summary>
		private void BuildMenus()
		{
			StruWalkerControl control = mStruWalkerControl;

			mRecentMenu = new ToolStripMenuItem("Recent files");
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			file.DropDownItems.AddRange(new ToolStripItem[]
			{
				Item("&Open...", (s, e) => OpenFiles(false), Keys.Control | Keys.O),
				Item("&Import into model...", (s, e) => OpenFiles(true), Keys.Control | Keys.I),
				mRecentMenu,
				Item("&Save...", (s, e) => control.SaveModel(true), Keys.Control | Keys.S),
				Item("&Close model", (s, e) => { bool cancel; control.UnloadModel(out cancel); UpdateTitle(); }),
				new ToolStripSeparator(),
				Item("Export CAD interface XML...", (s, e) => ExportCadInterfaceXml()),
				Item("Export Google Earth KMZ...", (s, e) => control.ExportDocumentToKMZ()),
				Item("Export ACIS (selected)...", (s, e) => ExportAcis()),
				new ToolStripSeparator(),
				Item("Show drawings of selection", (s, e) => control.ShowSelectedDrawings(StruWalkerControl.DrawingType.Fabrication)),
				Item("Print drawings of selection", (s, e) => control.PrintSelectedDrawings(StruWalkerControl.DrawingType.Fabrication)),
				Item("Show CAM files of selection", (s, e) => control.ShowSelectedCamFiles()),
				Item("Extract drawings of selection to folder...", (s, e) => control.ExtractSelectedDrawings()),
				Item("Extract CAM files of selection to folder...", (s, e) => control.ExtractSelectedCamFiles()),
				Item("Extract all drawings to zip...", (s, e) => control.ExtractAllDrawingsToZip()),
				Item("Extract all CAM files to zip...", (s, e) => control.ExtractAllCamFilesToZip()),
				new ToolStripSeparator(),
				Item("E&xit", (s, e) => Close())
			});
			// The recent list can change as documents load, so its submenu is rebuilt each time
			// File opens.
			file.DropDownOpening += (s, e) => UpdateRecentMenu();

			ToolStripMenuItem transparency = new ToolStripMenuItem("Transparency of selection");
			foreach (int percent in new[] { 0, 25, 50, 75, 90 })
			{
				// Turns transparency into opacity. 25% gives round(255 × 75 / 100) = round(191.25)
				// = 191, 0% gives 255, and 90% gives round(25.5) = 26, because Math.Round rounds
				// halves to the even number.
				byte alpha = (byte)Math.Round(255 * (100 - percent) / 100.0);
				transparency.DropDownItems.Add(Item(percent + "%", (s, e) => control.SetSelectedTransparency(alpha, false)));
			}

			ToolStripMenuItem selectionMode = new ToolStripMenuItem("Selection mode");
			// One entry for each value of the enum, captioned with the value's own name.
			foreach (StruWalkerControl.SelectionMode mode in Enum.GetValues(typeof(StruWalkerControl.SelectionMode)))
			{
				StruWalkerControl.SelectionMode selected = mode;
				selectionMode.DropDownItems.Add(Item(mode.ToString(), (s, e) => control.CurrentSelectionMode = selected));
			}

			ToolStripMenuItem view = new ToolStripMenuItem("&View");
			view.DropDownItems.AddRange(new ToolStripItem[]
			{
				Item("Edges and faces", (s, e) => control.SetDisplayEdgesAndFacesOnSelected()),
				Item("Edges only", (s, e) => control.SetDisplayEdgesOnSelected()),
				Item("Faces only", (s, e) => control.SetDisplayFacesOnSelected()),
				Item("&Hide selection", (s, e) => control.HideSelected(), Keys.Control | Keys.H),
				Item("&Isolate selection", (s, e) => control.IsolateSelected(false)),
				Item("X-ray all but selection", (s, e) => control.IsolateSelected(true)),
				Item("&Reset display", (s, e) => control.ResetIsolate(false), Keys.Control | Keys.R),
				Item("Clear selection", (s, e) => control.ClearSelection()),
				selectionMode,
				new ToolStripSeparator(),
				Item("Colour of selection...", (s, e) => ChooseColour(control.SetSelectedDisplayColour)),
				Item("Edge colour of selection...", (s, e) => ChooseColour(control.SetSelectedEdgeDisplayColour)),
				transparency,
				Item("Highlight shop fittings", (s, e) => control.HighlightSelectedShopFittings()),
				Item("Centre of gravity of parts", (s, e) => { control.DisplayCentreOfGravity = true; control.DisplaySelectedEntitiesCentreOfGravity(false); }),
				Item("Centre of gravity of assemblies", (s, e) => { control.DisplayCentreOfGravity = true; control.DisplaySelectedEntitiesCentreOfGravity(true); }),
				new ToolStripSeparator(),
				Toggle(view, "Axes", () => control.DisplayAxes, value => control.DisplayAxes = value),
				Toggle(view, "Grid", () => control.DisplayGrid, value => control.DisplayGrid = value),
				Toggle(view, "Ground plane", () => control.DisplayGroundPlane, value => control.DisplayGroundPlane = value),
				Toggle(view, "Clashes", () => control.DisplayClashes, value => control.DisplayClashes = value),
				Toggle(view, "Clip planes", () => control.DisplayPlanes, value => control.DisplayPlanes = value),
				Toggle(view, "Shadows", () => control.DisplayShadows, value => control.DisplayShadows = value),
				Toggle(view, "Centres of gravity", () => control.DisplayCentreOfGravity, value => control.DisplayCentreOfGravity = value),
				Toggle(view, "Enquire", () => control.EnquireEnabled, value => control.EnquireEnabled = value),
				new ToolStripSeparator(),
				Item("&Fit view", (s, e) => control.FitViewToTransformedClippedBox(), Keys.Control | Keys.F),
				Item("Full &screen", (s, e) => control.SetFullScreen(!control.FullScreen), Keys.F11)
			});

			// Each camera path command goes to the current camera path tool, and a new one is
			// picked first when another tool is active.
			ToolStripMenuItem cameraPath = new ToolStripMenuItem("Camera path");
			cameraPath.DropDownItems.AddRange(new ToolStripItem[]
			{
				Item("Add key frame", (s, e) => WithCameraPathTool(tool => tool.AddKeyFrame())),
				Item("Play", (s, e) => WithCameraPathTool(tool => tool.PlayCameraPathAnimation())),
				Item("Stop", (s, e) => WithCameraPathTool(tool => tool.StopCameraPathAnimation())),
				Item("Clear key frames", (s, e) => WithCameraPathTool(tool => tool.ClearKeyFrames()))
			});

			// The light tool starts on the document's first light, or on none when there are no
			// lights, and is given the model's bounding box.
			ToolStripMenuItem camera = new ToolStripMenuItem("&Camera");
			camera.DropDownItems.AddRange(new ToolStripItem[]
			{
				Item("Select", (s, e) => WithView(v => v.SelectMultiPurposeSelectTool())),
				Item("Rotate", (s, e) => WithView(v => v.SelectUserTool(new RotateTool(v)))),
				Item("Pan", (s, e) => WithView(v => v.SelectUserTool(new PanTool(v)))),
				Item("Zoom", (s, e) => WithView(v => v.SelectUserTool(new ZoomTool(v)))),
				Item("Zoom to window", (s, e) => WithView(v => v.SelectUserTool(new WindowInTool(v)))),
				Item("Target", (s, e) => WithView(v => v.SelectUserTool(new TargetCameraTool(v)))),
				cameraPath,
				Item("Lights", (s, e) => WithView(v => v.SelectUserTool(new LightTool(v) { CurrentLight = control.StruWalkerDocument.Lights.FirstOrDefault(), ModelBoundingBox = control.StruWalkerDocument.BoundingBox }))),
				Item("Add clip plane", (s, e) => AddClipPlane())
			});

			mViewPointsMenu = new ToolStripMenuItem("View&points");
			// The viewpoints and clash menus are rebuilt each time they open and also once now, so
			// their entries exist before they first open. The sequence menu works the same way.
			mViewPointsMenu.DropDownOpening += (s, e) => UpdateViewPointsMenu();
			UpdateViewPointsMenu();

			mClashJobsMenu = new ToolStripMenuItem("C&lash");
			mClashJobsMenu.DropDownOpening += (s, e) => UpdateClashMenu();
			UpdateClashMenu();

			ToolStripMenuItem sequence = new ToolStripMenuItem("&Erection sequence");
			sequence.DropDownOpening += (s, e) => UpdateSequenceMenu(sequence);
			UpdateSequenceMenu(sequence);

			mMenuStrip.Items.AddRange(new ToolStripItem[] { file, view, camera, mViewPointsMenu, mClashJobsMenu, sequence });
			// Comes last: it appends the Tools menu after the fixed menus and inserts the Drawings
			// menu in front of Tools.
			AddToolMenus();
		}

		/// <summary>
		/// Adds the menus of the viewer's own tools and options.
		/// </summary>
		partial void AddToolMenus();

		/// <summary>
		/// Rebuilds the recent-files submenu from the control's list, and each entry loads its path
		/// as Open would. The submenu is disabled when the list is null or empty.
		/// </summary>
		private void UpdateRecentMenu()
		{
			mRecentMenu.DropDownItems.Clear();
			if (mStruWalkerControl.RecentFileList != null)
			{
				foreach (string path in mStruWalkerControl.RecentFileList)
				{
					string file = path;
					mRecentMenu.DropDownItems.Add(Item(file, (s, e) => mStruWalkerControl.LoadDocuments(new[] { file }, false, false, false)));
				}
			}
			mRecentMenu.Enabled = mRecentMenu.DropDownItems.Count > 0;
		}

		/// <summary>
		/// Add viewpoint comes first, then a separator only when viewpoints exist, then one entry
		/// for each viewpoint. Each entry is captioned with the viewpoint's name or, when the name
		/// is empty, its identifier.
		/// </summary>
		private void UpdateViewPointsMenu()
		{
			mViewPointsMenu.DropDownItems.Clear();
			mViewPointsMenu.DropDownItems.Add(Item("Add viewpoint", (s, e) => AddViewPoint()));
			List<ViewPoint> viewPoints = mStruWalkerControl.StruWalkerDocument.ViewPoints;
			if (viewPoints.Count > 0)
			{
				mViewPointsMenu.DropDownItems.Add(new ToolStripSeparator());
			}
			foreach (ViewPoint viewPoint in viewPoints)
			{
				ViewPoint shown = viewPoint;
				mViewPointsMenu.DropDownItems.Add(Item(string.IsNullOrEmpty(shown.Name) ? shown.Identifier : shown.Name, (s, e) => ViewViewPoint(shown)));
			}
		}

		/// <summary>
		/// Three fixed commands come first, then one Run entry for each job. Each Run entry shows
		/// the job's status as it was when the menu was built, so the status text changes only on
		/// the next opening or ClashJobsChanged.
		/// </summary>
		private void UpdateClashMenu()
		{
			mClashJobsMenu.DropDownItems.Clear();
			mClashJobsMenu.DropDownItems.Add(Item("New clash job (all parts)", (s, e) => NewClashJob()));
			mClashJobsMenu.DropDownItems.Add(Item("Clash results...", (s, e) => ShowClashes()));
			mClashJobsMenu.DropDownItems.Add(Item("Reset isolated result", (s, e) => ResetIsolateClashResult()));
			List<ClashJob> jobs = mStruWalkerControl.StruWalkerDocument.ClashJobs;
			if (jobs.Count > 0)
			{
				mClashJobsMenu.DropDownItems.Add(new ToolStripSeparator());
			}
			foreach (ClashJob job in jobs)
			{
				ClashJob run = job;
				mClashJobsMenu.DropDownItems.Add(Item(string.Format("Run {0} ({1})", run.Name, run.Status), (s, e) => run.Start(mStruWalkerControl.StruWalkerDocument)));
			}
		}

		private void UpdateSequenceMenu(ToolStripMenuItem sequence)
		{
			StruWalkerControl control = mStruWalkerControl;
			sequence.DropDownItems.Clear();
			ToolStripMenuItem fromAttribute = new ToolStripMenuItem("Sequence by attribute");
			// Attribute definitions from every model, one per name. The first definition met with
			// a given name stands for all definitions of that name, so two models sharing an
			// attribute give a single entry.
			foreach (AttributeDefinition definition in control.StruWalkerDocument.Models.SelectMany(model => model.AttributeDefinitions).GroupBy(d => d.Name).Select(g => g.First()))
			{
				AttributeDefinition attribute = definition;
				fromAttribute.DropDownItems.Add(Item(attribute.Name, (s, e) => control.GenerateErectionSequenceFromAttribute(attribute)));
			}
			fromAttribute.Enabled = fromAttribute.DropDownItems.Count > 0;
			ToolStripMenuItem speed = new ToolStripMenuItem("Speed");
			foreach (double modifier in new[] { 0.5, 1, 2, 4 })
			{
				ToolStripMenuItem item = Item("x" + modifier, (s, e) => control.SetErectionSequenceSpeed(modifier));
				// The speed in effect is found by exact comparison with the animator's modifier,
				// so a modifier other than 0.5, 1, 2 or 4 leaves no entry checked.
				item.Checked = control.SequenceAnimator.AnimationSpeedModifier == modifier;
				speed.DropDownItems.Add(item);
			}
			sequence.DropDownItems.AddRange(new ToolStripItem[]
			{
				fromAttribute,
				Item("Play", (s, e) => control.StartErectionSequenceAnimation()),
				Item("Pause", (s, e) => control.PauseErectionSequenceAnimation()),
				Item("Stop", (s, e) => control.StopErectionSequenceAnimation()),
				speed
			});
		}

		#endregion

		#region Commands

		/// <summary>
		/// With importToExistingDocument true, the chosen files join the open document instead of
		/// replacing it. Cancelling the dialog loads nothing.
		/// </summary>
		private void OpenFiles(bool importToExistingDocument)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = OpenFileFilter;
				dialog.Multiselect = true;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					mStruWalkerControl.LoadDocuments(dialog.FileNames, importToExistingDocument, false, false);
				}
			}
		}

		private void ExportCadInterfaceXml()
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = "XML (*.xml)|*.xml";
				// The error shows only when a file was chosen and the export returned false;
				// cancelling the dialog shows nothing.
				if (dialog.ShowDialog(this) == DialogResult.OK && !mStruWalkerControl.ExportCadInterfaceXML(dialog.FileName))
				{
					MessageBox.Show(this, "The export failed.", ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void ExportAcis()
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = "ACIS (*.sat)|*.sat";
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					mStruWalkerControl.SaveAcisFile(dialog.FileName);
				}
			}
		}

		/// <summary>
		/// Passes the chosen colour to apply only when the dialog ends with OK.
		/// </summary>
		private void ChooseColour(Action<Color> apply)
		{
			using (ColorDialog dialog = new ColorDialog())
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					apply(dialog.Color);
				}
			}
		}

		/// <summary>
		/// Runs the action on the control's 3D view, or does nothing while the control has no view,
		/// as is the case before OnLoad creates it. The menus' view commands all come through here.
		/// </summary>
		private void WithView(Action<View3DControl> action)
		{
			if (mStruWalkerControl.View3DControl != null)
			{
				action(mStruWalkerControl.View3DControl);
			}
		}

		/// <summary>
		/// Runs the command on the camera path tool, which is picked if it is not the tool.
		/// </summary>
		private void WithCameraPathTool(Action<CameraPathTool> action)
		{
			WithView(view => action(PickedTool(view, () => new CameraPathTool(view))));
		}

		/// <summary>
		/// The view's tool when it is a T; else a new one, which is picked.
		/// </summary>
		private static T PickedTool<T>(View3DControl view, Func<T> create) where T : UserTool
		{
			// The as cast gives null when the view has no tool or a tool of another type. Only
			// then is a new tool made and selected, so an existing tool keeps its state.
			T tool = view.CurrentUserTool as T;
			if (tool == null)
			{
				tool = create();
				view.SelectUserTool(tool);
			}
			return tool;
		}

		/// <summary>
		/// Adds an enabled clip plane through the middle of the model and picks the tool that moves
		/// it.
		/// </summary>
		private void AddClipPlane()
		{
			WithView(view =>
			{
				Box box = mStruWalkerControl.StruWalkerDocument.BoundingBox;
				// An undefined bounding box, as when there is no model, puts the plane at the
				// origin. The identity rotation leaves the plane in its default orientation.
				ClipPlane plane = new ClipPlane(Quaternion.Identity, box.IsDefined ? box.Centre : Vector3.Zero, true, true);
				// The plane is added to the document before the tool is given it, so the document
				// keeps it whichever tool comes next.
				mStruWalkerControl.StruWalkerDocument.ClipPlanes.Add(plane);
				ClipPlaneTool tool = new ClipPlaneTool(view);
				tool.ClipPlane = plane;
				view.SelectUserTool(tool);
			});
		}

		/// <summary>
		/// Keeps the present camera, picture and hidden entities as a new viewpoint.
		/// </summary>
		private void AddViewPoint()
		{
			WithView(view =>
			{
				StruWalkerDocument document = mStruWalkerControl.StruWalkerDocument;
				ViewPoint viewPoint = new ViewPoint();
				// Numbered from the count before adding: with two viewpoints already, the new one
				// is the caption followed by 3.
				viewPoint.Name = string.Format("{0} {1}", StruCadSystemStrings.ViewPointCaption, document.ViewPoints.Count + 1);
				viewPoint.Viewpoint = view.Camera.CameraSetup;
				// Stores a 256 by 256 thumbnail of the current view.
				viewPoint.ViewPointImage = view.GetScreenshotThumbnail(256, 256, true);
				viewPoint.ModifiedDateTime = DateTime.Now;
				// Records the identifier of every model in the document.
				viewPoint.ParentModelIdentifiers = document.Models.Select(model => model.Identifier).ToList();
				viewPoint.EnabledClipPlanes = document.EnabledClipPlanes;
				viewPoint.HiddenEntities = document.HiddenEntities;
				viewPoint.SetEntityVisualSettings(document);
				document.ViewPoints.Add(viewPoint);
				mStruWalkerControl.ChangesMade = true;
				// Passing true rebuilds the viewpoints menu so the new entry appears, then applies
				// the viewpoint at once.
				ActivateViewPoint(viewPoint, true);
			});
		}

		/// <summary>
		/// A job clashing all the parts of every model against one another, started at once.
		/// </summary>
		private void NewClashJob()
		{
			StruWalkerDocument document = mStruWalkerControl.StruWalkerDocument;
			// With no models there is nothing to clash, so no job is made.
			if (document.Models.Count == 0)
			{
				return;
			}
			ClashJob job = new ClashJob(document.Units, document);
			job.Name = string.Format("{0} {1}", StruCadSystemStrings.ClashJobCaption, document.ClashJobs.Count + 1);
			foreach (StruWalkerModel model in document.Models)
			{
				// One group per model, selecting all its parts; SelfClash is set so that the
				// model's parts are also tested against each other.
				ClashGroup group = new ClashGroup();
				group.GroupType = ClashGroup.SelectionGroupType.All;
				group.ModelIdentifier = model.Identifier;
				group.SelfClash = true;
				job.SelectionGroups.Add(group);
			}
			// BeginInvoke queues the menu refresh on the form's thread, so the Clash menu is
			// updated on the UI thread whichever thread raises CompleteEvent.
			job.CompleteEvent += (sender, e) => BeginInvoke(new MethodInvoker(ClashJobsChanged));
			// The job is added to the document before it starts, and the menu is refreshed
			// straight away so the job is listed while it runs.
			document.ClashJobs.Add(job);
			job.Start(document);
			ClashJobsChanged();
		}

		/// <summary>
		/// Shows the viewer's own registration prompt.
		/// </summary>
		partial void ShowRegistrationPrompt();

		#endregion

		#region IStruWalkerFormInterface

		public StruWalkerControl StruWalkerControl => mStruWalkerControl;

		public Form Form => this;

		/// <summary>
		/// The model of the first selected entity, or else the first model.
		/// </summary>
		public StruWalkerModel GetSelectedModel()
		{
			// Selection order decides: the first entity's model is used even when the selection
			// spans several models. The result is null when nothing is selected and there are no
			// models.
			Entity selected = mStruWalkerControl.GetSelectedEntities().FirstOrDefault();
			return selected != null ? selected.ParentModel : mStruWalkerControl.StruWalkerDocument.Models.FirstOrDefault();
		}

		public void ShowDrawing(string path)
		{
			OpenWithSystem(path, null);
		}

		public void PrintDrawing(string path, bool dialog)
		{
			// With dialog true the user must confirm first, and any answer but OK prints nothing.
			if (dialog && MessageBox.Show(this, string.Format("Print {0}?", Path.GetFileName(path)), ApplicationName, MessageBoxButtons.OKCancel) != DialogResult.OK)
			{
				return;
			}
			OpenWithSystem(path, "print");
		}

		public void ShowCamFile(string path)
		{
			OpenWithSystem(path, null);
		}

		/// <summary>
		/// Hands the file to the shell: a null verb opens it with its default program, and "print"
		/// asks that program to print it. Any exception from starting the process is shown as a
		/// message and not thrown.
		/// </summary>
		private void OpenWithSystem(string path, string verb)
		{
			try
			{
				Process.Start(new ProcessStartInfo(path) { UseShellExecute = true, Verb = verb ?? string.Empty });
			}
			catch (Exception exception)
			{
				MessageBox.Show(this, string.Format("{0}: {1}", path, exception.Message), ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Rebuilds the Clash menu so its job entries and their statuses are current.
		/// </summary>
		public void ClashJobsChanged()
		{
			UpdateClashMenu();
		}

		/// <summary>
		/// Shows the clash markers and lists the results of the clash jobs. Selecting a result
		/// isolates its two parts; double-clicking it closes the list and opens its note.
		/// </summary>
		public void ShowClashes()
		{
			mStruWalkerControl.DisplayClashes = true;
			// Set by a double-click and used only after the dialog has closed and been disposed,
			// so the note editor opens without the list over it.
			ClashResult edited = null;
			using (Form results = new Form())
			{
				results.Text = StruCadSystemStrings.ClashCaption;
				results.Size = new Size(700, 400);
				results.StartPosition = FormStartPosition.CenterParent;
				ListView list = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, MultiSelect = false };
				foreach (string column in new[] { "Job", "Reference", "Type", "A", "B", "Status" })
				{
					list.Columns.Add(column, 110);
				}
				foreach (ClashJob job in mStruWalkerControl.StruWalkerDocument.ClashJobs)
				{
					// Every listed job is marked active.
					job.Active = true;
					foreach (ClashResult result in job.Results)
					{
						// One row per result, with the result kept in Tag for the handlers below.
						list.Items.Add(new ListViewItem(new[] { job.Name, result.Reference.ToString(), result.TypeText, result.ObjectAText, result.ObjectBText, result.StatusText }) { Tag = result });
					}
				}
				list.SelectedIndexChanged += (sender, e) =>
				{
					// Copies the list's selection onto every result. With MultiSelect off, at most
					// one result ends up Selected and all the others are cleared.
					foreach (ListViewItem item in list.Items)
					{
						((ClashResult)item.Tag).Selected = item.Selected;
					}
					if (list.SelectedItems.Count > 0)
					{
						ClashResult result = (ClashResult)list.SelectedItems[0].Tag;
						// Undoes the previous isolation before isolating the result's two objects,
						// so moving through the list shows one pair at a time.
						mStruWalkerControl.ResetIsolate(false);
						mStruWalkerControl.IsolateEntities(new[] { result.ObjectA, result.ObjectB }, false);
					}
				};
				list.DoubleClick += (sender, e) =>
				{
					// Remembers the double-clicked result and closes the dialog; the note is
					// edited after ShowDialog returns, below.
					edited = (ClashResult)list.SelectedItems[0].Tag;
					results.Close();
				};
				results.Controls.Add(list);
				results.ShowDialog(this);
			}
			if (edited != null)
			{
				mStruWalkerControl.EditClashResultText(edited);
			}
		}

		/// <summary>
		/// Undoes whatever isolation is in effect, such as that of a selected clash result.
		/// </summary>
		public void ResetIsolateClashResult()
		{
			mStruWalkerControl.ResetIsolate(false);
		}

		/// <summary>
		/// Rebuilds the Clash menu from the document's current jobs.
		/// </summary>
		public void RefreshResultGridRowsAfterDelete(string identifier)
		{
			UpdateClashMenu();
		}

		public void EnableViewPointTool(bool enable)
		{
			// Enables or disables the whole Viewpoints menu at once.
			mViewPointsMenu.Enabled = enable;
		}

		/// <summary>
		/// Moves the view to the viewpoint; a new one is also added to the viewpoints menu.
		/// </summary>
		public void ActivateViewPoint(ViewPoint viewPoint, bool newViewpoint)
		{
			// Only a new viewpoint needs the menu rebuilt, because the menu is rebuilt anyway each
			// time it opens.
			if (newViewpoint)
			{
				UpdateViewPointsMenu();
			}
			ViewViewPoint(viewPoint);
		}

		/// <summary>
		/// Shows the model as the viewpoint keeps it: its camera and its entities' display.
		/// </summary>
		public void ViewViewPoint(ViewPoint viewPoint)
		{
			WithView(view =>
			{
				// Entity display is applied even when the viewpoint holds no camera. The camera
				// moves only when the viewpoint has one, and the view is redrawn in both cases.
				viewPoint.ApplyEntityVisualSettings(mStruWalkerControl.StruWalkerDocument);
				if (viewPoint.Viewpoint.HasValue)
				{
					view.Camera.CameraSetup = viewPoint.Viewpoint.Value;
				}
				view.Invalidate();
			});
		}

		public void StopAttributeSequenceAnimation()
		{
			mStruWalkerControl.StopErectionSequenceAnimation();
		}

		/// <summary>
		/// Selects the assembly's entities, when one is given, and opens the welding environment
		/// on it, or else on the first selected assembly.
		/// </summary>
		public void OpenWeldingEnvironment(Assembly selectedAssembly = null)
		{
			// A given assembly replaces the selection, and OnSelectionChanged lets the control
			// react to the change. With no assembly given, the current selection is left as it is.
			if (selectedAssembly != null)
			{
				mStruWalkerControl.ClearSelection();
				selectedAssembly.Selected = true;
				mStruWalkerControl.OnSelectionChanged();
			}
			Assembly assembly = selectedAssembly ?? mStruWalkerControl.GetSelectedAssemblies().FirstOrDefault();
			if (assembly != null)
			{
				// The welding form is modeless and owned by this window, so it stays above the
				// main window without blocking it.
				new Controls.Welding.WeldingEnvironmentForm(mStruWalkerControl, assembly).Show(this);
			}
		}

		/// <summary>
		/// A key the control passes on: it runs the menu command that has it as its shortcut.
		/// </summary>
		public new void KeyDown(Keys key)
		{
			// Searches the menus depth first, each item before its children, in menu order. Only
			// the first enabled item whose shortcut equals the key, modifiers included, is
			// clicked; a key that no item has is ignored.
			foreach (ToolStripMenuItem item in AllMenuItems(mMenuStrip.Items))
			{
				if (item.ShortcutKeys == key && item.Enabled)
				{
					item.PerformClick();
					return;
				}
			}
		}

		/// <summary>
		/// Yields every menu item of the collection at any depth; separators and other items that
		/// are not menu items are skipped.
		/// </summary>
		private static IEnumerable<ToolStripMenuItem> AllMenuItems(ToolStripItemCollection items)
		{
			foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
			{
				yield return item;
				foreach (ToolStripMenuItem child in AllMenuItems(item.DropDownItems))
				{
					yield return child;
				}
			}
		}

		#endregion

		#region IProgress

		public void TaskStarted(int progressMaximum)
		{
			// A maximum below 1 becomes 1, so the bar always has a range. The wait cursor stays
			// until TaskEnded.
			mProgressBar.Maximum = Math.Max(1, progressMaximum);
			mProgressBar.Value = 0;
			mProgressBar.Visible = true;
			Cursor = Cursors.WaitCursor;
		}

		public void UpdateTaskProgress(int progressValue, string statusText)
		{
			// Clamps the value into the bar's range, because setting Value outside that range
			// throws. With a maximum of 100, 120 shows as 100 and -5 as the minimum. A null status
			// keeps the current text.
			mProgressBar.Value = Math.Max(mProgressBar.Minimum, Math.Min(mProgressBar.Maximum, progressValue));
			if (statusText != null)
			{
				mStatusLabel.Text = statusText;
			}
		}

		/// <summary>
		/// Shows the message for the interval, in milliseconds.
		/// </summary>
		public void UpdateTaskTimedMessage(string statusText, int interval)
		{
			mStatusLabel.Text = statusText;
			// Stopping first restarts the countdown, so a newer message gets its full interval. An
			// interval below 1 is raised to 1, since the timer does not accept 0.
			mStatusTimer.Stop();
			mStatusTimer.Interval = Math.Max(1, interval);
			mStatusTimer.Start();
		}

		public void TaskEnded()
		{
			// Hides the bar, clears the label and restores the cursor. The title is refreshed
			// because a load may have set a new document path.
			mProgressBar.Visible = false;
			mStatusLabel.Text = string.Empty;
			Cursor = Cursors.Default;
			UpdateTitle();
		}

		#endregion
	}
}
