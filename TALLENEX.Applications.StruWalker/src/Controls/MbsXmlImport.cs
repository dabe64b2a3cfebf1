/*
 * Reads a steel-building XML project from a file path, an XML string or a memory stream, and turns
 * it into a StruWalkerDocument with one model per building. An asynchronous read method stores the
 * input and starts the background worker. LoadDocument then picks a reader by the input's type.
 * The reader checks the version and units, then fills the shared lookup fields in order: grids,
 * profiles, colours, weld table and the building → framing system → piece → plate tree. Once
 * reading is done, each building becomes a model. Framing systems and pieces become nested
 * assemblies, and plates become solid entities with their holes drilled. Grid lines are added
 * last, sized from the finished models.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.Boolean2D;
using TALLENEX.Shared.Geometry.SolidModel;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;
using StruMIS.BIMReview.Interop;

#endregion Using Statements

namespace TALLENEX.Applications.StruWalker.Controls
{
  /// <summary>
  /// Keeps the parsed file in fields between the reading phase and the building phase. The Read
  /// methods only fill the fields, and LoadDocument later consumes them, clearing the colour and
  /// building data once the models exist.
  /// </summary>
  internal class MbsXmlImport : BaseImport
  {
    #region Private Variables

    /// <summary>
    /// Both readers compare the file's Version with this value. A version of 2.5 or lower is
    /// accepted; for example 2.6 raises VersionNotSupportedException and produces the version
    /// message.
    /// </summary>
    private const float MaxSupportedFileVersion = 2.5f;

    private int mFileVersion = 1;
    /// <summary>
    /// The default stands until a reader sets it from the Units element. Only the exact text
    /// "Metric" selects metric, and any other text, including a different letter case, gives
    /// imperial.
    /// </summary>
    private UnitsOfMeasurement mUnits = UnitsOfMeasurement.Imperial;

    private StruWalkerDocument mDocument;
    /// <summary>
    /// The model being built right now. CreateDocumentModel replaces it for each building, and the
    /// attribute, assembly and solid helpers it calls all write into it, so those helpers must only
    /// run inside that call.
    /// </summary>
    private StruWalkerModel mModel;

    /// <summary>
    /// Grid lines stay here until CreateGridLines draws them on the first model, after every model
    /// has been built.
    /// </summary>
    private List<MBS.Grid> mXGrids;
    private List<MBS.Grid> mYGrids;
    /// <summary>
    /// Colours keyed by name and matched against each piece's Color text in CreatePieceAssembly.
    /// When a name repeats, the first definition is kept.
    /// </summary>
    private Dictionary<string, System.Drawing.Color> mColours;
    /// <summary>
    /// Profile sections keyed by name. A plate whose Profile text is found here is built from the
    /// section's outline; other plates use their own points.
    /// </summary>
    private Dictionary<string, MBS.Profile> mProfiles;
    /// <summary>
    /// Weld table entries keyed by their Id. A repeated Id throws while reading and fails the whole
    /// import.
    /// </summary>
    private Dictionary<short, MBS.WeldTableEntry> mWeldTable;
    /// <summary>
    /// One entry per Building element. LoadDocument builds a model from each entry and then empties
    /// the list.
    /// </summary>
    private List<MBS.Building> mBuildings;

    /// <summary>
    /// Holds a file path or XML text (both strings), or a MemoryStream. One of the asynchronous
    /// read methods sets it, and LoadDocument checks its runtime type to choose a reader.
    /// </summary>
    private object mInput;

    #endregion

    #region Public Methods

    #region Constructor

    /// <summary>
    /// Creates the empty lookup collections that the Read methods add to. Both constructors create
    /// the same set and differ only in the base constructor they call.
    /// </summary>
    public MbsXmlImport(bool importToExistingDocument)
      : base(importToExistingDocument)
    {
      this.mXGrids = new List<MBS.Grid>();
      this.mYGrids = new List<MBS.Grid>();
      this.mColours = new Dictionary<string, System.Drawing.Color>();
      this.mProfiles = new Dictionary<string, MBS.Profile>();
      this.mWeldTable = new Dictionary<short, MBS.WeldTableEntry>();
      this.mBuildings = new List<MBS.Building>();
    }
    /// <summary>
    /// Same collections as the other constructor; the second flag is simply passed on to the base
    /// class.
    /// </summary>
    public MbsXmlImport(bool importToExistingDocument, bool useAlternateImportHandling)
      : base(importToExistingDocument, useAlternateImportHandling)
    {
      this.mXGrids = new List<MBS.Grid>();
      this.mYGrids = new List<MBS.Grid>();
      this.mColours = new Dictionary<string, System.Drawing.Color>();
      this.mProfiles = new Dictionary<string, MBS.Profile>();
      this.mWeldTable = new Dictionary<short, MBS.WeldTableEntry>();
      this.mBuildings = new List<MBS.Building>();
    }

    #endregion

    /// <summary>
    /// Runs the chosen reader, then builds the document only if at least one building was read. The
    /// readers' true or false results are ignored. A reported version or format error leaves the
    /// building list empty, so the method then returns null.
    /// </summary>
    protected override StruWalkerDocument LoadDocument()
    {
      // A string is first treated as a path. If no file exists at that path, the string is parsed
      // as XML text, so a path to a missing file ends up in the text parser instead.
      if (this.mInput is string)
      {
        string path = this.mInput.ToString();
        if (File.Exists(path) == true)
        {
          this.ReadMbsXmlFile(path);
        }
        else
        {
          this.ReadMbsTextXml(path);
        }
      }
      else if (this.mInput is MemoryStream)
      {
        this.ReadMbsXmlMemoryStream((MemoryStream)this.mInput);
      }
        

      if (mBuildings.Count > 0)
      {
        // Builds the document from the read data.
        mDocument = new StruWalkerDocument();
        // The readers report progress from 5 to 43 while parsing; building the models starts at
        // 60.
        this.mBackgroundWorker.ReportProgress(60, string.Empty);
        foreach (MBS.Building building in mBuildings)
        {
          // Each building becomes its own model with its own attribute definitions;
          // CreateDocumentModel resets mModel for each one.
          mDocument.AddModel(this.CreateDocumentModel(building));
        }

        // Clear out colours
        mColours.Clear();
        // Colours can be cleared only now, because CreatePieceAssembly reads them while the models
        // are being built.
        this.mBuildings.Clear();

        // Set unit of measurement
        mDocument.Units = mUnits;
        // Grid lines are drawn only after this point, because CreateGridLines sizes them from the
        // combined bounding box of the models just added.
        mDocument.UnitsOfMass = UnitsOfMass.ShortTons;

        // Read grids and create data structure appropriately.
        this.CreateGridLines();

        return mDocument;
      }
      
      return null;
    }

    /// <summary>
    /// Buildings are read as whole documents by LoadDocument, so loading a single model is
    /// rejected.
    /// </summary>
    protected override StruWalkerModel LoadModel()
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Read data from an MBSXML file on disk.
    /// </summary>
    /// <param name="filename">Complete file path name.</param>
    public void AsynchronousReadMbsXmlFile(string filename)
    {
      // Only stores the input. Which reader runs is decided from the input's type when
      // LoadDocument executes on the background worker.
      mInput = filename;

      this.mBackgroundWorker.RunWorkerAsync();
    }

    /// <summary>
    /// Read data from an MBSXML text string.
    /// </summary>
    /// <param name="xmlText">XML data text.</param>
    public void AsynchronousReadMbsTextXml(string xmlText)
    {
      // Only stores the text. LoadDocument parses it, after first checking whether it names an
      // existing file.
      mInput = xmlText;

      this.mBackgroundWorker.RunWorkerAsync();
    }

    /// <summary>
    /// Read data from a memory stream object.
    /// </summary>
    /// <param name="stream">XML data stream.</param>
    public void AsynchronousReadMbsXmlMemoryStream(MemoryStream stream)
    {
      // Only stores the stream. It is read from its current position when LoadDocument runs.
      mInput = stream;

      this.mBackgroundWorker.RunWorkerAsync();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Read Mbs data source from an xml file.
    /// </summary>
    /// <param name="filename">Complete file path name.</param>
    /// <returns>True if the file has been read successfully, false otherwise.</returns>
    private bool ReadMbsXmlFile(string filename)
    {
      XElement xelem;
      float fileVersion;
      string units;
      string invalidVersionCaption;

      // XmlResolver is set to null, so no external DTDs or entities are fetched while the document
      // loads.
      using (StreamReader stream = new StreamReader(filename))
      {
        using (XmlTextReader rdr = new XmlTextReader(stream) { XmlResolver = null })
        {
          // The load happens before the try, so malformed XML is not caught by the handlers below
          // and goes on to the caller.
          xelem = XElement.Load(rdr);

          try
          {
            // Check file version
            fileVersion = Convert.ToSingle(xelem.Element("Version").Value, CultureInfo.InvariantCulture);
            // The version is parsed with the invariant culture, so "2.5" reads the same on any
            // system locale. A missing Version element throws a NullReferenceException, which the
            // general handler reports as an invalid file.
            if (fileVersion > MaxSupportedFileVersion)
            {
              throw new VersionNotSupportedException(fileVersion);
            }

            // Check Units of Measurement - Metric or Imperial
            units = xelem.Element("Units").Value;
            // Sets the units used later both for the 25.4 scale on imperial models and for
            // converting plate dimensions into Length attributes.
            this.mUnits = units == "Metric" ? UnitsOfMeasurement.Metric : UnitsOfMeasurement.Imperial;
            mBackgroundWorker.ReportProgress(5, string.Empty);

            // The lookup tables are read before the buildings. They are only used later, while
            // models are built, and the progress values follow this reading order.
            ReadGridSystem(xelem);
            mBackgroundWorker.ReportProgress(17, string.Empty);
            ReadProfiles(xelem);
            mBackgroundWorker.ReportProgress(29, string.Empty);
            ReadColours(xelem);
            mBackgroundWorker.ReportProgress(36, string.Empty);
            ReadWeldTable(xelem);
            mBackgroundWorker.ReportProgress(43, string.Empty);
            ReadBuildings(xelem);

            return true;
          }
          catch (VersionNotSupportedException versionEx)
          {
            // The caption's "bim-review" text is replaced, ignoring case, with the product name
            // when product data has been initialised. It is then formatted with the file's version
            // and MaxSupportedFileVersion.
            invalidVersionCaption = StruCadSystemStrings.InvalidMBSXMLFileVersionCaption;
            if(ProductData.Initialised)
            {
              invalidVersionCaption = invalidVersionCaption.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);
            }
            
            ErrorHandler.Instance.ReportErrorMessageBoxNoLog(string.Format(invalidVersionCaption, versionEx.VersionNumber, MaxSupportedFileVersion), null, ErrorHandler.ErrorLevel.Error);
            return false;
          }
          catch (Exception)
          {
            // Any other failure inside the try gets the same generic message. Examples are a
            // missing required element (GridSystem, Profiles, Buildings, Plates, Points, Holes,
            // Cuts), a number that does not parse or overflows a short, or a duplicate dictionary
            // key.
            ErrorHandler.Instance.ReportErrorMessageBoxNoLog(StruCadSystemStrings.InvalidMBSXMLFileCaption, null, ErrorHandler.ErrorLevel.Error);
            return false;
          }
        }// End of using (XmlTextReader rdr = new XmlTextReader(stream))
      }// End of using (StreamReader stream = new StreamReader(filename))
    }
    /// <summary>
    /// Does the same steps as ReadMbsXmlFile, but parses in-memory text. The parse happens before
    /// the try, so malformed text is not turned into the invalid-file message.
    /// </summary>
    private bool ReadMbsTextXml(string xmlText)
    {
      // If the first character is not '<', exactly one character is dropped. For example, the
      // U+FEFF byte-order mark that UTF-8 decoding keeps from a stream is removed. An empty string
      // makes First throw before anything is parsed.
      if (xmlText.First() != '<')
      {
        xmlText = xmlText.Remove(0, 1);
      }

      // Load XML
      XElement xelem = XElement.Parse(xmlText);

      // Check version of the read file
      try
      {
        // Check file version
        float fileVersion = Convert.ToSingle(xelem.Element("Version").Value, CultureInfo.InvariantCulture);
        if (fileVersion > MaxSupportedFileVersion)
        {
          throw new VersionNotSupportedException(fileVersion);
        }

        // Check Units of Measurement - Metric or Imperial
        string units = xelem.Element("Units").Value;
        this.mUnits = units == "Metric" ? UnitsOfMeasurement.Metric : UnitsOfMeasurement.Imperial;
        mBackgroundWorker.ReportProgress(5, string.Empty);

        ReadGridSystem(xelem);
        mBackgroundWorker.ReportProgress(17, string.Empty);
        ReadProfiles(xelem);
        mBackgroundWorker.ReportProgress(29, string.Empty);
        ReadColours(xelem);
        mBackgroundWorker.ReportProgress(36, string.Empty);
        ReadWeldTable(xelem);
        mBackgroundWorker.ReportProgress(43, string.Empty);
        ReadBuildings(xelem);

        return true;
      }
      catch (VersionNotSupportedException versionEx)
      {
        string invalidVersionCaption = StruCadSystemStrings.InvalidMBSXMLFileVersionCaption;
        if (ProductData.Initialised)
        {
          invalidVersionCaption = invalidVersionCaption.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);
        }

        ErrorHandler.Instance.ReportErrorMessageBoxNoLog(string.Format(invalidVersionCaption, versionEx.VersionNumber, MaxSupportedFileVersion), null, ErrorHandler.ErrorLevel.Error);
        return false;
      }
      catch (Exception)
      {
        ErrorHandler.Instance.ReportErrorMessageBoxNoLog(StruCadSystemStrings.InvalidMBSXMLFileCaption, null, ErrorHandler.ErrorLevel.Error);
        return false;
      }
    }

    /// <summary>
    /// One Read call fills a buffer sized from the stream's Length, starting at the stream's
    /// current position. The bytes are then decoded as UTF-8 and passed to the text parser.
    /// </summary>
    private bool ReadMbsXmlMemoryStream(MemoryStream stream)
    {
      byte[] xmlData = new byte[stream.Length];
      stream.Read(xmlData, 0, (int)stream.Length);
      string xmlText = Encoding.UTF8.GetString(xmlData);

      return this.ReadMbsTextXml(xmlText);
    }

    /// <summary>
    /// Convert the MBS data into a StruWalkerModel
    /// </summary>
    private StruWalkerModel CreateDocumentModel(MBS.Building building)
    {
      // A new model is created for each building. Because mModel is replaced here, every helper
      // called below writes into this building's model.
      this.mModel = new StruWalkerModel(StruWalkerModel.ModelSource.MBS);

      if (string.IsNullOrEmpty(this.mModel.Name) == true)
      {
        this.mModel.Name = building.Name;
      }
      else
      {
        this.mModel.Name += "," + building.Name;
      }

      // Check for a unique identifier - store a random identifier (a Guid), if there isn't one.
      if (string.IsNullOrEmpty(this.mModel.Identifier) == true)
      {
        // A model without an identifier gets a fresh GUID string, so two imports of the same file
        // get different identifiers.
        this.mModel.Identifier = Guid.NewGuid().ToString();
      }

      // The attribute definitions are registered before any SetAttribute call on this model's
      // assemblies and entities.
      this.CreateAttributeDefinitions();

      // Convert each entity.
      foreach (MBS.FramingSystem framingSystem in building.FramingSystems)
      {
        // Each framing system becomes a top-level assembly. Its pieces become child assemblies
        // that point back to it through ParentAssembly.
        Assembly assembly = new Assembly(mModel);

        // Add assembly data (MBS FramingSystems) as StruWalkerDocument assemblies.
        assembly.SetAttribute(" ID ", framingSystem.FramingSystemID);
        assembly.SetAttribute("Name", framingSystem.Name);
        assembly.SetAttribute("BodyType", Body.BodyType.Assembly);
        assembly.SetAttribute("Kind", framingSystem.Kind);
        assembly.SetAttribute("Number Of Pieces", framingSystem.NumberOfPieces);
        assembly.SetAttribute("FileAttachments", new FileListAttribute());

        // Loop through pieces (MBS Pieces)
        if (framingSystem.Pieces != null)
        {
          foreach (MBS.Piece piece in framingSystem.Pieces)
          {
            // Each piece becomes a child assembly holding one entity per plate that could be
            // built.
            this.CreatePieceAssembly(piece, assembly);
          }
          // The pieces are emptied once converted, and the framing systems are emptied after the
          // loop; the building's parsed data is not read again.
          framingSystem.Pieces.Clear();
        }

        this.mModel.AddAssembly(assembly);
      }

      building.FramingSystems.Clear();

      // Imperial geometry keeps the file's values, and the model gets a uniform scale of 25.4, the
      // number of millimetres in an inch. For example, a coordinate of 10 is scaled to 254. Metric
      // models keep the scale the model is created with.
      if (this.mUnits == UnitsOfMeasurement.Imperial)
      {
        mModel.ModelScale = new Vector3(25.4, 25.4, 25.4);
      }

      return mModel;
    }

    /// <summary>
    /// Fills both grid lists. GridSystem must be present; otherwise a NullReferenceException is
    /// reported as an invalid file. A missing Id, Name or Locate defaults to 0, an empty string or
    /// 0.0.
    /// </summary>
    private void ReadGridSystem(XElement mbsProject)
    {
      MBS.Grid xGrid;
      XElement element;
      // Descendants matches XGrid elements at any depth under GridSystem. Locate is read with the
      // invariant culture, so "12.5" parses the same on every locale.
      foreach (XElement xgrid in mbsProject.Element("GridSystem").Descendants("XGrid"))
      {
        xGrid = new MBS.Grid();
        element = xgrid.Element("Id");
        xGrid.GridID = element != null ? Convert.ToInt16(element.Value) : (short)0;
        element = xgrid.Element("Name");
        xGrid.Name = element != null ? element.Value : string.Empty;
        element = xgrid.Element("Locate");
        xGrid.Locate = element != null ? Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) : 0.0;

        this.mXGrids.Add(xGrid);
      }

      MBS.Grid yGrid;
      XElement element2;
      // Y grids are read the same way. CreateGridLines later draws them parallel to the X axis, at
      // their Locate value on Y.
      foreach (XElement ygrid in mbsProject.Element("GridSystem").Descendants("YGrid"))
      {
        yGrid = new MBS.Grid();
        element2 = ygrid.Element("Id");
        yGrid.GridID = element2 != null ? Convert.ToInt16(element2.Value) : (short)0;
        element2 = ygrid.Element("Name");
        yGrid.Name = element2 != null ? element2.Value : string.Empty;
        element2 = ygrid.Element("Locate");
        yGrid.Locate = element2 != null ? Convert.ToDouble(element2.Value, CultureInfo.InvariantCulture) : 0.0;

        this.mYGrids.Add(yGrid);
      }
    }
    /// <summary>
    /// The Colors section is optional. Each Color becomes an RGB colour stored under its Name.
    /// </summary>
    private void ReadColours(XElement mbsProject)
    {
      // Read Colours
      XElement xelement = mbsProject.Element("Colors");
      if (xelement != null)
      {
        string name;
        short redValue;
        XElement element;
        byte red;
        short greenValue;
        byte green;
        short blueValue;
        foreach (XElement color in xelement.Descendants("Color"))
        {
          element = color.Element("Name");
          name = element != null ? element.Value : string.Empty;
          element = color.Element("Red");
          redValue = element != null ? Convert.ToInt16(element.Value) : (short)0;
          // Components above 255 are capped, so 300 becomes 255. A value beyond the short range
          // makes Convert.ToInt16 throw, which fails the whole read.
          red = (byte)((redValue <= 255) ? redValue : 255);
          element = color.Element("Green");
          greenValue = element != null ? Convert.ToInt16(element.Value) : (short)0;
          green = (byte)((greenValue <= 255) ? greenValue : 255);
          element = color.Element("Blue");
          blueValue = element != null ? Convert.ToInt16(element.Value) : (short)0;
          byte blue = (byte)((blueValue <= 255) ? blueValue : 255);
          // When a name repeats, the first colour is kept and later ones are ignored.
          if (!this.mColours.ContainsKey(name))
          {
            this.mColours.Add(name, System.Drawing.Color.FromArgb(red, green, blue));
          }
        }
      }
    }
    /// <summary>
    /// Stores each profile under its Name, with its outline points and insertion points keyed by
    /// Id. The builders later use insertion point Id 1 as the section's offset.
    /// </summary>
    private void ReadProfiles(XElement mbsProject)
    {
      MBS.Profile profile;
      XElement element;
      XElement element2;
      short pointId;
      MBS.Point point;
      XElement element3;
      short insertionPointId;
      MBS.Point point2;
      // The Profiles section and each profile's Points element are required. A missing one throws,
      // and the load is reported as invalid.
      foreach (XElement profiles in mbsProject.Element("Profiles").Descendants("Profile"))
      {
        profile = new MBS.Profile();
        element3 = profiles.Element("Id");
        profile.ProfileID = element3 != null ? Convert.ToInt16(element3.Value) : (short)0;
        element3 = profiles.Element("Name");
        profile.Name = element3 != null ? element3.Value : string.Empty;
        element3 = profiles.Element("NumberOfPoints");
        profile.NumberOfPoints = element3 != null ? Convert.ToInt16(element3.Value) : (short)0;
        // Point Ids become dictionary keys. A repeated Id, or two points that both lack an Id and
        // so both default to 0, throws ArgumentException.
        profile.Points = new Dictionary<short, MBS.Point>();
        foreach (XElement point3 in profiles.Element("Points").Descendants("Point"))
        {
          element2 = point3.Element("Id");
          pointId = element2 != null ? Convert.ToInt16(element2.Value) : (short)0;
          point = default(MBS.Point);
          element2 = point3.Element("X");
          point.X = element2 != null ? Convert.ToDouble(element2.Value, CultureInfo.InvariantCulture) : 0.0;
          element2 = point3.Element("Y");
          point.Y = element2 != null ? Convert.ToDouble(element2.Value, CultureInfo.InvariantCulture) : 0.0;
          element2 = point3.Element("Z");
          point.Z = element2 != null ? Convert.ToDouble(element2.Value, CultureInfo.InvariantCulture) : 0.0;
          profile.Points.Add(pointId, point);
        }
        profile.InsertionPoints = new Dictionary<short, MBS.Point>();
        // InsertionPoint elements are collected from anywhere under the profile, not only from a
        // fixed parent element.
        foreach (XElement insertionPoint in profiles.Descendants("InsertionPoint"))
        {
          element = insertionPoint.Element("Id");
          insertionPointId = element != null ? Convert.ToInt16(element.Value) : (short)0;
          point2 = default(MBS.Point);
          element = insertionPoint.Element("X");
          point2.X = element != null ? Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) : 0.0;
          element = insertionPoint.Element("Y");
          point2.Y = element != null ? Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) : 0.0;
          element = insertionPoint.Element("Z");
          point2.Z = element != null ? Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) : 0.0;
          profile.InsertionPoints.Add(insertionPointId, point2);
        }
        // Profiles are keyed by Name, so two profiles with the same name throw ArgumentException
        // and fail the whole import.
        this.mProfiles.Add(profile.Name, profile);
      }
    }
    /// <summary>
    /// The weld table is optional. Each Weld gets a name, Id, size and type; Size is read with the
    /// invariant culture.
    /// </summary>
    private void ReadWeldTable(XElement mbsProject)
    {
      // Read Weld Table
      XElement xelement = mbsProject.Element("WeldTable");
      if (xelement != null)
      {
        MBS.WeldTableEntry weldTableEntry;
        XElement element;
        foreach (XElement weld in xelement.Descendants("Weld"))
        {
          weldTableEntry = default(MBS.WeldTableEntry);
          element = weld.Element("Name");
          weldTableEntry.Name = element != null ? element.Value : string.Empty;
          element = weld.Element("Id");
          weldTableEntry.WeldTableEntryID = element != null ? Convert.ToInt16(element.Value) : (short)0;
          element = weld.Element("Size");
          weldTableEntry.Size = element != null ? Convert.ToSingle(element.Value, CultureInfo.InvariantCulture) : 0f;
          element = weld.Element("Type");
          weldTableEntry.Type = element != null ? element.Value : string.Empty;
          // The table is keyed by Id, so a repeated Id, including two missing Ids that both
          // default to 0, throws and fails the read.
          this.mWeldTable.Add(weldTableEntry.WeldTableEntryID, weldTableEntry);
        }
      }
    }
    /// <summary>
    /// Reads each Building and recursively its framing systems, pieces and plates.
    /// </summary>
    private void ReadBuildings(XElement mbsProject)
    {
      MBS.Building building;
      XElement element;
      foreach (XElement buildings in mbsProject.Element("Buildings").Descendants("Building"))
      {
        // The MBS records are value types, which is why fields can be set on a default value. The
        // framing-system list is created before ReadFramingSystem gets a copy of the building. The
        // copy shares that list reference, so frames added there are present in the copy stored in
        // mBuildings.
        building = default(MBS.Building);
        element = buildings.Element("Id");
        building.BuildingID = element != null ? Convert.ToInt16(element.Value) : (short)0;
        element = buildings.Element("Name");
        building.Name = element != null ? element.Value : string.Empty;

        building.FramingSystems = new List<MBS.FramingSystem>();
        this.ReadFramingSystem(buildings, building);
        this.mBuildings.Add(building);
      }
    }
    private void ReadFramingSystem(XElement building, MBS.Building model)
    {
      MBS.FramingSystem framingSystem;
      XElement element;
      // Each building must have a FramingSystems element. Missing Id or NumberOfPieces values
      // default to 0, and missing text values default to an empty string.
      foreach (XElement framingSystems in building.Element("FramingSystems").Descendants("FramingSystem"))
      {
        framingSystem = default(MBS.FramingSystem);
        element = framingSystems.Element("Id");
        framingSystem.FramingSystemID = element != null ? Convert.ToInt16(element.Value) : (short)0;
        element = framingSystems.Element("Name");
        framingSystem.Name = element != null ? element.Value : string.Empty;
        element = framingSystems.Element("Kind");
        framingSystem.Kind = element != null ? element.Value : string.Empty;
        element = framingSystems.Element("NumberOfPieces");
        framingSystem.NumberOfPieces = element != null ? Convert.ToInt16(element.Value) : (short)0;

        // The piece list must exist before ReadPiece runs, because ReadPiece adds to the list
        // through its own copy of the framing system.
        framingSystem.Pieces = new List<MBS.Piece>();

        this.ReadPiece(framingSystems, framingSystem);
        model.FramingSystems.Add(framingSystem);
      }
    }
    private void ReadPiece(XElement framingSystem, MBS.FramingSystem frame)
    {
      MBS.Piece piece;
      XElement element;
      // Each framing system needs a Pieces element. The Color text read here is later used to look
      // up mColours.
      foreach (XElement pieces in framingSystem.Element("Pieces").Descendants("Piece"))
      {
        piece = default(MBS.Piece);
        element = pieces.Element("Id");
        piece.PieceID = element != null ? Convert.ToInt16(element.Value) : (short)0;
        element = pieces.Element("Mark");
        piece.Mark = element != null ? element.Value : string.Empty;
        element = pieces.Element("Kind");
        piece.Kind = element != null ? element.Value : string.Empty;
        element = pieces.Element("Color");
        piece.Color = element != null ? element.Value : string.Empty;
        element = pieces.Element("Type");
        piece.Type = element != null ? element.Value : string.Empty;
        element = pieces.Element("NumberOfPlates");
        piece.NumberOfPlates = element != null ? Convert.ToInt16(element.Value) : (short)0;

        // The plate list is created first, so the copy of the piece passed to ReadPlate adds to
        // the same list.
        piece.Plates = new List<MBS.Plate>();

        this.ReadPlate(pieces, piece);

        frame.Pieces.Add(piece);
      }
    }
    /// <summary>
    /// Builds one plate record per Plate element, with its dimensions, outline points, optional
    /// field geometry and segments, holes, welds, cuts and user attributes. Each child list is
    /// created on the plate before its reader runs, so the reader's struct copy adds to the same
    /// list.
    /// </summary>
    private void ReadPlate(XElement piece, MBS.Piece entity)
    {
      MBS.Plate plate;
      short platePointId;
      MBS.Point point;
      XElement element11;
      XElement element12;
      short fieldPointId;
      MBS.Point point2;
      XElement element13;
      XElement element14;
      XElement element15;
      MBS.Segment segment;
      XElement element16;
      XElement element17;
      XElement xelement;
      short segmentPointId;
      MBS.Point point3;
      // Each piece must have a Plates element. Numeric values use the invariant culture; whole
      // numbers go through Convert.ToInt16.
      foreach (XElement plates in piece.Element("Plates").Descendants("Plate"))
      {
        plate = default(MBS.Plate);
        element11 = plates.Element("Id");
        plate.PlateID = element11 != null ? Convert.ToInt16(element11.Value) : (short)0;
        element11 = plates.Element("Partname");
        plate.Partname = element11 != null ? element11.Value : string.Empty;
        element11 = plates.Element("Mark");
        plate.Mark = element11 != null ? element11.Value : string.Empty;
        element11 = plates.Element("Kind");
        plate.Kind = element11 != null ? element11.Value : string.Empty;
        element11 = plates.Element("Profile");
        plate.Profile = element11 != null ? element11.Value : string.Empty;
        element11 = plates.Element("SteelYield");
        plate.SteelYield = element11 != null ? Convert.ToDouble(element11.Value, CultureInfo.InvariantCulture) : 0.0;
        element11 = plates.Element("Width");
        plate.Width = element11 != null ? Convert.ToDouble(element11.Value, CultureInfo.InvariantCulture) : 0.0;
        element11 = plates.Element("Length");
        // Length is the only dimension whose empty text is accepted as 0.0; an empty Width or
        // Thickness fails to parse.
        plate.Length = (element11 != null && element11.Value != string.Empty) ? Convert.ToDouble(element11.Value, CultureInfo.InvariantCulture) : 0.0;
        element11 = plates.Element("Length2");
        plate.Length2 = element11 != null ? Convert.ToDouble(element11.Value, CultureInfo.InvariantCulture) : 0.0;
        element11 = plates.Element("Thickness");
        plate.Thickness = element11 != null ? Convert.ToDouble(element11.Value, CultureInfo.InvariantCulture) : 0.0;
        element11 = plates.Element("StockClass");
        plate.StockClass = element11 != null ? element11.Value : string.Empty;
        element11 = plates.Element("StartSlotID");
        plate.StartSlotID = element11 != null ? Convert.ToInt16(element11.Value) : (short)0;
        element11 = plates.Element("EndSlotID");
        plate.EndSlotID = element11 != null ? Convert.ToInt16(element11.Value) : (short)0;
        // A missing Debug element gives a record with all fields at their default values.
        plate.Debug = this.ReadDebug(plates.Element("Debug"));

        // When several ThicknessVector elements exist, the last one wins. When there are none, the
        // vector stays zero, and the solid builders then use the outline's normal and centre the
        // plate on it.
        foreach (XElement thicknessVector in plates.Descendants("ThicknessVector"))
        {
          point = default(MBS.Point);
          element12 = thicknessVector.Element("X");
          point.X = element12 != null ? Convert.ToDouble(element12.Value, CultureInfo.InvariantCulture) : 0.0;
          element12 = thicknessVector.Element("Y");
          point.Y = element12 != null ? Convert.ToDouble(element12.Value, CultureInfo.InvariantCulture) : 0.0;
          element12 = thicknessVector.Element("Z");
          point.Z = element12 != null ? Convert.ToDouble(element12.Value, CultureInfo.InvariantCulture) : 0.0;
          plate.ThicknessVector = point;
        }
        element11 = plates.Element("NumberOfPoints");
        plate.NumberOfPoints = element11 != null ? Convert.ToInt16(element11.Value) : (short)0;
        // Every plate must have a Points element. The point Ids become keys, and the profile-based
        // builders look up keys 1, 2 and 4.
        plate.Points = new Dictionary<short, MBS.Point>();
        foreach (XElement points in plates.Element("Points").Descendants("Point"))
        {
          element13 = points.Element("Id");
          platePointId = element13 != null ? Convert.ToInt16(element13.Value) : (short)0;
          point2 = default(MBS.Point);
          element13 = points.Element("X");
          point2.X = element13 != null ? Convert.ToDouble(element13.Value, CultureInfo.InvariantCulture) : 0.0;
          element13 = points.Element("Y");
          point2.Y = element13 != null ? Convert.ToDouble(element13.Value, CultureInfo.InvariantCulture) : 0.0;
          element13 = points.Element("Z");
          point2.Z = element13 != null ? Convert.ToDouble(element13.Value, CultureInfo.InvariantCulture) : 0.0;
          plate.Points.Add(platePointId, point2);
        }

        // FieldGeometry is optional. When present, each FieldLocation's points are read in the
        // order they appear and keyed by their own Id.
        element11 = plates.Element("FieldGeometry");
        if (element11 != null)
        {
          plate.FieldGeometry = new MBS.FieldGeometry();
          element14 = element11.Element("NumberOfFieldLocations");
          plate.FieldGeometry.NumberOfFieldLocations = element14 != null ? Convert.ToInt16(element14.Value) : (short)0;
          plate.FieldGeometry.FieldLocations = new Dictionary<short, MBS.FieldLocation>();
          foreach (XElement xelements in element11.Descendants("FieldLocation"))
          {
            MBS.FieldLocation fieldLocation = default(MBS.FieldLocation);
            element15 = xelements.Element("Id");
            fieldLocation.FieldLocationID = element15 != null ? Convert.ToInt16(element15.Value) : (short)0;
            element15 = xelements.Element("NumberOfPoints");
            fieldLocation.NumberOfPoints = element15 != null ? Convert.ToInt16(element15.Value) : (short)0;
            fieldLocation.Points = new Dictionary<short, MBS.Point>();
            foreach (XElement points2 in xelements.Descendants("Point"))
            {
              element16 = points2.Element("Id");
              fieldPointId = element16 != null ? Convert.ToInt16(element16.Value) : (short)0;
              point = default(MBS.Point);
              element16 = points2.Element("X");
              point.X = element16 != null ? Convert.ToDouble(element16.Value, CultureInfo.InvariantCulture) : 0.0;
              element16 = points2.Element("Y");
              point.Y = element16 != null ? Convert.ToDouble(element16.Value, CultureInfo.InvariantCulture) : 0.0;
              element16 = points2.Element("Z");
              point.Z = element16 != null ? Convert.ToDouble(element16.Value, CultureInfo.InvariantCulture) : 0.0;
              fieldLocation.Points.Add(fieldPointId, point);
            }
            // Field locations are keyed by Id, so a repeated location Id throws.
            plate.FieldGeometry.FieldLocations.Add(fieldLocation.FieldLocationID, fieldLocation);
          }
        }

        // The declared counts (NumberOfHoles and so on) are stored as given. Only the reader
        // methods decide which elements are actually added to each list.
        element11 = plates.Element("NumberOfHoles");
        plate.NumberOfHoles = element11 != null ? Convert.ToInt16(element11.Value) : (short)0;
        plate.Holes = new List<MBS.Hole>();
        this.ReadHole(plates, plate);

        element11 = plates.Element("NumberOfPlatemarks");
        plate.NumberOfPlatemarks = element11 != null ? Convert.ToInt16(element11.Value) : (short)0;
        plate.Platemarks = new List<MBS.Platemarks>();
        this.ReadPlatemarks(plates, plate);

        element11 = plates.Element("NumberOfWelds");
        plate.NumberOfWelds = element11 != null ? Convert.ToInt16(element11.Value) : (short)0;
        plate.Welds = new List<MBS.Weld>();
        this.ReadWeld(plates, plate);

        element11 = plates.Element("NumberOfCuts");
        plate.NumberOfCuts = element11 != null ? Convert.ToInt16(element11.Value) : (short)0;
        plate.Cuts = new List<MBS.Cut>();
        this.ReadCut(plates, plate);

        // Segments are optional. When the element is absent, plate.Segments stays null, which
        // CreatePlateEntity treats as "no segments".
        element11 = plates.Element("Segments");
        if (element11 != null)
        {
          plate.Segments = new List<MBS.Segment>();
          element17 = element11.Element("NumberOfSegments");
          plate.NumberOfSegments = element17 != null ? Convert.ToInt16(element17.Value) : (short)0;
          foreach (XElement xelements in element11.Descendants("Segment"))
          {
            segment = default(MBS.Segment);
            xelement = xelements.Element("Id");
            segment.SegmentID = xelement != null ? Convert.ToInt16(xelement.Value) : (short)0;
            xelement = xelements.Element("NumberOfPoints");
            segment.NumberOfPoints = xelement != null ? Convert.ToInt16(xelement.Value) : (short)0;
            xelement = xelements.Element("ProfileStart");
            // Unlike the other numbers, an empty or whitespace ProfileStart or ProfileEnd reads as
            // 0.0. Both values being 0 tells the segment builder to extrude without clipping.
            segment.ProfileStart = xelement != null && !string.IsNullOrWhiteSpace(xelement.Value) ? Convert.ToDouble(xelement.Value, CultureInfo.InvariantCulture) : 0.0;
            xelement = xelements.Element("ProfileEnd");
            segment.ProfileEnd = xelement != null && !string.IsNullOrWhiteSpace(xelement.Value) ? Convert.ToDouble(xelement.Value, CultureInfo.InvariantCulture) : 0.0;
            segment.Points = new Dictionary<short, MBS.Point>();
            foreach (XElement points3 in xelements.Descendants("Point"))
            {
              xelement = points3.Element("Id");
              segmentPointId = (xelement != null) ? Convert.ToInt16(xelement.Value) : (short)0;
              point3 = default(MBS.Point);
              xelement = points3.Element("X");
              point3.X = xelement != null ? Convert.ToDouble(xelement.Value, CultureInfo.InvariantCulture) : 0.0;
              xelement = points3.Element("Y");
              point3.Y = xelement != null ? Convert.ToDouble(xelement.Value, CultureInfo.InvariantCulture) : 0.0;
              xelement = points3.Element("Z");
              point3.Z = xelement != null ? Convert.ToDouble(xelement.Value, CultureInfo.InvariantCulture) : 0.0;
              segment.Points.Add(segmentPointId, point3);
            }
            plate.Segments.Add(segment);
          }
        }

        // Descendants returns elements at every depth. An element that has children therefore adds
        // its concatenated text under its own name as well. A name that appears twice throws
        // ArgumentException.
        element11 = plates.Element("UserAttributes");
        if (element11 != null)
        {
          plate.UserAttributes = new Dictionary<string, string>();

          foreach (XElement userAttributes in element11.Descendants())
          {
            string key = userAttributes.Name.LocalName;
            string val = userAttributes.Value;
            plate.UserAttributes.Add(key, val);
          }
        }

        entity.Plates.Add(plate);
      }
    }

    /// <summary>
    /// Reads FileId and UniqueId as shorts and FileName as text. A null element gives the default
    /// record.
    /// </summary>
    private MBS.Debug ReadDebug(XElement debugElement)
    {
      MBS.Debug debug = default(MBS.Debug);
      if (debugElement != null)
      {
        XElement element = debugElement.Element("FileId");
        debug.FileID = element != null ? Convert.ToInt16(element.Value) : (short)0;
        element = debugElement.Element("FileName");
        debug.Filename = element != null ? element.Value : string.Empty;
        element = debugElement.Element("UniqueId");
        debug.UniqueID = element != null ? Convert.ToInt16(element.Value) : (short)0;
      }
      return debug;
    }

    private void ReadHole(XElement plate, MBS.Plate plateEntity)
    {
      MBS.Hole hole;
      XElement element;
      XElement element3;
      short point1Id;
      MBS.Point point;
      XElement element5;
      XElement element9;
      short point2Id;
      MBS.Point point2;

      // Elements returns only direct Hole children. A Bolt inside a hole holds its own Holes/Hole
      // list, and Descendants would wrongly pick those nested entries up as holes.
      foreach (XElement holes in plate.Element("Holes").Elements("Hole"))
      {
        hole = default(MBS.Hole);
        element = holes.Element("Id");
        hole.HoleID = element != null ? Convert.ToInt16(element.Value) : (short)0;
        element = holes.Element("Type");
        hole.Type = element != null ? element.Value : string.Empty;
        element = holes.Element("Purpose");
        hole.Purpose = element != null ? element.Value : string.Empty;
        element = holes.Element("BoltingId");
        // BoltingId is read as a 32-bit integer, unlike the other Ids, which are shorts.
        hole.BoltingID = element != null ? Convert.ToInt32(element.Value) : 0;
        // Point1, Point2 and DrillVector are each gathered with Descendants. If one appears more
        // than once, the last occurrence is kept; if it is missing, the field keeps its default
        // value.
        foreach (XElement point1 in holes.Descendants("Point1"))
        {
          element3 = point1.Element("Id");
          point1Id = element3 != null ? Convert.ToInt16(element3.Value) : (short)0;
          point = default(MBS.Point);
          element3 = point1.Element("X");
          point.X = element3 != null ? Convert.ToDouble(element3.Value, CultureInfo.InvariantCulture) : 0.0;
          element3 = point1.Element("Y");
          point.Y = element3 != null ? Convert.ToDouble(element3.Value, CultureInfo.InvariantCulture) : 0.0;
          element3 = point1.Element("Z");
          point.Z = element3 != null ? Convert.ToDouble(element3.Value, CultureInfo.InvariantCulture) : 0.0;
          hole.Point1 = new KeyValuePair<short, MBS.Point>(point1Id, point);
        }
        foreach (XElement point2Element in holes.Descendants("Point2"))
        {
          element5 = point2Element.Element("Id");
          point2Id = element5 != null ? Convert.ToInt16(element5.Value) : (short)0;
          point2 = default(MBS.Point);
          element5 = point2Element.Element("X");
          point2.X = element5 != null ? Convert.ToDouble(element5.Value, CultureInfo.InvariantCulture) : 0.0;
          element5 = point2Element.Element("Y");
          point2.Y = element5 != null ? Convert.ToDouble(element5.Value, CultureInfo.InvariantCulture) : 0.0;
          element5 = point2Element.Element("Z");
          point2.Z = element5 != null ? Convert.ToDouble(element5.Value, CultureInfo.InvariantCulture) : 0.0;
          hole.Point2 = new KeyValuePair<short, MBS.Point>(point2Id, point2);
        }
        element = holes.Element("Diameter");
        hole.Diameter = element != null ? Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) : 0.0;
        foreach (XElement drillVector in holes.Descendants("DrillVector"))
        {
          point2 = default(MBS.Point);
          element9 = drillVector.Element("X");
          point2.X = element9 != null ? Convert.ToDouble(element9.Value, CultureInfo.InvariantCulture) : 0.0;
          element9 = drillVector.Element("Y");
          point2.Y = element9 != null ? Convert.ToDouble(element9.Value, CultureInfo.InvariantCulture) : 0.0;
          element9 = drillVector.Element("Z");
          point2.Z = element9 != null ? Convert.ToDouble(element9.Value, CultureInfo.InvariantCulture) : 0.0;
          hole.DrillVector = point2;
        }

        // Without a Bolt element the hole keeps a default bolt whose Length is 0.
        element = holes.Element("Bolt");
        if (element != null)
        {
          hole.Bolt = ReadBolt(element);
        }

        plateEntity.Holes.Add(hole);
      }
    }

    /// <summary>
    /// A Bolt must contain a Holes element. The text of each Hole in it is converted to an int and
    /// listed in order.
    /// </summary>
    private MBS.Bolt ReadBolt(XElement boltElement)
    {
      MBS.Bolt bolt = default(MBS.Bolt);
      XElement element = boltElement.Element("Type");
      bolt.Type = element != null ? element.Value : string.Empty;
      element = boltElement.Element("Partname");
      bolt.PartName = element != null ? element.Value : string.Empty;
      element = boltElement.Element("Diameter");
      bolt.Diameter = element != null ? System.Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) : 0.0;
      element = boltElement.Element("Length");
      bolt.Length = element != null ? System.Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) : 0.0;
      bolt.Holes = new List<int>();
      foreach (XElement points2 in boltElement.Element("Holes").Descendants("Hole"))
      {
        bolt.Holes.Add(Convert.ToInt32(points2.Value));
      }
      return bolt;
    }

    private void ReadPlatemarks(XElement plate, MBS.Plate plateEntity)
    {
      foreach (XElement platemarks in plate.Element("Platemarks").Descendants("Platemark"))
      {

      }
    }
    /// <summary>
    /// Welds must be present on every plate. Point1 and Point2 are optional; a missing one leaves a
    /// default pair with key 0 and a zero point.
    /// </summary>
    private void ReadWeld(XElement plate, MBS.Plate plateEntity)
    {
      MBS.Weld weld;
      XElement element;
      XElement element2;
      XElement element3;
      short point1Id;
      MBS.Point point;
      XElement element4;
      XElement element6;
      short point2Id;
      MBS.Point point2;
      foreach (XElement welds in plate.Element("Welds").Descendants("Weld"))
      {
        weld = default(MBS.Weld);
        element = welds.Element("Id");
        weld.WeldID = element != null ? Convert.ToInt16(element.Value) : (short)0;
        element = welds.Element("WeldTableId");
        weld.WeldTableID = element != null ? Convert.ToInt16(element.Value) : (short)0;
        element = welds.Element("Point1");
        if (element != null)
        {
          element3 = element.Element("Id");
          point1Id = element3 != null ? Convert.ToInt16(element3.Value) : (short)0;
          point = default(MBS.Point);
          element3 = element.Element("X");
          point.X = element3 != null ? Convert.ToDouble(element3.Value, CultureInfo.InvariantCulture) : 0.0;
          element3 = element.Element("Y");
          point.Y = element3 != null ? Convert.ToDouble(element3.Value, CultureInfo.InvariantCulture) : 0.0;
          element3 = element.Element("Z");
          point.Z = element3 != null ? Convert.ToDouble(element3.Value, CultureInfo.InvariantCulture) : 0.0;
          weld.Point1 = new KeyValuePair<short, MBS.Point>(point1Id, point);
        }
        element4 = welds.Element("Point2");
        if (element4 != null)
        {
          element6 = element4.Element("Id");
          point2Id = element6 != null ? Convert.ToInt16(element6.Value) : (short)0;
          point2 = default(MBS.Point);
          element6 = element4.Element("X");
          point2.X = element6 != null ? Convert.ToDouble(element6.Value, CultureInfo.InvariantCulture) : 0.0;
          element6 = element4.Element("Y");
          point2.Y = element6 != null ? Convert.ToDouble(element6.Value, CultureInfo.InvariantCulture) : 0.0;
          element6 = element4.Element("Z");
          point2.Z = element6 != null ? Convert.ToDouble(element6.Value, CultureInfo.InvariantCulture) : 0.0;
          weld.Point2 = new KeyValuePair<short, MBS.Point>(point2Id, point2);
        }
        element2 = welds.Element("Plate1");
        // Plate1 and Plate2 hold the referenced plates' numbers as shorts, defaulting to 0.
        weld.Plate1 = element2 != null ? Convert.ToInt16(element2.Value) : (short)0;
        element2 = welds.Element("Plate2");
        weld.Plate2 = element2 != null ? Convert.ToInt16(element2.Value) : (short)0;
        plateEntity.Welds.Add(weld);
      }
    }
    /// <summary>
    /// Every plate needs a Cuts element, and every cut needs a Points element. The cut points are
    /// keyed by Id, so repeated Ids throw.
    /// </summary>
    private void ReadCut(XElement plate, MBS.Plate plateEntity)
    {
      MBS.Cut cut;
      XElement xelement;
      XElement element;
      short pointId;
      MBS.Point point;
      foreach (XElement cuts in plate.Element("Cuts").Descendants("Cut"))
      {
        cut = default(MBS.Cut);
        xelement = cuts.Element("Id");
        cut.CutID = xelement != null ? Convert.ToInt16(xelement.Value) : (short)0;
        xelement = cuts.Element("Kind");
        cut.Kind = xelement != null ? xelement.Value : string.Empty;
        xelement = cuts.Element("NumberOfPoints");
        cut.NumberOfPoints = xelement != null ? Convert.ToInt16(xelement.Value) : (short)0;
        cut.Points = new Dictionary<short, MBS.Point>();
        foreach (XElement points in cuts.Element("Points").Descendants("Point"))
        {
          element = points.Element("Id");
          pointId = element != null ? Convert.ToInt16(element.Value) : (short)0;
          point = default(MBS.Point);
          element = points.Element("X");
          point.X = element != null ? Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) : 0.0;
          element = points.Element("Y");
          point.Y = element != null ? Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) : 0.0;
          element = points.Element("Z");
          point.Z = element != null ? Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) : 0.0;
          cut.Points.Add(pointId, point);
        }
        plateEntity.Cuts.Add(cut);
      }
    }
    /// <summary>
    /// Registers each attribute name and value type that the assembly and entity code sets on this
    /// model. Names must match the SetAttribute keys exactly, including the spaces around " ID ".
    /// Width, Length, Length2 and Thickness are registered as Length and hold millimetre values.
    /// </summary>
    private void CreateAttributeDefinitions()
    {
      mModel.AddAttributeDefinition(" ID ", typeof(short));
      mModel.AddAttributeDefinition("Name", typeof(string));
      mModel.AddAttributeDefinition("Kind", typeof(string));
      mModel.AddAttributeDefinition("BodyType", typeof(Body.BodyType));
      mModel.AddAttributeDefinition("Number Of Pieces", typeof(short));

      mModel.AddAttributeDefinition("Parent ID", typeof(short));
      mModel.AddAttributeDefinition("Parent Mark", typeof(string));
      mModel.AddAttributeDefinition("Parent Kind", typeof(string));
      mModel.AddAttributeDefinition("Color", typeof(string));
      mModel.AddAttributeDefinition("Parent Color", typeof(string));
      mModel.AddAttributeDefinition("Parent Type", typeof(string));
      mModel.AddAttributeDefinition("Part Name", typeof(string));
      mModel.AddAttributeDefinition("Stock Size", typeof(string));
      mModel.AddAttributeDefinition("Stock Class", typeof(string));

      mModel.AddAttributeDefinition("Mark", typeof(string));
      mModel.AddAttributeDefinition("Profile", typeof(string));
      mModel.AddAttributeDefinition("Steel Yield", typeof(double));
      mModel.AddAttributeDefinition("Width", typeof(Length));
      mModel.AddAttributeDefinition("Length", typeof(Length));
      mModel.AddAttributeDefinition("Length2", typeof(Length));
      mModel.AddAttributeDefinition("Thickness", typeof(Length));
      mModel.AddAttributeDefinition("Grade", typeof(string));
      mModel.AddAttributeDefinition("Number Of Holes", typeof(short));
      mModel.AddAttributeDefinition("Number Of Platemarks", typeof(short));
      mModel.AddAttributeDefinition("Number Of Welds", typeof(short));
      mModel.AddAttributeDefinition("Number Of Cuts", typeof(short));

      mModel.AddAttributeDefinition("Diameter", typeof(double));
      mModel.AddAttributeDefinition("Type", typeof(string));

      mModel.AddAttributeDefinition("Weld Table ID", typeof(short));
      mModel.AddAttributeDefinition("Plate1", typeof(short));
      mModel.AddAttributeDefinition("Plate2", typeof(short));
    }

    /// <summary>
    /// Turns one piece into a child assembly of its framing-system assembly, adding an entity for
    /// each plate that yields a solid.
    /// </summary>
    private void CreatePieceAssembly(MBS.Piece piece, Assembly frame)
    {
      Assembly assembly = new Assembly(mModel);

      // Add in piece data
      assembly.SetAttribute(" ID ", piece.PieceID);
      assembly.SetAttribute("Mark", piece.Mark);
      assembly.SetAttribute("Kind", piece.Kind);
      assembly.SetAttribute("Color", piece.Color);
      assembly.SetAttribute("Type", piece.Type);
      assembly.SetAttribute("FileAttachments", new FileListAttribute());

      // Loop through plates
      if (piece.Plates != null)
      {
        Entity entity;

        foreach (MBS.Plate plate in piece.Plates)
        {
          // Plates without points are skipped, and so are plates whose solid could not be built (a
          // null entity).
          if (plate.Points != null)
          {
            entity = this.CreatePlateEntity(plate);
            if (entity != null)
            {
              // The piece's colour name is looked up in the table read from the file. An unknown
              // name leaves the entity with its display defaults only.
              if (this.mColours.ContainsKey(piece.Color))
              {
                entity.SetInitialColor(this.mColours[piece.Color]);
              }
              entity.SetDisplayDefaults();

              assembly.AddEntity(entity);
            }
          }
        }
        // The plate list is emptied once every entity has been created.
        piece.Plates.Clear();
      }

      // Add in the tree structure using the parent-child relationships.
      assembly.ParentAssembly = frame;
      // The assembly is linked to its framing-system assembly through ParentAssembly and is also
      // added to the model directly, like the framing-system assembly itself.
      this.mModel.AddAssembly(assembly);
    }
    /// <summary>
    /// Builds a plate's solid, drills its holes and slots, and wraps the result in an entity with
    /// attributes. The entity is added to the model here, and the caller also adds it to the piece
    /// assembly.
    /// </summary>
    private Entity CreatePlateEntity(MBS.Plate plate)
    {
      Matrix4 t = Matrix4.Identity;
      BrepSolid brep = null;

      // The geometry source is chosen in this order: segments win, then field locations when their
      // count is above zero, and otherwise the plate's own points or profile. A null solid means
      // no entity is made.
      if (plate.Segments != null && plate.Segments.Count > 0)
      {
        brep = this.CreateSegmentedPlateSolid(plate, out t);
      }
      else if (plate.FieldGeometry.NumberOfFieldLocations > 0)
      {
        brep = this.CreateFieldedPlateSolid(plate);
      }
      else
      {
        brep = this.CreatePlateSolid(plate, out t);
      }

      if (brep == null)
      {
        return null;
      }
      #region Drill Holes
      // For imperial files the attribute values are converted from inches to millimetres. For
      // example, Width 6 becomes 152.4 and Thickness 0.5 becomes 12.7; metric values pass through
      // unchanged.
      Length width = (Length)(this.mUnits == UnitsOfMeasurement.Imperial ? 25.4 * plate.Width : plate.Width);
      Length length = (Length)(this.mUnits == UnitsOfMeasurement.Imperial ? 25.4 * plate.Length : plate.Length);
      Length length2 = (Length)(this.mUnits == UnitsOfMeasurement.Imperial ? 25.4 * plate.Length2 : plate.Length2);
      Length thickness = (Length)(this.mUnits == UnitsOfMeasurement.Imperial ? 25.4 * plate.Thickness : plate.Thickness);
      #region Holes
      if (plate.Holes != null)
      {
        foreach (MBS.Hole hole in plate.Holes)
        {
          MBS.Hole tmpHole = hole;
          // The file gives diameters, and the drill works with radii, so a diameter of 20 becomes
          // a radius of 10.
          double radius = tmpHole.Diameter / 2;
          Vector3 inet = new Vector3(tmpHole.Point1.Value.X, tmpHole.Point1.Value.Y, tmpHole.Point1.Value.Z);
          Vector3 outetPos = new Vector3(tmpHole.Point2.Value.X, tmpHole.Point2.Value.Y, tmpHole.Point2.Value.Z);
          Vector3 normal = new Vector3(tmpHole.DrillVector.X, tmpHole.DrillVector.Y, tmpHole.DrillVector.Z);

          // The exit point starts one plate thickness beyond the entry point along the drill
          // vector, before both points are snapped onto faces.
          Vector3 outet = inet + (normal * thickness.Millimeters);

          Face returnFace = null;
          // The entry point is moved along the drill vector to the nearest planar face in that
          // direction, and the exit point is moved back against it the same way. When no face is
          // hit, the point stays where it is.
          double? distance = FindDistanceToNearestPlane(brep, inet, normal, out returnFace);
          if (distance != null)
          {
            inet = inet + (normal * (double)distance);
          }
          distance = FindDistanceToNearestPlane(brep, outet, -normal, out returnFace);
          if (distance != null)
          {
            outet = outet + (-normal * (double)distance);
          }

          // Only the types "Hole" and "Slot" are drilled; any other Type text leaves the solid
          // uncut.
          if (tmpHole.Type == "Hole")
          {
            Drill.Hole inetDrill = new Drill.Hole(Drill.Hole.HoleShape.Round, inet, normal, radius);
            Drill.Hole outetDrill = new Drill.Hole(Drill.Hole.HoleShape.Round, outet, -normal, radius);
            Drill.DrillHole(brep, inetDrill, outetDrill, false);
          }
          else if (tmpHole.Type == "Slot")
          {
            // The slot vector equals the snapped entry point minus Point2, so it runs from Point2
            // towards the entry. For example, an entry at (0,0,0) and Point2 at (50,0,0) give the
            // vector (-50,0,0).
            Vector3 heading = inet - outetPos;
            Vector3 direction = heading.GetNormalizedCopy();
            Vector3 distanceVector = outetPos - inet;
            double distToSlot = distanceVector.Length();

            Drill.Hole inetDrill = new Drill.Hole(Drill.Hole.HoleShape.Round, inet, normal, radius);
            inetDrill.SlotVector = direction * distToSlot;
            Drill.Hole outetDrill = new Drill.Hole(Drill.Hole.HoleShape.Round, outet, -normal, radius);
            outetDrill.SlotVector = direction * distToSlot;

            Drill.DrillHole(brep, inetDrill, outetDrill, false);
          }

          if (tmpHole.Bolt.Length > 0.0)
          {
            BrepSolid boltBrep = null;

            Face circ = null;
            Construct.MakeCircleFace(tmpHole.Bolt.Diameter / 2, out circ);
            BrepSolid shaft = null;
            Sweep.SweepFace(circ, Vector3.ZAxis * tmpHole.Bolt.Length, out shaft);

            BrepSolid head = null;
            Face headCirc = null;
            Construct.MakeCircleFace(tmpHole.Bolt.Diameter, out headCirc);
            Sweep.SweepFace(headCirc, -Vector3.ZAxis / 2, out head);

            shaft.MoveLumps(head);
            boltBrep = shaft;

            boltBrep.Transform(Matrix4.RotationMatrix(Vector3.ZAxis.GetRotationTo(normal.GetNormalizedCopy()).GetRotationMatrix()));
            boltBrep.Transform(Matrix4.TranslationMatrix(inet));
          }
        }
        // The hole list is emptied after drilling.
        plate.Holes.Clear();
      }
      #endregion Holes
      #endregion

      #region Shape Data
      Body body = new Body(mModel, brep, false);
      Entity entity = new Entity(mModel, body, Matrix4.Identity);
      entity.SetAttribute("FileAttachments", new FileListAttribute());
      entity.SetAttribute(" ID ", plate.PlateID);
      // A "PLT" part name gets the thickness text in front of it. In imperial, spaces in that text
      // become hyphens.
      if (plate.Partname == "PLT")
      {
        string thickness_LPT = this.mUnits == UnitsOfMeasurement.Imperial 
          ? thickness.ToString(this.mUnits, 16) 
          : thickness.ToString("M#0", NumberFormatInfo.InvariantInfo);
        if (this.mUnits == UnitsOfMeasurement.Imperial)
        {
          thickness_LPT = thickness_LPT.Replace(' ', '-');
        }

        entity.SetAttribute("Part Name", thickness_LPT + plate.Partname);
      }
      else
      {
        entity.SetAttribute("Part Name", plate.Partname);
      }
      // Stock Size is written as width text, "X", length text and "PLATE". As with the part name,
      // imperial spaces are replaced by hyphens.
      string width_SS = this.mUnits == UnitsOfMeasurement.Imperial ? width.ToString(this.mUnits, 16) : width.ToString("M#0", NumberFormatInfo.InvariantInfo);
      string length_SS = this.mUnits == UnitsOfMeasurement.Imperial ? length.ToString(this.mUnits, 16) : length.ToString("M#0", NumberFormatInfo.InvariantInfo);
      if (this.mUnits == UnitsOfMeasurement.Imperial)
      {
        width_SS = width_SS.Replace(' ', '-');
        length_SS = length_SS.Replace(' ', '-');
      }
      entity.SetAttribute("Stock Size", width_SS + "X" + length_SS + "PLATE");
      // A null stock class is stored as an empty string.
      entity.SetAttribute("Stock Class", plate.StockClass ?? string.Empty);

      entity.SetAttribute("Mark", plate.Mark);
      entity.SetAttribute("Kind", plate.Kind);
      entity.SetAttribute("Profile", plate.Profile);
      entity.SetAttribute("Steel Yield", plate.SteelYield);
      entity.SetAttribute("Width", width);
      entity.SetAttribute("Length", length);
      entity.SetAttribute("Length2", length2);
      entity.SetAttribute("Thickness", thickness);
      entity.SetAttribute("Number Of Holes", plate.NumberOfHoles);
      entity.SetAttribute("Number Of Platemarks", plate.NumberOfPlatemarks);
      entity.SetAttribute("Number Of Welds", plate.NumberOfWelds);
      entity.SetAttribute("Number Of Cuts", plate.NumberOfCuts);
      
      if (plate.Platemarks != null)
      {
        plate.Platemarks.Clear();
      }
      if (plate.Welds != null)
      {
        plate.Welds.Clear();
      }

      // User Attributes
      if (plate.UserAttributes != null)
      {
        foreach (KeyValuePair<string, string> attribute in plate.UserAttributes)
        {
          // A user attribute name seen for the first time gets a string definition on the model,
          // so later plates reuse that definition.
          if (this.mModel.GetAttributeDefinitionByName(attribute.Key) == null)
          {
            this.mModel.AddAttributeDefinition(attribute.Key, typeof(string));
          }
          entity.SetAttribute(attribute.Key, attribute.Value);
        }
      }

      this.mModel.AddEntity(entity);
      #endregion Shape Data

      return entity;
    }

    /// <summary>
    /// Builds one solid from all the segments of a plate. Without a known profile it extrudes each
    /// segment's outline. With a profile it extrudes the profile section along the plate and tilts
    /// its end faces to the segment planes.
    /// </summary>
    private BrepSolid CreateSegmentedPlateSolid(MBS.Plate plate, out Matrix4 transform)
    {
      string profileName = plate.Profile;
      // Outline mode is used when Profile is empty or is not a name read into mProfiles. Otherwise
      // the section's points are used.
      bool isPot = string.IsNullOrEmpty(profileName);
      if (isPot == false)
      {
        isPot = !this.mProfiles.ContainsKey(profileName);
      }

      // Create BrepSolid object
      transform = Matrix4.Identity;
      MBS.Profile? profile = null;
      BrepSolid solid = new BrepSolid();

      foreach (MBS.Segment segment in plate.Segments)
      {
        // In the outline branch each segment's own outline is extruded.
        if (isPot == true)
        {
          // The segment's points are used in the order the dictionary enumerates them, which gives
          // the polygon's vertex order.
          Vector3[] vertices = segment.Points.Values.Select(point => point.AsVector3()).ToArray();
          Face face = null;
          Construct.MakePolygonFace(vertices, out face);

          Vector3 heading = Vector3.Zero;
          BrepSolid extrusion = null;
          if (plate.ThicknessVector.AsVector3().Length() > 0.0)
          {
            heading = plate.ThicknessVector.AsVector3();
          }
          else
          {
            heading = Functions.CalculateNormal(new List<Vector3>(vertices));
          }

          // The extrusion length is Thickness times the heading's length. A unit heading and
          // Thickness 10 give a slab 10 deep.
          Sweep.SweepFace(face, plate.Thickness * heading, out extrusion);

          // Without an explicit thickness vector, the segment's solid is moved back by half the
          // thickness, centring it on the outline plane.
          if (plate.ThicknessVector.AsVector3().Length() == 0.0)
          {
            Matrix4 thicknessVectorFix = Matrix4.TranslationMatrix(-0.5 * plate.Thickness * heading);
            extrusion.Transform(thicknessVectorFix);
          }
          solid.MoveLumps(extrusion);
        }
        else
        {
          // The profile branch needs plate points 1, 2 and 4 and segment points 1 to 4. A missing
          // key throws KeyNotFoundException.
          profile = this.mProfiles[profileName];
          Vector3[] vertices = profile.Value.Points.Values.Select(point => point.AsVector3()).ToArray();
          // The profile's bounding box in X and Y defines the bands used for clipping below.
          double minX = profile.Value.Points.Values.Select(point => point.X).Min();
          double maxX = profile.Value.Points.Values.Select(point => point.X).Max();

          double minY = profile.Value.Points.Values.Select(point => point.Y).Min();
          double maxY = profile.Value.Points.Values.Select(point => point.Y).Max();

          // The extrusion length is the distance between plate points 1 and 4. The normals of the
          // plate's points and of the segment are compared later to pick which segment points set
          // the end planes.
          Vector3 plateHeading = plate.Points[1].AsVector3() - plate.Points[4].AsVector3();
          Vector3 pointsPlaneNormal = Functions.CalculateNormal(plate.Points.Values.Select(point => point.AsVector3()).ToList());
          Vector3 segmentNormal = Functions.CalculateNormal(segment.Points.Values.Select(point => point.AsVector3()).ToList());

          BrepSolid myBestBrep = null;
          // With both ProfileStart and ProfileEnd at 0, the whole section is shifted by insertion
          // point 1 and extruded along -Z.
          if (segment.ProfileStart == 0 && segment.ProfileEnd == 0)
          {
            // If we haven't got clipping info, we're just extruding.
            for (int i = 0; i < vertices.Length; i++)
            {
              vertices[i] += profile.Value.InsertionPoints[1].AsVector3();
            }
            myBestBrep = this.CreateBRepFromPoints(vertices, -Vector3.ZAxis * plateHeading.Length());
          }
          else
          {
            // The section's points are reversed before the 2D loop is built.
            Loop2 loop = Loop2.From2DPositions(true, (from point in profile.Value.Points.Values select new Vector2(point.X, point.Y)).Reverse().ToArray());

            List<Vector2> tempClipPlaneWithOriginPoint = new List<Vector2>();
            double x1 = minX;
            double x2 = maxX;
            // With minY 0 and maxY 10: ProfileStart 3 and ProfileEnd 0 give y1 7 and y2 10, so the
            // band 7 to 10 is subtracted. ProfileEnd 2 and ProfileStart 0 give y1 0 and y2 8, so 0
            // to 8 is subtracted.
            double y1 = (segment.ProfileEnd != 0) ? minY : minY + (maxY - minY - segment.ProfileStart);
            double y2 = (segment.ProfileStart != 0) ? maxY : minY + (maxY - minY - segment.ProfileEnd);
            // The subtracted rectangle is widened by 0.0001 on every side, so its edges lie just
            // outside the profile's bounding box.
            tempClipPlaneWithOriginPoint.Add(new Vector2(x1 - 0.0001, y1 - 0.0001));
            tempClipPlaneWithOriginPoint.Add(new Vector2(x2 + 0.0001, y1 - 0.0001));
            tempClipPlaneWithOriginPoint.Add(new Vector2(x2 + 0.0001, y2 + 0.0001));
            tempClipPlaneWithOriginPoint.Add(new Vector2(x1 - 0.0001, y2 + 0.0001));
            Loop2 clipPlate = Loop2.From2DPositions(true, tempClipPlaneWithOriginPoint.ToArray());

            Loop2[] outputLoops = null;
            Boolean2.Result result = Boolean2.Subtract(loop, clipPlate, ref outputLoops);

            List<Vector2> tempRealClipPlane = new List<Vector2>();
            x1 = minX;
            x2 = maxX;
            // The exact band kept for the same inputs is 0 to 7 when ProfileStart is 3, and 8 to
            // 10 when ProfileEnd is 2. Each piece left by the subtraction is intersected with this
            // band.
            y1 = (segment.ProfileEnd != 0) ? minY + (maxY - minY - segment.ProfileEnd) : minY;
            y2 = (segment.ProfileStart != 0) ? minY + (maxY - minY - segment.ProfileStart) : maxY;
            tempRealClipPlane.Add(new Vector2(x1, y1));
            tempRealClipPlane.Add(new Vector2(x2, y1));
            tempRealClipPlane.Add(new Vector2(x2, y2));
            tempRealClipPlane.Add(new Vector2(x1, y2));
            Loop2 realClipPlate = Loop2.From2DPositions(true, tempRealClipPlane.ToArray());

            // Perform clip
            Loop2[] outLoops = null;
            List<Loop2[]> allTheClipperLoops = new List<Loop2[]>();
            // Only intersections that report Success add loops; failed ones are skipped.
            foreach (Loop2 clipLoop in outputLoops)
            {
              result = Boolean2.Intersect(clipLoop, realClipPlate, ref outLoops);
              if (result == Boolean2.Result.Success)
              {
                allTheClipperLoops.Add(outLoops);
              }
            }

            List<Loop> allTheLoops = new List<Loop>();
            foreach (Loop2[] collections in allTheClipperLoops)
            {
              foreach (Loop2 clippedLoop in collections)
              {
                Loop loop2 = null;
                // The positions here are in 2D on the XY plane.
                Construct.MakePolygonLoop(clippedLoop.Vertices.Select((vert) => vert.Position).ToArray(), out loop2);

                allTheLoops.Add(loop2);
              }
            }

            // If clipping leaves no loops at all, the segment produces no solid and the whole
            // method returns null.
            Face simpleProblem = new Face(new Plane(Vector3.ZAxis, 0), allTheLoops.ToArray());
            if (allTheLoops.Count == 0)
            {
              return null;
            }

            // Move it into place
            foreach (Vertex vertex in simpleProblem.VertexList)
            {
              // The clipped face is moved by insertion point 1 before sweeping, just as the
              // unclipped branch moves its vertices.
              vertex.Position += profile.Value.InsertionPoints[1].AsVector3();
            }

            Sweep.SweepFace(simpleProblem, -Vector3.ZAxis * plateHeading.Length(), out myBestBrep);
          }

          // The end faces are found by comparing normals exactly with -Z and +Z. The cast to Plane
          // assumes that every face of the swept solid is planar.
          Face topFace = myBestBrep.FaceList.FirstOrDefault((face) => ((Plane)face.Surface).Normal == -Vector3.ZAxis);
          Face bottomFace = myBestBrep.FaceList.FirstOrDefault((face) => ((Plane)face.Surface).Normal == Vector3.ZAxis);

          Vector3 centrePointForPlate = plate.Points[4].AsVector3();
          // u runs from plate point 1 to point 4 and v from point 1 to point 2; n = u * v is the
          // plane normal used in the other solid builder.
          Vector3 u = (plate.Points[4].AsVector3() - plate.Points[1].AsVector3()).GetNormalizedCopy();
          Vector3 v = (plate.Points[2].AsVector3() - plate.Points[1].AsVector3()).GetNormalizedCopy();
          Vector3 n = u * v;
          CoordinateSystem thisIsMyVectorValue = new CoordinateSystem(n, v, u, centrePointForPlate);
          Matrix4 coordinatoin = (Matrix4)thisIsMyVectorValue;
          Vector3 translation;
          Vector3 scaling;
          Matrix3 rotation;
          // Only the rotation is kept from the decomposition. The translation is then set to plate
          // point 1.
          coordinatoin.DecomposeMatrix(out rotation, out translation, out scaling);

          transform = Matrix4.RotationMatrix(rotation);
          transform.Translation = plate.Points[1].AsVector3();
          myBestBrep.Transform(transform);

          // The top face is projected onto a plane through segment points 4 and 1, tilted along
          // the thickness vector. The plane's value comes from point 1's Z, or from point 3's Z
          // when the segment normal differs from the plate normal.
          if (topFace != null)
          {
            List<Vector3> localPointsPlane = new List<Vector3>();
            localPointsPlane.Add(segment.Points[4].AsVector3());
            localPointsPlane.Add(segment.Points[1].AsVector3());
            localPointsPlane.Add(segment.Points[1].AsVector3() + (plate.ThicknessVector.AsVector3() * 10));
            Vector3 forPlaneNormal = Functions.CalculateNormal(localPointsPlane);

            double newPlaneZValue = segment.Points[1].AsVector3().Z;

            if (pointsPlaneNormal != segmentNormal)
            {
              newPlaneZValue = segment.Points[3].AsVector3().Z;
            }

            Modify.ProjectOntoSurface(topFace, new Plane(forPlaneNormal, newPlaneZValue));
          }

          // The bottom face uses segment points 3 and 2 in the same way, with the Z value negated:
          // point 2 normally, or point 4 when the two normals differ.
          if (bottomFace != null)
          {
            List<Vector3> bottomForPlaneNormal = new List<Vector3>();
            bottomForPlaneNormal.Add(segment.Points[3].AsVector3());
            bottomForPlaneNormal.Add(segment.Points[2].AsVector3() + (plate.ThicknessVector.AsVector3() * 10));
            bottomForPlaneNormal.Add(segment.Points[2].AsVector3());
            Vector3 bottomNormal = Functions.CalculateNormal(bottomForPlaneNormal);

            double newBottomPlaneZValue = -segment.Points[2].AsVector3().Z;

            if (pointsPlaneNormal != segmentNormal)
            {
              newBottomPlaneZValue = -segment.Points[4].AsVector3().Z;
            }

            Modify.ProjectOntoSurface(bottomFace, new Plane(bottomNormal, newBottomPlaneZValue));
          }

          // The segment's lumps are merged into the single solid returned for the whole plate.
          solid.MoveLumps(myBestBrep);
        }
      }

      // The transform holds the last profile-built segment's placement, or identity when every
      // segment was built in outline mode.
      return solid;
    }

    /// <summary>
    /// Builds a plate without segments either by extruding its own outline or by sweeping a named
    /// profile along it, and then subtracts any cuts.
    /// </summary>
    private BrepSolid CreatePlateSolid(MBS.Plate plate, out Matrix4 transform)
    {
      string profileName = plate.Profile;
      bool isPot = string.IsNullOrEmpty(profileName);
      if (isPot == false)
      {
        isPot = !this.mProfiles.ContainsKey(profileName);
      }

      transform = Matrix4.Identity;
      if (isPot == true)
      {
        Vector3[] vertices = plate.Points.Values.Select(point => point.AsVector3()).ToArray();
        Face face = null;
        Construct.MakePolygonFace(vertices, out face);

        Vector3 heading = Vector3.Zero;
        BrepSolid extrusion = null;
        if (plate.ThicknessVector.AsVector3().Length() > 0.0)
        {
          heading = plate.ThicknessVector.AsVector3();
        }
        else
        {
          // Without a thickness vector, the face is moved back by half the thickness before the
          // sweep. For example, Thickness 10 moves it by -5, and the sweep of +10 then spans -5 to
          // +5 around the outline.
          heading = Functions.CalculateNormal(new List<Vector3>(vertices));
          // NOTE send it on its way, and move back by half the thickness value
          Matrix4 halfThicknessOffset = Matrix4.TranslationMatrix((-0.5 * plate.Thickness) * heading);
          face.Transform(halfThicknessOffset);
        }

        Sweep.SweepFace(face, plate.Thickness * heading, out extrusion);

        // The subtraction runs when the file's NumberOfCuts is above zero, using whatever cuts
        // were read.
        if (plate.NumberOfCuts > 0)
        {
          List<BrepSolid> cutPlanes = new List<BrepSolid>();

          foreach (MBS.Cut cut in plate.Cuts)
          {
            Vector3[] cutVertices = cut.Points.Values.Select(point => point.AsVector3()).ToArray();
            // Each cut outline is extruded 1000 along the heading and then moved back 500, so the
            // cutter spans ±500 around the cut's plane and fully passes through the plate.
            BrepSolid cutBrep = this.CreateBRepFromPoints(cutVertices, 1000.0 * heading);
            if (cutBrep != null)
            {
              cutBrep.Transform(Matrix4.TranslationMatrix(-(heading * 500.0)));
              cutPlanes.Add(cutBrep);
            }
          }

          BrepSolid cutPlatesolid = TALLENEX.Applications.Cam._3DTools.BREP_Boolean_Subtract.PerformBREPSubtraction(extrusion, cutPlanes);
          extrusion = cutPlatesolid;
        }

        return extrusion;
      }
      else
      {
        MBS.Profile profile = this.mProfiles[profileName];
        Vector3[] vertices = profile.Points.Values.Select(point => point.AsVector3()).ToArray();
        Vector3 normal = Functions.CalculateNormal(vertices.ToList());
        // An outline whose normal is exactly -Z is reversed, so the section is processed in the
        // opposite winding.
        if (normal == -Vector3.ZAxis)
        {
          // Reverse values!
          vertices = Enumerable.Reverse(vertices).ToArray();
        }
        
        Loop2 outline = Loop2.From2DPositions(true, (from vert in vertices select new Vector2(vert.X, vert.Y)).ToArray());

        Loop loop2 = null;
        Construct.MakePolygonLoop(outline.Vertices.Select((vert) => vert.Position).ToArray(), out loop2);
        Face simpleProblem = new Face(new Plane(-Vector3.ZAxis, 0), new Loop[] { loop2 });
        foreach (Vertex vertex in simpleProblem.VertexList)
        {
          // Each vertex is rotated 180 degrees about Z, so (x, y) becomes (-x, -y), and is then
          // offset by insertion point 1.
          vertex.Position = Matrix4.RotationMatrix(Matrix3.ZRotation(Math.PI)) * vertex.Position;
          vertex.Position += profile.InsertionPoints[1].AsVector3();
        }

        BrepSolid myBestBrep = null;
        
        Vector3 headingOfPlate = plate.Points[4].AsVector3() - plate.Points[1].AsVector3();
        // The section is swept along +Z for the distance between plate points 1 and 4, then turned
        // and moved into the plate's frame, with its origin at point 1.
        Sweep.SweepFace(simpleProblem, Vector3.ZAxis * headingOfPlate.Length(), out myBestBrep);

        Vector3 u = (plate.Points[4].AsVector3() - plate.Points[1].AsVector3()).GetNormalizedCopy();
        Vector3 v = (plate.Points[2].AsVector3() - plate.Points[1].AsVector3()).GetNormalizedCopy();
        Vector3 n = u * v; // Plane normal
        CoordinateSystem thisIsMyVectorValue = new CoordinateSystem(n, v, u, Vector3.Zero);
        transform = Matrix4.RotationMatrix(thisIsMyVectorValue.Axes);
        transform.Translation = plate.Points[1].AsVector3();
        myBestBrep.Transform(transform);

        if (myBestBrep != null && plate.NumberOfCuts > 0)
        {
          try
          {
            List<BrepSolid> cutPlanes = new List<BrepSolid>();

            foreach (MBS.Cut cut in plate.Cuts)
            {
              Vector3[] cutVertices = cut.Points.Values.Select(point => point.AsVector3()).ToArray();
              BrepSolid cutBrep = this.CreateBRepFromPoints(cutVertices, plate.ThicknessVector.AsVector3() * 1000.0);
              // Only cutters that form closed solids are used. Like the outline branch, they span
              // ±500 times the thickness vector around the cut.
              if (cutBrep != null && cutBrep.IsClosed)
              {
                cutBrep.Transform(Matrix4.TranslationMatrix(-(plate.ThicknessVector.AsVector3() * 500.0)));
                cutPlanes.Add(cutBrep);
              }
            }

            // If building or subtracting the cutters throws, the uncut solid is returned.
            myBestBrep = TALLENEX.Applications.Cam._3DTools.BREP_Boolean_Subtract.PerformBREPSubtraction(myBestBrep, cutPlanes);
          }
          catch (Exception)
          {
          }
        }

        return myBestBrep;
      }
    }
    /// <summary>
    /// Extrudes a polygon along a vector. An empty point array gives null, and callers skip a null
    /// result.
    /// </summary>
    private BrepSolid CreateBRepFromPoints(Vector3[] points, Vector3 extrusionVector)
    {
      if (points.Length == 0)
      {
        return null;
      }

      Face face;
      Construct.MakePolygonFace(points, out face);

      // If the face's normal makes an angle above 90 degrees with the extrusion direction, the
      // face is reversed. For example, normal (0,0,-1) against direction (0,0,1) gives acos(-1) =
      // π, so it is flipped.
      Vector3 faceNormal = ((Plane)face.Surface).Normal;
      Vector3 heading = extrusionVector.GetNormalizedCopy();

      // A face whose normal points against the extrusion is turned over, surface and loops, so
      // the solid's faces point outwards. An argument outside −1 to 1 gives NaN, and the
      // comparison is then false.
      if (Math.Acos(faceNormal % heading) > Math.PI / 2.0)
      {
        face.Surface.Reverse();
        foreach (Loop loop in face.LoopList)
        {
          loop.Reverse();
        }
      }

      BrepSolid extrusion = null;
      Sweep.SweepFace(face, extrusionVector, out extrusion);
      return extrusion;
    }

    private Vector3 GetCentrePoint(IEnumerable<Vertex> vertexList)
    {
      double? Xmax = null;
      double? Xmin = null;
      double? Ymax = null;
      double? Ymin = null;
      double? Zmax = null;
      double? Zmin = null;
      foreach (Vertex vertex in vertexList)
      {
        if (Xmax == null || vertex.Position.X > Xmax)
        {
          Xmax = vertex.Position.X;
        }
        if (Xmin == null || vertex.Position.X < Xmin)
        {
          Xmin = vertex.Position.X;
        }
        if (Ymax == null || vertex.Position.Y > Ymax)
        {
          Ymax = vertex.Position.Y;
        }
        if (Ymin == null || vertex.Position.Y < Ymin)
        {
          Ymin = vertex.Position.Y;
        }
        if (Zmax == null || vertex.Position.Z > Zmax)
        {
          Zmax = vertex.Position.Z;
        }
        if (Zmin == null || vertex.Position.Z < Zmin)
        {
          Zmin = vertex.Position.Z;
        }
      }

      double X = (Xmax.Value + Xmin.Value) / 2;
      double Y = (Ymax.Value + Ymin.Value) / 2;
      double Z = (Zmax.Value + Zmin.Value) / 2;
      return new Vector3(X, Y, Z);
    }
    
    /// <summary>
    /// Builds a closed faceted solid for each field location: a ring of the given points, a second
    /// ring offset by ThicknessVector × Thickness, quads joining the rings, and the two rings as
    /// end faces. All locations share one vertex list.
    /// </summary>
    private BrepSolid CreateFieldedPlateSolid(MBS.Plate plate)
    {
      List<Vector3> censoredPoints = new List<Vector3>();
      List<List<int>> polygonsOfLotsOfPoints = new List<List<int>>();
      foreach (MBS.FieldLocation tiiMyPoints in plate.FieldGeometry.FieldLocations.Values)
      {
        // NumberOfPoints must equal the number of points actually read for the location; otherwise
        // the index arithmetic below points at the wrong vertices.
        int numPoints = tiiMyPoints.NumberOfPoints;
        // This location's points start after those of the earlier locations.
        int first = censoredPoints.Count;
        foreach (KeyValuePair<short, MBS.Point> kvp in tiiMyPoints.Points)
        {
          Vector3 vectorPoint = kvp.Value.AsVector3();
          censoredPoints.Add(vectorPoint);
        }
        Vector3 thicknessVectorDirection = (plate.ThicknessVector.AsVector3() * plate.Thickness);
        foreach (KeyValuePair<short, MBS.Point> kvp in tiiMyPoints.Points)
        {
          Vector3 vectorPoint = kvp.Value.AsVector3();
          censoredPoints.Add(vectorPoint + thicknessVectorDirection);
        }

        List<int> top = new List<int>();
        List<int> bottom = new List<int>();
        // With 4 points and first 0 the side quads are [0,4,5,1], [1,5,6,2], [2,6,7,3] and,
        // wrapping round, [3,7,4,0]. "top" is [0,1,2,3] and "bottom" is [4,5,6,7].
        for (int i = 0; i < numPoints; i++)
        {
          List<int> direction = new List<int>();
          if (i != numPoints - 1)
          {
            direction.Add(first + i);
            direction.Add(first + i + numPoints);
            direction.Add(first + i + numPoints + 1);
            direction.Add(first + i + 1);
          }
          else
          {
            direction.Add(first + i);
            direction.Add(first + i + numPoints);
            direction.Add(first + i + 1);
            direction.Add(first);
          }
          polygonsOfLotsOfPoints.Add(direction);
          top.Add(first + i);
          bottom.Add(first + i + numPoints);
        }
        polygonsOfLotsOfPoints.Add(top);
        polygonsOfLotsOfPoints.Add(bottom);
      }

      FacetedSolid samich = new FacetedSolid(censoredPoints, polygonsOfLotsOfPoints);
      // Stitching joins the separate polygons along shared vertices into a boundary-representation
      // solid.
      return samich.ConvertToBrepSolid(FacetedSolid.StitchAction.PerformStitching);
    }

    private Entity CreateWeldEntity(MBS.Weld weld)
    {
      Body body = new Body(mModel);
      Entity entity = new Entity(mModel, body, Matrix4.Identity);

      entity.SetAttribute(" ID ", weld.WeldID);
      entity.SetAttribute("BodyType", Body.BodyType.Weld);
      entity.SetAttribute("Weld Table ID", weld.WeldTableID);
      entity.SetAttribute("Plate1", weld.Plate1);
      entity.SetAttribute("Plate2", weld.Plate2);

      this.mModel.AddEntity(entity);
      return entity;
    }
    private FacetedSolid CreateWeldSolid(MBS.Weld weld)
    {
      List<Vector3> points = new List<Vector3>();
      List<List<int>> polygons = new List<List<int>>();

      FacetedSolid ret = new FacetedSolid(points, polygons);
      return ret;
    }

    /// <summary>
    /// Draws each file grid as a line on the first model, spanning the bounding box of all models
    /// plus a 10% margin on each side.
    /// </summary>
    private void CreateGridLines()
    {
      // Find Bounding Box of all models
      Box bb = new Box();

      foreach (StruWalkerModel model in mDocument.Models)
      {
        bb.Expand(model.BoundingBox);
      }

      // If no model has geometry, the box stays undefined, no grid lines are added and the grid
      // display flag is left alone.
      if (!bb.IsDefined)
      {
        return;
      }

      // The margin is 10% of the box size: an X range of 0 to 100 becomes -10 to 110.
      double yMin = bb.MinPoint.Y - (bb.Size.Y * 0.1);
      double yMax = bb.MaxPoint.Y + (bb.Size.Y * 0.1);
      double xMin = bb.MinPoint.X - (bb.Size.X * 0.1);
      double xMax = bb.MaxPoint.X + (bb.Size.X * 0.1);

      foreach (MBS.Grid grid in mXGrids)
      {
        // An X grid is a line at x = Locate, running across the padded Y range at z = 0.
        mDocument.Models[0].Grid.AddGridLine(grid.Name, new Vector3(grid.Locate, yMin, 0), new Vector3(grid.Locate, yMax, 0));
      }
      
      foreach (MBS.Grid grid in mYGrids)
      {
        // A Y grid is a line at y = Locate, running across the padded X range at z = 0.
        mDocument.Models[0].Grid.AddGridLine(grid.Name, new Vector3(xMin, grid.Locate, 0), new Vector3(xMax, grid.Locate, 0));
      }

      mDocument.DisplayGrid = true;
    }

    private bool CheckPartName(string partname)
    {
      int findSomething = 0;
      foreach (char rabbit in partname)
      {
        if (rabbit == '-')
        {
          findSomething++;
        }
      }

      return partname.Length == findSomething;
    }

    /// <summary>
    /// Casts a ray from the start position along the direction and returns the smallest
    /// non-negative hit distance over all planar faces, or null if nothing is hit. For hits at 5,
    /// -2 and 3 the result is 3, and the matching face is returned too.
    /// </summary>
    private double? FindDistanceToNearestPlane(BrepSolid solid, Vector3 startPosition, Vector3 direction, out Face returnFace)
    {
      Ray ray = new Ray(startPosition, direction);
      double result;
      double? inetDistanceToNearestPlane = null;
      returnFace = null;

      foreach (Face face in solid.FaceList)
      {
        // Faces whose surface is not a Plane are ignored.
        if (face.Surface is Plane)
        {
          Vector3 origin = Vector3.Zero;
          Plane faceSurface = (Plane)face.Surface;
          if (faceSurface.GetIntersection(ray, out origin, out result))
          {
            // The first non-negative hit sets the value, and later hits replace it only when
            // closer. A hit at distance 0, where the start already lies on the plane, counts and
            // leaves the point unmoved.
            if (result >= 0.0 && !inetDistanceToNearestPlane.HasValue)
            {
              inetDistanceToNearestPlane = result;
              returnFace = face;
            }
            else if (result >= 0.0 && result < (double)inetDistanceToNearestPlane)
            {
              // We have possibly found a closer intersection plane, record it in case this is the right intersection!
              inetDistanceToNearestPlane = result;
              returnFace = face;
            }
          }
        }
      }

      return inetDistanceToNearestPlane;
    }

    #endregion
  }
}
