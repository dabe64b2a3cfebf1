using System.Collections.Generic;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls.MBS
{
  // The records of an MBS XML export, as MbsXmlImport reads them. They are value types: a record is
  // filled in a local copy and then stored, and the lists and dictionaries it holds are shared by
  // every copy. Ids are the file's own numbers; lengths are in the file's units.

  /// <summary>
  /// A point, or a direction, in the file's units.
  /// </summary>
  public struct Point
  {
    public double X;
    public double Y;
    public double Z;

    public Vector3 AsVector3()
    {
      return new Vector3(this.X, this.Y, this.Z);
    }
  }

  /// <summary>
  /// A grid line at a distance (Locate) along the X or Y axis.
  /// </summary>
  public struct Grid
  {
    public short GridID;
    public string Name;
    public double Locate;
  }

  /// <summary>
  /// A section outline, with the insertion points that place it on a plate segment.
  /// </summary>
  public struct Profile
  {
    public short ProfileID;
    public string Name;
    public short NumberOfPoints;
    public Dictionary<short, Point> Points;
    public Dictionary<short, Point> InsertionPoints;
  }

  public struct WeldTableEntry
  {
    public short WeldTableEntryID;
    public string Name;
    public float Size;
    public string Type;
  }

  public struct Building
  {
    public short BuildingID;
    public string Name;
    public List<FramingSystem> FramingSystems;
  }

  public struct FramingSystem
  {
    public short FramingSystemID;
    public string Name;
    public string Kind;
    public short NumberOfPieces;
    public List<Piece> Pieces;
  }

  /// <summary>
  /// A shipping piece: a mark made of plates. Color names an entry of the file's colour table.
  /// </summary>
  public struct Piece
  {
    public short PieceID;
    public string Mark;
    public string Kind;
    public string Color;
    public string Type;
    public short NumberOfPlates;
    public List<Plate> Plates;
  }

  public struct Plate
  {
    public short PlateID;
    public string Partname;
    public string Mark;
    public string Kind;
    /// <summary>The name of a profile, for plates built from a section; empty for flat plates.</summary>
    public string Profile;
    public double SteelYield;
    public double Width;
    public double Length;
    public double Length2;
    public double Thickness;
    public string StockClass;
    public short StartSlotID;
    public short EndSlotID;
    public Debug Debug;
    public Point ThicknessVector;
    public short NumberOfPoints;
    public Dictionary<short, Point> Points;
    public FieldGeometry FieldGeometry;
    public short NumberOfHoles;
    public List<Hole> Holes;
    public short NumberOfPlatemarks;
    public List<Platemarks> Platemarks;
    public short NumberOfWelds;
    public List<Weld> Welds;
    public short NumberOfCuts;
    public List<Cut> Cuts;
    public short NumberOfSegments;
    public List<Segment> Segments;
    public Dictionary<string, string> UserAttributes;
  }

  /// <summary>
  /// Where the plate came from in the program that wrote the file.
  /// </summary>
  public struct Debug
  {
    public short FileID;
    public string Filename;
    public short UniqueID;
  }

  /// <summary>
  /// Field (site) outlines of a plate; a plate with any is built from them.
  /// </summary>
  public struct FieldGeometry
  {
    public short NumberOfFieldLocations;
    public Dictionary<short, FieldLocation> FieldLocations;
  }

  public struct FieldLocation
  {
    public short FieldLocationID;
    public short NumberOfPoints;
    public Dictionary<short, Point> Points;
  }

  /// <summary>
  /// A stretch of a plate; ProfileStart and ProfileEnd are the end cut angles of a profiled segment.
  /// </summary>
  public struct Segment
  {
    public short SegmentID;
    public short NumberOfPoints;
    public double ProfileStart;
    public double ProfileEnd;
    public Dictionary<short, Point> Points;
  }

  /// <summary>
  /// A hole or slot from Point1 towards Point2, drilled along DrillVector.
  /// </summary>
  public struct Hole
  {
    public short HoleID;
    public string Type;
    public string Purpose;
    public int BoltingID;
    public KeyValuePair<short, Point> Point1;
    public KeyValuePair<short, Point> Point2;
    public double Diameter;
    public Point DrillVector;
    public Bolt Bolt;
  }

  /// <summary>
  /// A bolt through holes listed by id; a length of 0 means no bolt.
  /// </summary>
  public struct Bolt
  {
    public string Type;
    public string PartName;
    public double Diameter;
    public double Length;
    public List<int> Holes;
  }

  /// <summary>
  /// A plate mark; the file lists them but nothing of them is kept.
  /// </summary>
  public struct Platemarks
  {
  }

  public struct Weld
  {
    public short WeldID;
    public short WeldTableID;
    public KeyValuePair<short, Point> Point1;
    public KeyValuePair<short, Point> Point2;
    public short Plate1;
    public short Plate2;
  }

  public struct Cut
  {
    public short CutID;
    public string Kind;
    public short NumberOfPoints;
    public Dictionary<short, Point> Points;
  }
}
