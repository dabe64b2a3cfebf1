using System;

using TALLENEX.Shared.StruCad;
using Constants = TALLENEX.Shared.StruCad.Constants;
using TALLENEX.Shared.Controls.Forms;

using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win.Printing;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinEditors;

namespace TALLENEX.Shared.Controls
{
	public partial class PrintPreviewForm : BaseRibbonForm, IPrintPreviewInterface, IApplicationInterface
	{
		#region Contruction

		/// <summary>
		/// Constructor for no default
		/// </summary>
		public PrintPreviewForm()
		{ }

		/// <summary>
		/// Parameter based constructor
		/// </summary>
		/// <param name="newDocument">A UltraPrintDocument</param>
		public PrintPreviewForm(UltraPrintDocument newDocument)
		{
			// This must be set before InitialiseToolResources, which reads the document's printer
			// and page settings; a null document fails there.
			mCurrentDocument = newDocument;

			// Required for Win Form Designer support.
			InitializeComponent();

			// Initialise the Tool resources etc...
			InitialiseToolResources();
		}
		#endregion // Constructors

		#region Properties
		/// <summary>
		/// Set The Document
		/// </summary>
		public UltraPrintDocument CurrentDocument
		{
			// Only the preview control is repointed. The galleries and the orientation buttons
			// keep their state for the earlier document.
			set
			{
				mCurrentDocument = value;

				// Set the printpreview control
				mMainPrintPreviewControl.Document = mCurrentDocument;
			}
		}

		/// <summary>
		/// Get/Set the current zoom value
		/// </summary>
		public double Zoom
		{
			get { return mZoom; }
			// The setter only stores the value. It does not update the preview or the trackbar and
			// does not apply the zoom limits.
			set { mZoom = value; }
		}

		/// <summary>
		/// Get the print preview control
		/// </summary>
		public UltraPrintPreviewControl PreviewControl
		{
			get { return mMainPrintPreviewControl; }
		}

		#endregion // Properties

		#region Short Functions
		/// <summary>
		/// Initialise any tools that need intitialising
		/// </summary>
		void InitialiseToolResources()
		{
			// We need to be displayed after the Main menu (as it is included within the project's main menu!)
			mToolbarsManager.Ribbon.Tabs["PrintPreview"].MergeOrder = 1;

			// Set the printpreview control
			mMainPrintPreviewControl.Document = mCurrentDocument;
			mMainPrintPreviewControl.UseAntiAlias = true;

			// Initialise some of the the toolbarsmanager Tools
			InitialisePrintersGallery();
			// Page setup runs last and sets the document to landscape.
			InitialisePageSetupGroup();
		}

		/// <summary>
		/// Initialise the Page Setup group
		/// </summary>
		void InitialisePageSetupGroup()
		{
			// Margins
			InitialiseMarginsGallery();

			// Paper size
			InitialisePaperSizeGallery();

			// Default - Landscape
			mCurrentDocument.DefaultPageSettings.Landscape = true;
			// Checking landscape matches the Landscape = true just set on the document.
			PopupMenuTool orientationMenu = mToolbarsManager.Ribbon.Tabs["PrintPreview"].Groups["PageSetup"].Tools["OrientationMenu"] as PopupMenuTool;
			StateButtonTool stateButton = orientationMenu.Tools["OrientationLandscape"] as StateButtonTool;
			stateButton.InstanceProps.IsFirstInGroup = true;
			stateButton.Checked = true;
		}

		/// <summary>
		/// Initialise the Printers gallery
		/// </summary>
		void InitialisePrintersGallery()
		{
			// Retrieve the installed printers
			System.Drawing.Printing.PrinterSettings.StringCollection printers = System.Drawing.Printing.PrinterSettings.InstalledPrinters;

			// Retrieve the tool
			PopupGalleryTool gallery = mToolbarsManager.Tools["PrintersGallery"] as PopupGalleryTool;
			gallery.GalleryToolItemClick += new GalleryToolItemEventHandler(PrintersGallery_GalleryToolItemClick);

			GalleryToolItem galleryItem;
			// Keys and titles are the installed printer names. With none installed, the gallery
			// stays empty and nothing is selected.
			for (int i = 0; i < printers.Count; i++)
			{
				galleryItem = gallery.Items.Add(printers[i]);
				galleryItem.Title = printers[i];

				// Select by default the current printer installed and selected
				if (mCurrentDocument.PrinterSettings.PrinterName == galleryItem.Key)
				{
					gallery.SelectedItemKey = galleryItem.Key;
				}
			}
		}

		/// <summary>
		/// Initialise the Margins gallery
		/// </summary>
		void InitialiseMarginsGallery()
		{
			// Retrieve the Margins gallery control
			PopupGalleryTool gallery = mToolbarsManager.Tools["MarginsGallery"] as PopupGalleryTool;
			gallery.GalleryToolItemClick += new GalleryToolItemEventHandler(MarginsGallery_GalleryToolItemClick);

			// Item keys must match the cases in SetMargins. Selecting Normal below does not change
			// the document's margins; they change only when an item is clicked.
			GalleryToolItem galleryItem = gallery.Items.Add("Normal");
			galleryItem.Title = StruCadSystemStrings.MarginNormalCaption;
			galleryItem.Description = string.Format(StruCadSystemStrings.MarginDimensionsCaption, NormalMarginMetric, NormalMarginMetric, NormalMarginImperial, NormalMarginImperial);

			galleryItem = gallery.Items.Add("Narrow");
			galleryItem.Title = StruCadSystemStrings.MarginNarrowCaption;
			galleryItem.Description = string.Format(StruCadSystemStrings.MarginDimensionsCaption, NarrowMarginMetric, NarrowMarginMetric, NarrowMarginImperial, NarrowMarginImperial);

			galleryItem = gallery.Items.Add("Moderate");
			galleryItem.Title = StruCadSystemStrings.MarginModerateCaption;
			galleryItem.Description = string.Format(StruCadSystemStrings.MarginDimensionsCaption, NormalMarginMetric, ModerateMarginMetric, NormalMarginImperial, ModerateMarginImperial);

			galleryItem = gallery.Items.Add("Wide");
			galleryItem.Title = StruCadSystemStrings.MarginWideCaption;
			galleryItem.Description = string.Format(StruCadSystemStrings.MarginDimensionsCaption, NormalMarginMetric, WideMarginMetric, NormalMarginImperial, WideMarginImperial);

			// Set the Normal as the default
			gallery.SelectedItemKey = "Normal";
		}

		/// <summary>
		/// Initialise the PaperSize gallery
		/// </summary>
		void InitialisePaperSizeGallery()
		{
			// Retrieve the Paper Size Gallery Control
			PopupGalleryTool gallery = mToolbarsManager.Tools["PageSizeGallery"] as PopupGalleryTool;
			gallery.GalleryToolItemClick += new GalleryToolItemEventHandler(PageSizeGallery_GalleryToolItemClick);

			// Clear it first
			gallery.Items.Clear();

			// Retrieve the list of paper sizes (for the current printer)
			System.Drawing.Printing.PrinterSettings.PaperSizeCollection sizes = mCurrentDocument.PrinterSettings.PaperSizes;
			GalleryToolItem galleryItem;
			foreach (System.Drawing.Printing.PaperSize size in sizes)
			{
				// Paper sizes without a name are left out of the gallery
				if (string.IsNullOrEmpty(size.PaperName)) continue;

				// Add a new section to the Gallery for each size
				galleryItem = gallery.Items.Add(size.PaperName);
				galleryItem.Title = size.PaperName;

				// Turn this into mm and inches
				int cmWidth = (int)((double)size.Width * 2.54 / 10);
				int cmHeight = (int)((double)size.Height * 2.54 / 10);
				// Dividing by 100 gives inches: 827 gives 8.27, which the format below shows as
				// 8.3.
				double inchWidth = (double)size.Width / 100;
				double inchHeight = (double)size.Height / 100;

				// The "#" format prints nothing for zero, so a size with a zero width or height
				// shows an empty number.
				galleryItem.Description = string.Format("{0:#}mm x {1:#}mm | {2:#.#}\" x {3:#.#}\"", cmWidth, cmHeight, inchWidth, inchHeight);

				// Is this setting the current Paper
				if (galleryItem.Key == "A4") gallery.SelectedItem = galleryItem;
			}
		}

		/// <summary>
		/// Set the Margins
		/// </summary>
		/// <param name="key"></param>
		void SetMargins(string key)
		{
			// Sort out the margins ... (1/100ths of an inch)
			switch (key)
			{
				case "Normal":
					// Values are hundredths of an inch: 100 is 1 inch, which the gallery shows as
					// 25 mm (NormalMarginMetric).
					mCurrentDocument.DefaultPageSettings.Margins.Left = 100;
					mCurrentDocument.DefaultPageSettings.Margins.Top = 100;
					mCurrentDocument.DefaultPageSettings.Margins.Right = 100;
					mCurrentDocument.DefaultPageSettings.Margins.Bottom = 100;
					break;

				case "Narrow":
					mCurrentDocument.DefaultPageSettings.Margins.Left = 50;
					mCurrentDocument.DefaultPageSettings.Margins.Top = 50;
					mCurrentDocument.DefaultPageSettings.Margins.Right = 50;
					mCurrentDocument.DefaultPageSettings.Margins.Bottom = 50;
					break;

				// Moderate keeps 1 inch top and bottom and uses 0.75 inch sides, matching the
				// order of values in its gallery description.
				case "Moderate":
					mCurrentDocument.DefaultPageSettings.Margins.Left = 75;
					mCurrentDocument.DefaultPageSettings.Margins.Top = 100;
					mCurrentDocument.DefaultPageSettings.Margins.Right = 75;
					mCurrentDocument.DefaultPageSettings.Margins.Bottom = 100;
					break;

				case "Wide":
					mCurrentDocument.DefaultPageSettings.Margins.Left = 200;
					mCurrentDocument.DefaultPageSettings.Margins.Top = 100;
					mCurrentDocument.DefaultPageSettings.Margins.Right = 200;
					mCurrentDocument.DefaultPageSettings.Margins.Bottom = 100;
					break;

				// An unknown key leaves the margins as they were.
				default:
					break;
			}
		}

		/// <summary>
		/// Returns the first size with this exact name, or null when the current printer has none.
		/// </summary>
		System.Drawing.Printing.PaperSize FindPaperSizeByName(string name)
		{
			// Retrieve the list of paper sizes (for the current printer)
			System.Drawing.Printing.PrinterSettings.PaperSizeCollection sizes = mCurrentDocument.PrinterSettings.PaperSizes;

			foreach (System.Drawing.Printing.PaperSize size in sizes)
			{
				if(size.PaperName == name) return size;
			}

			return null;
		}

		/// <summary>
		/// Set the Zoom level
		/// </summary>
		/// <param name="value">The Zoom value</param>
		void SetZoom(double value)
		{
			// Does this need setting?
			if (mZoom != value)
				ZoomValueChanged(value);
		}

		/// <summary>
		/// Called when the Zoom has been set from a zoom tool
		/// </summary>
		/// <param name="value">The new Zoom value</param>
		void ZoomValueChanged(double value)
		{
			// Retrieve the trackbar
			UltraStatusPanel zoomPanel = mStatusBar.Panels[Constants.StatusBar.SharedTrackbarPanel];
			// The trackbar is created in OnLoad, so before the first Show this cast yields null.
			UltraTrackBar zoomTrackbar = zoomPanel.Control as UltraTrackBar;

			// Clamped to MinZoom..MaxZoom (0.5 to 6), so a request of 8 gives 6.
			mZoom = value;
			
			// Sanity check
			if (mZoom >= MaxZoom)
				mZoom = MaxZoom;

			// Sanity check
			if (mZoom <= MinZoom)
				mZoom = MinZoom;

			// Set the zooom value
			mMainPrintPreviewControl.Settings.Zoom = mZoom;

			// Update the trackbar without callback returning it back
			zoomTrackbar.ValueChanged -= new System.EventHandler(this.ZoomTrackbar_ValueChanged);
			// The clamp keeps this within 50..600, inside the trackbar's 50..600 range; a zoom of
			// 0.75 gives 75.
			zoomTrackbar.Value = (int)(mZoom * 100);
			zoomTrackbar.ValueChanged += new System.EventHandler(this.ZoomTrackbar_ValueChanged);
		}

		/// <summary>
		/// Add/Embed the Zoom trackbar
		/// </summary>
		void AddTrackbarToPanel()
		{
			// Retrieve the status bar panel
			UltraStatusPanel statusPanel = mStatusBar.Panels[Constants.StatusBar.SharedTrackbarPanel];

			// Create and add the Zoom Trackbar
			UltraTrackBar trackbar = new UltraTrackBar();
			trackbar.ViewStyle = TrackBarViewStyle.VS2010;
			trackbar.Name = "ZoomTrackbar";
			// The range is in percent. 600 matches MaxZoom * 100, 100 matches the starting zoom of
			// 1.0, and SmallChange 5 moves the zoom by 0.05.
			trackbar.MinValue = (int)(MinZoom * 100);
			trackbar.MaxValue = 600;
			trackbar.SmallChange = 5;
			trackbar.Value = 100;

			// Add to the panel to be displayed
			statusPanel.Control = trackbar;
			statusPanel.Visible = true;

			// Add a callback so we know when it's value has changed
			trackbar.ValueChanged += new System.EventHandler(this.ZoomTrackbar_ValueChanged);
		}
		#endregion // Short Functions

		#region TBN Event Handlers

		private void ToolbarsManager_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
		{
			// Determine the button clicked
			switch (e.Tool.Key)
			{
				case "PrintCurrentDocument":
					// Printing is skipped with no message when no printer name is set. Any
					// exception from Print is caught and shown as FailedToPrintError.
					try
					{
						// Check we actually have a printer to print the documen to? We may get "OutOfMemoryException"
						if(!string.IsNullOrEmpty(mCurrentDocument.PrinterSettings.PrinterName))
						{
							mCurrentDocument.Print();
						}
					}
					catch
					{
						// Report the error
						ErrorHandler.Instance.ReportErrorMessageBoxNoLog("FailedToPrintError", null, ErrorHandler.ErrorLevel.Error);
					}
					break;

				case "OrientationPortrait":
				case "OrientationLandscape":
				{
					// Both orientation keys share this branch. The tools belong to the
					// PageOrientation option set with AllowAllUp off, so checking one unchecks the
					// other, and clicking the checked one leaves it checked.
					StateButtonTool landscape = mToolbarsManager.Tools[e.Tool.Key] as StateButtonTool;

					landscape.Checked = true;

					if (landscape.Key == "OrientationPortrait")
					{
						mCurrentDocument.DefaultPageSettings.Landscape = false;
						mToolbarsManager.Tools["OrientationMenu"].SharedProps.AppearancesLarge.Appearance.Image = SystemImageHandler.GetImage("Portrait24");
						mToolbarsManager.Tools["OrientationMenu"].SharedProps.AppearancesSmall.Appearance.Image = SystemImageHandler.GetImage("Portrait16");
					}
					else
					{
						mCurrentDocument.DefaultPageSettings.Landscape = true;
						mToolbarsManager.Tools["OrientationMenu"].SharedProps.AppearancesLarge.Appearance.Image = SystemImageHandler.GetImage("Landscape24");
						mToolbarsManager.Tools["OrientationMenu"].SharedProps.AppearancesSmall.Appearance.Image = SystemImageHandler.GetImage("Landscape16");
					}

					// Page settings are read when pages are generated, so the preview is rebuilt
					// to show the new orientation.
					mMainPrintPreviewControl.InvalidatePreview();
					break;
				}

				case "FiftyPercentZoom":
					// SetZoom does nothing when the zoom already has this value.
					SetZoom(0.5f);
					break;

				case "SeventyFivePercentZoom":
					SetZoom(0.75f);
					break;

				case "HundredPercentZoom":
					SetZoom(1.0f);
					break;

				case "HundredAndFiftyPercentZoom":
					SetZoom(1.5f);
					break;

				case "TwoHundredPercentZoom":
					SetZoom(2.0f);
					break;

				case "FirstPage":
					mMainPrintPreviewControl.PerformAction(UltraPrintPreviewControlAction.FirstPage);
					break;

				case "NextPage":
					mMainPrintPreviewControl.PerformAction(UltraPrintPreviewControlAction.NextPage);
					break;

				case "PreviousPage":
					mMainPrintPreviewControl.PerformAction(UltraPrintPreviewControlAction.PreviousPage);
					break;

				case "LastPage":
					mMainPrintPreviewControl.PerformAction(UltraPrintPreviewControlAction.LastPage);
					break;

				case "ClosePrintPreview":
					// With a shell form the preview is hidden, not closed, so the same form can be
					// shown again through ShowPrintPreview.
					if (ShellForm != null)
					{
						this.Hide();
					}
					else Close();

					// The preview control keeps the previous document until a new one is assigned.
					mCurrentDocument = new UltraPrintDocument(this.Container);
					break;
			}
		}

		private void MarginsGallery_GalleryToolItemClick(object sender, GalleryToolItemEventArgs e)
		{
			// Set the margins based on the key
			SetMargins(e.Item.Key);
			
			// Have the margins changed?
			if (mPreviousMarginKey != e.Item.Key)
			{
				// mPreviousMarginKey starts empty, so the first click on any item repaints. Later
				// clicks on the same item skip the repaint.
				mPreviousMarginKey = e.Item.Key;

				// Refresh the screen
				mMainPrintPreviewControl.InvalidatePreview();
			}
		}

		/// <summary>
		/// Keys come from the PaperName values of the current printer, so FindPaperSizeByName is
		/// expected to find a match.
		/// </summary>
		private void PageSizeGallery_GalleryToolItemClick(object sender, GalleryToolItemEventArgs e)
		{
			// Has the page size has changed?
			if (mCurrentDocument.DefaultPageSettings.PaperSize.PaperName != e.Item.Key)
			{
				// Set the new paper size
				mCurrentDocument.DefaultPageSettings.PaperSize = FindPaperSizeByName(e.Item.Key);

				// Refresh the screen
				mMainPrintPreviewControl.InvalidatePreview();
			}
		}

		/// <summary>
		/// Paper sizes depend on the printer, so after a change of printer the paper gallery is
		/// rebuilt from the new printer's list.
		/// </summary>
		private void PrintersGallery_GalleryToolItemClick(object sender, GalleryToolItemEventArgs e)
		{
			// Has the Printer changed
			if (mCurrentDocument.PrinterSettings.PrinterName != e.Item.Key)
			{
				// Set the new printer name
				mCurrentDocument.PrinterSettings.PrinterName = e.Item.Key;

				// Reset the Paper Size Gallery controls
				InitialisePaperSizeGallery();
			}
		}

		/// <summary>
		/// When a value has changed
		/// </summary>
		private void ZoomTrackbar_ValueChanged(object sender, System.EventArgs e)
		{
			// Retrieve the trackbar
			UltraStatusPanel zoomPanel = mStatusBar.Panels[Constants.StatusBar.SharedTrackbarPanel];
			UltraTrackBar zoomTrackbar = zoomPanel.Control as UltraTrackBar;
			// Slider units are percent, so 125 gives a zoom of 1.25. The trackbar's range keeps the
			// value within MinZoom and MaxZoom.
			double zoomValue = (double)zoomTrackbar.Value / 100;

			// Set value
			mZoom = zoomValue;

			// Set zoom
			mMainPrintPreviewControl.Settings.Zoom = zoomValue;
		}
		#endregion // TBN Event Handlers
		
		#region Event Handlers
		/// <summary>
		/// On Load, try and load the Zoom control TrackBar and set it up
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);

			// The zoom trackbar is added here, after base.OnLoad, and every zoom handler depends
			// on it.
			AddTrackbarToPanel();
		}
		#endregion // Event Handlers

		#region Show
		/// <summary>
		/// Display the form
		/// </summary>
		/// <param name="printDocument">The Document to display</param>
		public void ShowPrintPreview(UltraPrintDocument printDocument)
		{
			// Sanity check
			if (printDocument != null)
			{
				// Initial value - portrait or landscape?
				StateButtonTool tool;

				if (!printDocument.PrinterSettings.DefaultPageSettings.Landscape)
				{
					tool = mToolbarsManager.Tools["OrientationPortrait"] as StateButtonTool;
				}
				else
				{
					tool = mToolbarsManager.Tools["OrientationLandscape"] as StateButtonTool;
				}

				// Set the state
				tool.Checked = true;

				// Udpate the document being displayed
				Show();
				// Only the preview is repointed here. The printer and paper galleries keep the
				// lists built for the constructor's document.
				mCurrentDocument = printDocument;
				mMainPrintPreviewControl.Document = printDocument;
				
				// Reset to landscape, the document as well as the button, as the constructor does
				printDocument.DefaultPageSettings.Landscape = true;
				tool = mToolbarsManager.Tools["OrientationLandscape"] as StateButtonTool;
				tool.Checked = true;
			}
		}
		#endregion // Show

	}
}
