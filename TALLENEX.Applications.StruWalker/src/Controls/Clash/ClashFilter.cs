/*
 * Holds one filter condition made of a model source, an attribute key, a value type, a comparison
 * operator and a value, and writes it to or reads it from a binary stream in a fixed field order.
 * Serialize and Deserialize must stay in step: each handles source, key, type and operator, then a
 * value whose encoding is chosen by the attribute type. The identifier and lock flag are not part
 * of that stream. Clone copies every field, so a clone keeps the same identifier.
 */
using System;
using System.IO;
using Body = TALLENEX.Applications.StruWalker.Controls.Body;

namespace TALLENEX.Applications.StruWalker.Controls.Clash
{
    public class ClashFilter : ICloneable
    {
        /// <summary>
        /// Serialize stores members as their int values, so renumbering them changes how previously
        /// written streams are read back.
        /// </summary>
        public enum FilterOperator
        {
            Equals = 0,
            LessThan = 1,
            GreaterThan = 2,
            StartsWith = 3,
            EndsWith = 4,
            Contains = 5
        }

        /// <summary>
        /// Chooses how FilterValue is encoded in the stream; like FilterOperator, its int values
        /// are what get stored.
        /// </summary>
        public enum SimpleType
        {
            String = 0,
            Integer = 1,
            Boolean = 2,
            Double = 3,
            Enumeration = 4
        }

        private FilterOperator mOperator;
        private StruWalkerModel.ModelSource mModelSource = StruWalkerModel.ModelSource.StruCadBswx;
        /// <summary>
        /// A boxed value whose runtime type must match mAttributeType (bool, string, double, int or
        /// Body.BodyType) for Serialize to unbox it.
        /// </summary>
        private object mValue;
        private String mAttributeKey = String.Empty;
        private SimpleType mAttributeType;
        /// <summary>
        /// Each new instance gets a fresh GUID string; Deserialize leaves it as it is because the
        /// stream carries no identifier.
        /// </summary>
        private String mIdentifier = Guid.NewGuid().ToString();
        [NonSerialized]
        private bool mLocked;

        public ClashFilter()
        {
        }

        public ClashFilter(StruWalkerModel.ModelSource source, String attributeKey, SimpleType attributeType, FilterOperator filterOperator, object filterValue)
        {
            mModelSource = source;
            mAttributeKey = attributeKey;
            mAttributeType = attributeType;
            mOperator = filterOperator;
            mValue = filterValue;
        }

        /// <summary>
        /// Copy constructor used by Clone; it also copies the identifier and lock flag, which
        /// Deserialize never sets.
        /// </summary>
        private ClashFilter(ClashFilter right)
        {
            mModelSource = right.Source;
            mAttributeKey = right.AttributeKey;
            mAttributeType = right.AttributeType;
            mIdentifier = right.Identifier;
            mOperator = right.Operator;
            mValue = right.FilterValue;
            mLocked = right.Locked;
        }

        #region "Properties"

        public FilterOperator Operator
        {
            get { return mOperator; }
            set { mOperator = value; }
        }

        public StruWalkerModel.ModelSource Source
        {
            get { return mModelSource; }
            set { mModelSource = value; }
        }

        public object FilterValue
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public String AttributeKey
        {
            get { return mAttributeKey; }
            set { mAttributeKey = value; }
        }

        public SimpleType AttributeType
        {
            get { return mAttributeType; }
            set { mAttributeType = value; }
        }

        public String Identifier
        {
            get { return mIdentifier; }
            set { mIdentifier = value; }
        }

        public bool Locked
        {
            get { return mLocked; }
            set { mLocked = value; }
        }

        #endregion

        /// <summary>
        /// Maps an operator to its caption from StruCadSystemStrings; a value outside the six
        /// members matches no case and yields an empty string.
        /// </summary>
        public static String GetOperatorString(FilterOperator filterOperator)
        {
            String operatorString = String.Empty;

            switch (filterOperator)
            {
                case FilterOperator.Equals:
                    operatorString = TALLENEX.Shared.StruCad.StruCadSystemStrings.EqualToCaption;
                    break;
                case FilterOperator.GreaterThan:
                    operatorString = TALLENEX.Shared.StruCad.StruCadSystemStrings.GreaterThanCaption;
                    break;
                case FilterOperator.LessThan:
                    operatorString = TALLENEX.Shared.StruCad.StruCadSystemStrings.LessThanCaption;
                    break;
                case FilterOperator.Contains:
                    operatorString = TALLENEX.Shared.StruCad.StruCadSystemStrings.ContainsCaption;
                    break;
                case FilterOperator.StartsWith:
                    operatorString = TALLENEX.Shared.StruCad.StruCadSystemStrings.StartsWithCaption;
                    break;
                case FilterOperator.EndsWith:
                    operatorString = TALLENEX.Shared.StruCad.StruCadSystemStrings.EndsWithCaption;
                    break;
            }

            return operatorString;
        }

        /// <summary>
        /// Returns false only when writer is null; otherwise it writes the four header fields and
        /// the value, then returns true.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            if (writer != null)
            {
                writer.Write((int)mModelSource);
                writer.Write(mAttributeKey);
                writer.Write((int)mAttributeType);
                writer.Write((int)mOperator);

                // The branch order mirrors Deserialize; if FilterValue's runtime type differs from
                // the one named here, the unboxing cast throws InvalidCastException.
                if (mAttributeType == SimpleType.Boolean)
                {
                    writer.Write((bool)mValue);
                }
                else if (mAttributeType == SimpleType.String)
                {
                    writer.Write((String)mValue);
                }
                else if (mAttributeType == SimpleType.Double)
                {
                    writer.Write((double)mValue);
                }
                else if (mAttributeType == SimpleType.Integer)
                {
                    writer.Write((int)mValue);
                }
                else if (mAttributeType == SimpleType.Enumeration)
                {
                    // The BodyType is narrowed to a byte and then widened to int, so it takes four
                    // bytes; a member with value 3, for example, is written as Int32 3.
                    int intBodyType = (byte)((Body.BodyType)mValue);
                    writer.Write(intBodyType);
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads in the same order Serialize wrote; the attribute type must be read before the
        /// value, because it decides which read follows.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            mModelSource = (StruWalkerModel.ModelSource)reader.ReadInt32();
            mAttributeKey = reader.ReadString();
            mAttributeType = (SimpleType)reader.ReadInt32();
            mOperator = (FilterOperator)reader.ReadInt32();

            if (mAttributeType == SimpleType.Boolean)
            {
                mValue = reader.ReadBoolean();
            }
            else if (mAttributeType == SimpleType.Double)
            {
                mValue = reader.ReadDouble();
            }
            else if (mAttributeType == SimpleType.String)
            {
                mValue = reader.ReadString();
            }
            else if (mAttributeType == SimpleType.Integer)
            {
                mValue = reader.ReadInt32();
            }
            else if (mAttributeType == SimpleType.Enumeration)
            {
                // Reads an Int32, keeps its low byte and converts that back to BodyType, reversing
                // the byte narrowing in Serialize.
                mValue = (Body.BodyType)((byte)reader.ReadInt32());
            }
        }

        public object Clone()
        {
            return new ClashFilter(this);
        }
    }
}
