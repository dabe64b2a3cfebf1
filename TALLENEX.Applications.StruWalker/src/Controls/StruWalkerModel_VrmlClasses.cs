/*
 * Holds the parsed VRML tree. A VrmlNode has a type, an optional DEF name and a list of
 * VrmlElement field/value pairs. Each VrmlFieldValue keeps one untyped object, which its typed
 * properties cast or convert on read. The parser stores numbers as List<int> or List<float>, plus
 * strings, string lists, bools, null, nodes and node lists. Asking for a kind that does not match
 * the stored object throws, for example InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry;
using System.Drawing;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public class VrmlNode
    {
        public string NodeName
        {
            get { return mNodeName; }
            set { mNodeName = value; }
        }
        public string NodeType
        {
            get { return mNodeType; }
            set { mNodeType = value; }
        }
        public List<VrmlElement> Elements
        {
            get { return mElements; }
            set { mElements = value; }
        }

        string mNodeName = string.Empty;
        string mNodeType = string.Empty;
        List<VrmlElement> mElements = new List<VrmlElement>();

        /// <summary>
        /// SingleOrDefault returns null when no element has the field id and throws
        /// InvalidOperationException when more than one does.
        /// </summary>
        public VrmlElement GetElement( string fieldId )
        {
            return mElements.SingleOrDefault( x => x.FieldId == fieldId );
        }

        /// <summary>
        /// Returns null if the field is absent. A field holding a list or another kind throws on
        /// the cast, and an IS element, whose FieldValue is null, throws NullReferenceException.
        /// </summary>
        public VrmlNode GetChildNode( string fieldId )
        {
            VrmlElement element = mElements.SingleOrDefault( x => x.FieldId == fieldId );

            if ( element != null )
            {
                return element.FieldValue.NodeValue;
            }

            return null;
        }

        /// <summary>
        /// A field holding a single node comes back as a new one-item list, so single-node and
        /// node-list fields can be read alike.
        /// </summary>
        public List<VrmlNode> GetChildNodeList( string fieldId )
        {
            VrmlElement element = mElements.SingleOrDefault( x => x.FieldId == fieldId );

            if ( element != null )
            {
                return element.FieldValue.NodeListValue;
            }

            return null;
        }
    }

    public class VrmlElement
    {
        string mFieldId = string.Empty;
        VrmlFieldValue mFieldValue;

        public string FieldId
        {
            get { return mFieldId; }
            set { mFieldId = value; }
        }
        public VrmlFieldValue FieldValue
        {
            get { return mFieldValue; }
            set { mFieldValue = value; }
        }
    }

    public class VrmlFieldValue
    {
        object mValue;

        /// <summary>
        /// Write-only; the parser uses it to fill a value created empty. Reading goes through the
        /// typed properties.
        /// </summary>
        public object Value
        {
            set { mValue = value; }
        }

        public List<int> IntListValue
        {
            get
            {
                return ( List<int> )mValue;
            }
        }
        /// <summary>
        /// A stored float list is returned as the same instance, so changes to it change the stored
        /// value; a stored int list is converted into a new list.
        /// </summary>
        public List<float> FloatListValue
        {
            get
            {
                if ( mValue is List<float> )
                {
                    return ( List<float> )mValue;
                }
                else if ( mValue is List<int> )
                {
                    return ( ( List<int> )mValue ).Select( x => ( float )x ).ToList();
                }

                throw new InvalidCastException();
            }
        }
        /// <summary>
        /// Always builds a new list from stored ints or floats; any other content throws
        /// InvalidCastException.
        /// </summary>
        public List<double> DoubleListValue
        {
            get
            {
                if ( mValue is List<float> )
                {
                    return ( ( List<float> )mValue ).Select( x => ( double )x ).ToList();
                }
                else if ( mValue is List<int> )
                {
                    return ( ( List<int> )mValue ).Select( x => ( double )x ).ToList();
                }

                throw new InvalidCastException();
            }
        }
        public List<VrmlNode> NodeListValue
        {
            get
            {
                if ( mValue is List<VrmlNode> )
                {
                    return ( List<VrmlNode> )mValue;
                }
                else if ( mValue is VrmlNode )
                {
                    return new List<VrmlNode> { ( VrmlNode )mValue };
                }

                throw new InvalidCastException();
            }
        }
        /// <summary>
        /// Groups the numbers in pairs: [1, 2, 3, 4] gives (1, 2) and (3, 4). An odd count throws
        /// ArgumentOutOfRangeException when the last pair is read.
        /// </summary>
        public List<Vector2> Vector2ListValue
        {
            get
            {
                List<double> doubleValues = DoubleListValue;
                List<Vector2> vectors = new List<Vector2>( doubleValues.Count / 2 );

                for ( int i = 0; i < doubleValues.Count; i += 2 )
                {
                    vectors.Add( new Vector2( doubleValues[i], doubleValues[i + 1] ) );
                }

                return vectors;
            }
        }
        /// <summary>
        /// Groups the numbers in threes: nine numbers give three vectors, and a count not divisible
        /// by three throws on the last group.
        /// </summary>
        public List<Vector3> Vector3ListValue
        {
            get
            {
                List<double> doubleValues = DoubleListValue;
                List<Vector3> vectors = new List<Vector3>( doubleValues.Count / 3 );

                for ( int i = 0; i < doubleValues.Count; i += 3 )
                {
                    vectors.Add( new Vector3( doubleValues[i], doubleValues[i + 1], doubleValues[i + 2] ) );
                }

                return vectors;
            }
        }
        public List<Vector4> Vector4ListValue
        {
            get
            {
                List<double> doubleValues = DoubleListValue;
                List<Vector4> vectors = new List<Vector4>( doubleValues.Count / 4 );

                for ( int i = 0; i < doubleValues.Count; i += 4 )
                {
                    vectors.Add( new Vector4( doubleValues[i], doubleValues[i + 1], doubleValues[i + 2], doubleValues[i + 3] ) );
                }

                return vectors;
            }
        }
        public VrmlNode NodeValue
        {
            get
            {
                return ( VrmlNode )mValue;
            }
        }
        public string StringValue
        {
            get
            {
                return ( string )mValue;
            }
        }
        public List<string> StringListValue
        {
            get
            {
                return ( List<string> )mValue;
            }
        }
        /// <summary>
        /// Convert.ToBoolean returns false for a stored null.
        /// </summary>
        public bool BoolValue
        {
            get
            {
                return System.Convert.ToBoolean( mValue );
            }
        }
        /// <summary>
        /// Works for int and float lists but needs exactly one number; otherwise Single throws
        /// InvalidOperationException.
        /// </summary>
        public float FloatValue
        {
            get
            {
                return FloatListValue.Single();
            }
        }
        /// <summary>
        /// Accepts only an int list with exactly one element; a float list throws
        /// InvalidCastException.
        /// </summary>
        public int IntValue
        {
            get
            {
                return ( ( List<int> )mValue ).Single();
            }
        }
        public Vector2 Vector2Value
        {
            get
            {
                return new Vector2( DoubleListValue.ToArray() );
            }
        }
        public Vector3 Vector3Value
        {
            get
            {
                return new Vector3( DoubleListValue.ToArray() );
            }
        }

        public Vector4 Vector4Value
        {
            get
            {
                return new Vector4( DoubleListValue.ToArray() );
            }
        }
        /// <summary>
        /// Scales components from 0–1 to 0–255 by truncation: 0.5 * 255 = 127.5 becomes 127. Alpha
        /// is 255.
        /// </summary>
        public Color ColorValue
        {
            get
            {
                Vector3 vector = Vector3Value;
                return Color.FromArgb( ( byte )( vector.X * 255 ), ( byte )( vector.Y * 255 ), ( byte )( vector.Z * 255 ) );
            }
        }

        public VrmlFieldValue() { }
        public VrmlFieldValue( object value ) 
        {
            mValue = value;
        }
    }
}
