using System.Collections.Generic;

namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents a member entity.
    /// </summary>
    public interface IReadOnlyMember : IReadOnlyEntity
    {
        /// <summary>
        /// The member number as shown on the drawings.
        /// </summary>
        int Number { get; }

        /// <summary>
        /// Pointer to member in CADRS.CAD.
        /// </summary>
        int CadPointer { get; }

        /// <summary>
        /// User attributes are in use.
        /// </summary>
        bool UserAttributes { get; }

        /// <summary>
        /// A load exists on this item.
        /// </summary>
        bool Loads { get; }

        /// <summary>
        /// An index into the notes lookup table.
        /// </summary>
        int NotesIndex { get; }

        /// <summary>
        /// The database ID for the notes lookup.
        /// </summary>
        int NotesDatabaseID { get; }

        /// <summary>
        /// The notes text value.
        /// </summary>
        string NotesValue { get; }

        /// <summary>
        /// The member rotation about its long axis.
        /// </summary>
        double Rotation { get; }

        /// <summary>
        /// A number used for the 2D grouping animations.
        /// </summary>
        int Group2D { get; }

        /// <summary>
        /// A number used for the 3D grouping animations.
        /// </summary>
        int Group3D { get; }

        /// <summary>
        /// The wireframe render mode.
        /// </summary>
        Constants.Graphics.WireDisplayMode DisplayMode { get; }

        /// <summary>
        /// An index into the stock size lookup table.
        /// </summary>
        int StockSizeIndex { get; }

        /// <summary>
        /// The database ID for the stock size lookup.
        /// </summary>
        int StockSizeDatabaseID { get; }

        /// <summary>
        /// The stock size text value.
        /// </summary>
        string StockSizeValue { get; }

        /// <summary>
        /// A user colour bucket index.
        /// </summary>
        int MarkCategory { get; }

        /// <summary>
        /// An index into the end type lookup table for the A End.
        /// </summary>
        int EndTypeAIndex { get; }

        /// <summary>
        /// The database ID for the end type lookup for end A.
        /// </summary>
        int EndTypeADatabaseID { get; }

        /// <summary>
        /// The end type text value for the A end.
        /// </summary>
        string EndTypeAValue { get; }

        /// <summary>
        /// An index into the end type lookup table for the B End.
        /// </summary>
        int EndTypeBIndex { get; }

        /// <summary>
        /// The database ID for the end type lookup for end B.
        /// </summary>
        int EndTypeBDatabaseID { get; }

        /// <summary>
        /// The end type text value for the B end.
        /// </summary>
        string EndTypeBValue { get; }

        /// <summary>
        /// An index into the grade lookup table.
        /// </summary>
        int GradeIndex { get; }

        /// <summary>
        /// The database ID for the grade lookup.
        /// </summary>
        int GradeDatabaseID { get; }

        /// <summary>
        /// The grade text value.
        /// </summary>
        string GradeValue { get; }

        /// <summary>
        /// A local axis X offset.
        /// </summary>
        double LocalXOffset { get; }

        /// <summary>
        /// A local axis Y offset.
        /// </summary>
        double LocalYOffset { get; }

        /// <summary>
        /// Top of steel Flag, used in whitebook mode.
        /// </summary>
        bool TopOfSteel { get; }

        /// <summary>
        /// Side of steel Flag, used in whitebook mode.
        /// </summary>
        bool SideOfSteel { get; }

        /// <summary>
        /// An offset in global coordinates for end A when has snapped into a member on load.
        /// </summary>
        double[] GlobalOffsetAEnd { get; }

        /// <summary>
        /// An offset in global coordinates for end B when has snapped into a member on load.
        /// </summary>
        double[] GlobalOffsetBEnd { get; }

        /// <summary>
        /// A dummy item hidden from all users.
        /// </summary>
        bool Dummy { get; }

        /// <summary>
        /// Member is part of a compound item, ie, a twinned angle.
        /// </summary>
        int CompoundID { get; }

        /// <summary>
        /// An index into the connection type lookup table for the A End.
        /// </summary>
        int ConnectAEndIndex { get; }

        /// <summary>
        /// The database ID for the connection type lookup for end A.
        /// </summary>
        int ConnectAEndDatabaseID { get; }

        /// <summary>
        /// The connection type text value for the A end.
        /// </summary>
        string ConnectAEndValue { get; }

        /// <summary>
        /// An index into the connection type lookup table for the B End.
        /// </summary>
        int ConnectBEndIndex { get; }

        /// <summary>
        /// The database ID for the connection type lookup for end B.
        /// </summary>
        int ConnectBEndDatabaseID { get; }

        /// <summary>
        /// The connection type text value for the B end.
        /// </summary>
        string ConnectBEndValue { get; }

        /// <summary>
        /// List of loads for this member.
        /// </summary>
        IList<LoadValue> LoadValues { get; }

        /// <summary>
        /// List of user attributes for this member.
        /// </summary>
        IList<MemberUserValue> UserValues { get; }

        /// <summary>
        /// Issue letter.
        /// </summary>
        int Issue { get; }

        /// <summary>
        /// Gets the user attribute value.
        /// </summary>
        /// <param name="i">The index into the attribute list.</param>
        /// <returns></returns>
        string GetUserAttributeValue(int i);

        /// <summary>
        /// Compares the attributes between this member and another and retuns a flag indicating the differences.
        /// </summary>
        /// <param name="otherMember">The other member.</param>
        /// <returns></returns>
        Constants.ModelManager.ContentItemModified GetContentModified(IReadOnlyMember otherMember);
    }
}
