/*
 * Holds one clash found between two model entities, with its status, type, assignee, notes,
 * visibility, location and viewpoint, plus display text for each. It is written to and read from a
 * binary stream field by field. Each entity is stored as its index in its parent model plus that
 * model's identifier, so reading needs a lookup of the current models in the same entity order.
 * Drawing places an icon and a note box at the location, coloured per status by the parent job,
 * and two helpers return the screen rectangles of the icon and the text. ClashSelection is a
 * named, cloneable set of entity indexes in one model, with an optional image, stored the same
 * way.
 */
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;
using System.Collections.Generic;
using System;
using System.Drawing;
using System.IO;
using System.Linq;

namespace TALLENEX.Applications.StruWalker.Controls.Clash
{
    [Serializable]
    public class ClashResult
    {
        #region Clash/Result Icon

        /// <summary>
        /// The icon is a 22-pixel square; Draw and both rectangle helpers use this size and the
        /// origin below.
        /// </summary>
        internal const int ClashIconSize = 22;
        internal const Render.IconOrigin ClashIconOrigin = Render.IconOrigin.BottomLeft;

        #endregion

        #region Enumerations

        public enum ResultType
        {
            NoResult,
            Overlap,
            MinimumDistance,
            OverlapWithErrors,
            MinimumDistanceWithErrors
        }

        public enum ResultStatus
        {
            NotReviewed,
            Reviewed,
            NoAction,
            Logged,
            Resolved,
            Critical
        }

        #endregion

        #region Data members

        /// <summary>
        /// Every new instance gets a fresh GUID, which Deserialize overwrites with the stored one.
        /// </summary>
        string mIdentifier = Guid.NewGuid().ToString();

        int mReference;

        Entity mObjectA;

        Entity mObjectB;

        string mViewPoint;

        bool mbVisible = true;

        /// <summary>
        /// Excluded from serialization, so Deserialize sets it from its parent argument.
        /// ParentJobText, LocationText and Draw need it to be non-null.
        /// </summary>
        [NonSerialized]
        ClashJob mParentJob;

        ResultType mType;

        ResultStatus mStatus;

        string mAssignedTo = string.Empty;

        string mNotes = string.Empty;

        Vector3 mLocation = Vector3.Zero;

        /// <summary>
        /// Selection is runtime state only and is not written by Serialize.
        /// </summary>
        [NonSerialized]
        bool mSelected;

        #endregion

        #region Constructors/Destructor/Clone

        public ClashResult(ClashJob parentJob)
        {
            mParentJob = parentJob;
        }

        #endregion

        #region Public Properties

        public string Identifier
        {
            get { return mIdentifier; }
            set { mIdentifier = value; }
        }

        public int Reference
        {
            get { return mReference; }
            set { mReference = value; }
        }

        public string ReferenceText
        {
            // The job name followed directly by the number, with no separator; for example, name
            // "Job" and reference 7 give "Job7".
            get { return ParentJobText + mReference; }
        }

        public Entity ObjectA
        {
            get { return mObjectA; }
            set { mObjectA = value; }
        }

        public Entity ObjectB
        {
            get { return mObjectB; }
            set { mObjectB = value; }
        }

        public string ObjectAText
        {
            get { return ClashBusinessLogic.FindEntityLabelText(mObjectA); }
        }

        public string ObjectBText
        {
            get { return ClashBusinessLogic.FindEntityLabelText(mObjectB); }
        }

        public ResultStatus Status
        {
            get { return mStatus; }
            set { mStatus = value; }
        }

        public string StatusText
        {
            get { return ClashBusinessLogic.FindResultStatusText(mStatus); }
            set
            {
                // Text that matches none of the captions leaves the status unchanged.
                if (value == StruCadSystemStrings.NotReviewedCaption)
                    mStatus = ResultStatus.NotReviewed;
                else if (value == StruCadSystemStrings.ReviewedCaption)
                    mStatus = ResultStatus.Reviewed;
                else if (value == StruCadSystemStrings.NoActionCaption)
                    mStatus = ResultStatus.NoAction;
                else if (value == StruCadSystemStrings.ResolvedCaption)
                    mStatus = ResultStatus.Resolved;
                else if (value == StruCadSystemStrings.LoggedCaption)
                    mStatus = ResultStatus.Logged;
                else if (value == StruCadSystemStrings.CriticalCaption)
                    mStatus = ResultStatus.Critical;
            }
        }

        public ResultType Type
        {
            get { return mType; }
            set { mType = value; }
        }

        public string TypeText
        {
            get
            {
                switch (mType)
                {
                    case ResultType.Overlap:
                        return StruCadSystemStrings.ClashCaption;
                    case ResultType.MinimumDistance:
                        return StruCadSystemStrings.MinimumDistanceCaption;
                    case ResultType.OverlapWithErrors:
                        return StruCadSystemStrings.ClashWithErrorsCaption;
                    case ResultType.MinimumDistanceWithErrors:
                        return StruCadSystemStrings.MinimumDistanceWithErrorsCaption;
                    // NoResult and any value outside the enum both show the unknown caption.
                    case ResultType.NoResult:
                    default:
                        return StruCadSystemStrings.UnknownCaption;
                }
            }
        }

        public string Notes
        {
            get { return mNotes; }
            set { mNotes = value; }
        }

        public string AssignedTo
        {
            get { return mAssignedTo; }
            set { mAssignedTo = value; }
        }

        public ClashJob ParentJob
        {
            get { return mParentJob; }
            set { mParentJob = value; }
        }

        public string ParentJobText
        {
            get { return mParentJob.Name; }
        }

        public bool Visible
        {
            get { return mbVisible; }
            set { mbVisible = value; }
        }

        public string VisibleText
        {
            get
            {
                return !mbVisible ? StruCadSystemStrings.NoCaption : StruCadSystemStrings.YesCaption;
            }
            set
            {
                // Any text other than the Yes caption, including an empty string, makes the result
                // hidden.
                mbVisible = value == StruCadSystemStrings.YesCaption;
            }
        }

        public string ViewpointIdentifier
        {
            get { return mViewPoint; }
            set { mViewPoint = value; }
        }

        public string ViewpointText
        {
            get
            {
                // Shows a fixed caption when a viewpoint is set, not the identifier itself.
                return !string.IsNullOrEmpty(mViewPoint) ? StruCadSystemStrings.ViewPointCaption : string.Empty;
            }
            
        }

        public Vector3 Location
        {
            get { return mLocation; }
            set { mLocation = value; }
        }

        public string LocationText
        {
            get
            {
                // Only the two overlap types have location text; each coordinate is formatted as a
                // Length in the parent job's overlap units, and every other type gives an empty
                // string.
                return mType == ResultType.Overlap || mType == ResultType.OverlapWithErrors ? ((Length)mLocation.X).ToString(mParentJob.OverlapUnits, 16) + ", " + ((Length)mLocation.Y).ToString(mParentJob.OverlapUnits, 16) + ", " + ((Length)mLocation.Z).ToString(mParentJob.OverlapUnits, 16) : string.Empty;
            }
        }

        public bool Selected
        {
            get { return mSelected; }
            set { mSelected = value; }
        }

        #endregion

        #region Presentation

        /// <summary>
        /// The write order must match Deserialize exactly. A null viewpoint is written as an empty
        /// string, so it reads back as empty rather than null. Each entity is written as a presence
        /// flag and then, when present, its index in its model's Entities and that model's
        /// identifier.
        /// </summary>
        internal void Serialize(BinaryWriter writer)
        {
            writer.Write(mIdentifier);
            writer.Write(mReference);
            writer.Write(mAssignedTo);
            writer.Write(mNotes);
            writer.Write((int)mStatus);
            writer.Write((int)mType);
            writer.Write(mbVisible);
            writer.Write(mViewPoint == null ? string.Empty : mViewPoint);

            writer.Write(mObjectA != null);
            if (mObjectA != null)
            {
                writer.Write(mObjectA.ParentModel.Entities.IndexOf(mObjectA));
                writer.Write(mObjectA.ParentModel.Identifier);
            }


            writer.Write(mObjectB != null);
            if (mObjectB != null)
            {
                writer.Write(mObjectB.ParentModel.Entities.IndexOf(mObjectB));
                writer.Write(mObjectB.ParentModel.Identifier);
            }

            Vector3SerialisationHelper.WriteDouble(writer, mLocation);

        }

        /// <summary>
        /// Reads fields in the order Serialize wrote them. An entity whose model identifier is
        /// empty or missing from modelLookup stays null, and a found one is looked up by index in
        /// that model's current Entities, so entity order must be the same as when the data was
        /// written.
        /// </summary>
        internal void Deserialize(BinaryReader reader, ClashJob parent, Dictionary<string, StruWalkerModel> modelLookup)
        {
            mIdentifier = reader.ReadString();
            mReference = reader.ReadInt32();
            mAssignedTo = reader.ReadString();
            mNotes = reader.ReadString();
            mStatus = (ResultStatus)reader.ReadInt32();
            mType = (ResultType)reader.ReadInt32();
            mbVisible = reader.ReadBoolean();
            mViewPoint = reader.ReadString();

            mObjectA = null;
            mObjectB = null;

            string mIdA = string.Empty, mIdB = string.Empty;
            int iA = 0, iB = 0;

            if (reader.ReadBoolean())
            {
                iA = reader.ReadInt32();
                mIdA = reader.ReadString();
            }

            if (reader.ReadBoolean())
            {
                iB = reader.ReadInt32();
                mIdB = reader.ReadString();
            }

            // The location is read before the entities are resolved, so the whole record is
            // consumed even when neither model is found.
            mLocation = Vector3SerialisationHelper.ReadVector3Double(reader);

            StruWalkerModel modelA = null, modelB = null;

            if (!string.IsNullOrEmpty(mIdA) && modelLookup.ContainsKey(mIdA))
            {
                modelA = modelLookup[mIdA];
                mObjectA = modelA.Entities[iA];
            }

            if (!string.IsNullOrEmpty(mIdB) && modelLookup.ContainsKey(mIdB))
            {
                modelB = modelLookup[mIdB];
                mObjectB = modelB.Entities[iB];
            }

            mParentJob = parent;
        }

        #endregion

        #region Services

        /// <summary>
        /// Takes the colour for the current status from the parent job and fades it to alpha 128
        /// when other results are selected and this one is not. The text box is black above
        /// brightness 0.5, white below it, and stays mid grey at exactly 0.5. Notes are drawn only
        /// for Overlap and MinimumDistance, not for the error types.
        /// </summary>
        public void Draw(View3DControl view3DControl, Texture clashTexture, float backgroundBrightness, bool drawLabel, bool depthTest, bool resultsSelected)
        {
            Point mIconOffset = GetLabelOffsets(ClashIconSize, ClashIconOrigin);
            Color colour = mParentJob.ClashStatusColours[mStatus];

            if (!mSelected & resultsSelected)
                colour = Color.FromArgb(128, colour);

            Color textBoxColor = Color.FromArgb(128, 128, 128);

            if (backgroundBrightness > 0.5f)
                textBoxColor = Color.Black;
            else if (backgroundBrightness < 0.5f)
                textBoxColor = Color.White;

            string notes = string.Empty;
            if (mType == ResultType.Overlap || mType == ResultType.MinimumDistance)
                notes = mNotes;

            Render.Impl.DrawIconWithTextbox(mLocation, clashTexture, ClashIconOrigin, mIconOffset, notes, drawLabel, colour, Color.FromArgb(192, mParentJob.ClashStatusColours[mStatus]), textBoxColor, depthTest);
        }

        /// <summary>
        /// Projects the location to client coordinates and subtracts the offsets for the icon
        /// origin, giving a 22-by-22 rectangle.
        /// </summary>
        public Rectangle GetClashResultRectangle(View3DControl view3DControl)
        {
            Point iconOffet = Render.GetRectangleOffsets(ClashIconSize, ClashIconOrigin);
            Point clientPosition = view3DControl.GetClientPosition(mLocation);

            return new Rectangle(clientPosition.X - iconOffet.X, clientPosition.Y - iconOffet.Y, ClashIconSize, ClashIconSize);
        }

        /// <summary>
        /// Offsets per origin: Centre gives half the size on both axes, BottomRight gives (size,
        /// -size), TopLeft gives (size, size) and BottomLeft gives (0, size); TopRight and any
        /// other origin give (0, -size). With BottomLeft and size 22 the result is (0, 22).
        /// </summary>
        internal Point GetLabelOffsets(int iconSize, Render.IconOrigin origin)
        {
            int offSetX = 0, offSetY = 0;
            switch (origin)
            {
                case Render.IconOrigin.Centre:
                    offSetX = iconSize / 2;
                    offSetY = iconSize / 2;
                    break;
                case Render.IconOrigin.BottomRight:
                    offSetX = iconSize;
                    offSetY = -iconSize;
                    break;
                case Render.IconOrigin.TopRight:
                default:
                    offSetY = -iconSize;
                    break;
                case Render.IconOrigin.TopLeft:
                    offSetX = iconSize;
                    offSetY = iconSize;
                    break;
                case Render.IconOrigin.BottomLeft:
                    offSetY = iconSize;
                    break;
            }

            return new Point(offSetX, offSetY);
        }

        /// <summary>
        /// Starts at the location, moves right by (offset X + twice the padding) pixels and up by
        /// half the offset Y pixels, turning pixels into world units with the camera's scale at
        /// that point. With the BottomLeft origin, X is 0 and Y is 22, so the text shifts right by
        /// two paddings and up by 11 pixels.
        /// </summary>
        public Rectangle GetClashResultTextRectangle(View3DControl view3DControl)
        {
            Point offset = GetLabelOffsets(ClashIconSize, ClashIconOrigin);

            double scalePerPixel = view3DControl.Camera.GetScalePerPixel(mLocation);

            Vector3 wLoc = mLocation + (offset.X + Render.TextBoxPadding * 2) * scalePerPixel * view3DControl.Camera.Right;
            wLoc += offset.Y / 2 * scalePerPixel * view3DControl.Camera.Up;
            return Render.Impl.GetTextRectangle(wLoc, mNotes, FontManager.HorizontalAlignment.Left, FontManager.VerticalAlignment.Centre);
        }

        #endregion

    }

    [Serializable]
    public class ClashSelection : ICloneable
    {
        #region Members

        readonly List<int> mEntityIndexes = new List<int>();

        string mModelIdentifier = string.Empty;

        string mName = string.Empty;

        Image mImage;

        #endregion

        #region Constructors/Destructor/Clone

        public ClashSelection()
        {
        }

        /// <summary>
        /// Used by Clone; copies the index list into this instance's own list, but the image
        /// reference is shared rather than copied.
        /// </summary>
        ClashSelection(ClashSelection right)
        {
            mEntityIndexes.AddRange(right.EntityIndexes);
            mModelIdentifier = right.ModelIdentifier;
            mName = right.Name;
            mImage = right.SelectionImage;
        }

        #endregion

        #region Public Properties

        public List<int> EntityIndexes
        {
            get { return mEntityIndexes; }
        }

        public string ModelIdentifier
        {
            get { return mModelIdentifier; }
            set { mModelIdentifier = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public Image SelectionImage
        {
            get { return mImage; }
            set { mImage = value; }
        }

        #endregion

        #region Presentation Methods

        /// <summary>
        /// Writes the index count and the indexes, then the model identifier and the name, then an
        /// image flag and, when set, the PNG byte length and bytes.
        /// </summary>
        internal void Serialize(BinaryWriter writer)
        {
            writer.Write(mEntityIndexes.Count);
            mEntityIndexes.ForEach(entityIndex => writer.Write(entityIndex));
            writer.Write(mModelIdentifier);
            writer.Write(mName);

            writer.Write(mImage != null);
            if (mImage != null)
            {
                var ms = new MemoryStream();
                mImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                var imageAsBytes = ms.ToArray();
                writer.Write(imageAsBytes.Count());
                writer.Write(imageAsBytes);
            }
        }

        /// <summary>
        /// Appends to the existing index list without clearing it, so it expects a new instance.
        /// </summary>
        internal void Deserialize(BinaryReader reader)
        {
            var count = reader.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                mEntityIndexes.Add(reader.ReadInt32());
            }
            mModelIdentifier = reader.ReadString();
            mName = reader.ReadString();

            if (reader.ReadBoolean())
            {
                var byteCount = reader.ReadInt32();
                var ms = new MemoryStream(reader.ReadBytes(byteCount));
                try
                {
                    mImage = Image.FromStream(ms);
                }
                catch (ArgumentException)
                {
                    mImage = null;
                }
            }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            return new ClashSelection(this);
        }

        #endregion
    }
}
