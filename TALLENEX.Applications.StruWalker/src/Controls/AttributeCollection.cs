/*
 * Stores attribute values keyed by attribute definition and checks each value against the
 * definition's declared type. Writes through Add or the indexer require the value's runtime type
 * to equal that type exactly, while typed reads accept any T the declared type can be assigned to
 * and throw InvalidTypeException otherwise. The comparison helpers instead return false on any
 * mismatch. Serialize and Deserialize write a count, then for each entry its definition's index in
 * the model's definition list and a payload whose encoding is chosen from the definition's type,
 * so both sides need the same definition list in the same order.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// An exception that occurs when getting or setting an attribute's value to the wrong type
    /// </summary>
    public class InvalidTypeException : Exception
    {
        public InvalidTypeException() { }

        public InvalidTypeException(string message) : base(message) { }

        public InvalidTypeException(string message, Exception inner) : base(message, inner) { }
    }

    [Serializable()]
    public partial class AttributeCollection : IDictionary<AttributeDefinition, object>
    {
        /// <summary>
        /// With this comparer, a different definition instance that has the same key, name and type
        /// finds the same entry.
        /// </summary>
        private Dictionary<AttributeDefinition, object> mAttributes = new Dictionary<AttributeDefinition, object>(new AttributeEqualityComparer());

        public AttributeCollection() { }

        /// <summary>
        /// Attempts to retrieve an attribute's value by an attribute definition key
        /// </summary>
        /// <typeparam name="T">The type of the value for the attribute</typeparam>
        /// <param name="key">The key for the attribute</param>
        /// <param name="valueIfNotFound">The value to return if the attribute could not be found</param>
        /// <returns>The attribute's value if it was found, or otherwise valueIfNotFound</returns>
        /// <example>
        /// <code>
        /// Color color = entity.Attributes.TryGetValue(entity.ParentModel.ParentDocument.AttributeDefinitions["Colour"], Color.Black);
        /// </code>
        /// </example>
        /// <exception cref="InvalidTypeException">Throws an exception if the attribute is defined as
        /// one type but the method was called with a different type</exception>
        public T TryGetValue<T>(AttributeDefinition key, T valueIfNotFound)
        {
            // Resolves to the generic out overload below, so type mismatches still throw; only a
            // missing entry or a null key returns valueIfNotFound.
            T value;
            if (this.TryGetValue(key, out value))
                return value;
            else
                return valueIfNotFound;
        }

        /// <summary>
        /// Attempts to retrieve an attribute's value by an attribute definition key
        /// </summary>
        /// <typeparam name="T">The type of the value for the attribute</typeparam>
        /// <param name="key">The key for the attribute</param>
        /// <param name="value">The output value of the attribute</param>
        /// <returns>True if the value was successfully retrieved</returns>
        /// <example>
        /// <code>
        /// Color color;
        /// if (entity.Attributes.TryGetValue&lt;Color&gt;(entity.ParentModel.ParentDocument.AttributeDefinitions["Colour"], out color))
        /// {
        ///     // Color has been successfully found
        /// }
        /// else
        /// {
        ///     // failed to find a color
        /// }
        /// </code>
        /// </example>
        /// <exception cref="InvalidTypeException">Throws an exception if the attribute is defined as
        /// one type but the method was called with a different type</exception>
        public bool TryGetValue<T>(AttributeDefinition key, out T value)
        {
            // A null key skips both type checks and reports not found with default(T).
            if (key != null)
            {
                // The declared type is checked before the lookup. For a string-typed definition, T
                // = object passes, while T = int throws even when no value is stored.
                if (!(typeof(T).IsAssignableFrom(key.DataType)))
                    throw new InvalidTypeException(String.Format("Attribute {0} is defined as type {1} but tried to get a value of type {2}",
                        key.Name, key.DataType, typeof(T)));
                object valueOut;
                if (mAttributes.TryGetValue(key, out valueOut))
                {
                    // A second check on the stored value itself, needed because Deserialize adds
                    // entries without the exact-type check used by Add.
                    if (!(valueOut is T))
                        throw new InvalidTypeException(String.Format("Attribute {0} is defined as type {1} but a value of type {2} was retrieved",
                            key.Name, key.DataType, valueOut.GetType()));
                    value = (T)valueOut;
                    return true;
                }
            }
            value = default(T);
            return false;
        }

        /// <summary>
        /// Determines whether an attribute exists with a specified attribute definition key and a specified string value
        /// </summary>
        /// <param name="key">The attribute definition key to look for</param>
        /// <param name="value">The value to compare</param>
        /// <returns>True if the attribute holds the given string</returns>
        public bool HasStringValue(AttributeDefinition key, string value)
        {
            // Returns false instead of throwing when the key is null, the definition is not
            // string-typed, or nothing is stored; a null value never equals a stored string.
            object valueOut;
            if (key != null && typeof(string).IsAssignableFrom(key.DataType) && mAttributes.TryGetValue(key, out valueOut))
            {
                if (valueOut is string && value == (string)valueOut)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same guards as HasStringValue; String.StartsWith(string) uses a culture-sensitive
        /// comparison and throws ArgumentNullException for a null value.
        /// </summary>
        public bool StartsWithStringValue(AttributeDefinition key, string value)
        {
            object valueOut;
            if (key != null && typeof(string).IsAssignableFrom(key.DataType) && mAttributes.TryGetValue(key, out valueOut))
            {
                if (valueOut is string && ((string)valueOut).StartsWith(value))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// String.EndsWith(string) is culture-sensitive like StartsWith, and a null value throws.
        /// </summary>
        public bool EndsWithStringValue(AttributeDefinition key, string value)
        {
            object valueOut;
            if (key != null && typeof(string).IsAssignableFrom(key.DataType) && mAttributes.TryGetValue(key, out valueOut))
            {
                if (valueOut is string && ((string)valueOut).EndsWith(value))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// String.Contains compares ordinally, and a null value throws ArgumentNullException.
        /// </summary>
        public bool ContainsStringValue(AttributeDefinition key, string value)
        {
            object valueOut;
            if (key != null && typeof(string).IsAssignableFrom(key.DataType) && mAttributes.TryGetValue(key, out valueOut))
            {
                if (valueOut is string && ((string)valueOut).Contains(value))
                    return true;
            }
            return false;
        }

        public bool HasBodyType(AttributeDefinition key, Body.BodyType value)
        {
            object valueOut;
            if (key != null && typeof(Body.BodyType).IsAssignableFrom(key.DataType) && mAttributes.TryGetValue(key, out valueOut))
            {
                if (valueOut is Body.BodyType && value == (Body.BodyType)valueOut)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// object.Equals compares boxed value types by content, so a stored int 3 matches a value
        /// of 3.
        /// </summary>
        public bool HasValue<T>(AttributeDefinition key, T value)
        {
            object valueOut;
            if (key != null && typeof(T).IsAssignableFrom(key.DataType) && mAttributes.TryGetValue(key, out valueOut))
            {
                if (valueOut is T && object.Equals(value, valueOut))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the argument against the stored value, so the result is true when the argument
        /// is larger. With stored 5 and value 7, 7.CompareTo(5) &gt; 0 gives true; with stored 9
        /// and value 7 it gives false.
        /// </summary>
        public bool GreaterThan<T>(AttributeDefinition key, T value) where T : IComparable
        {
            object valueOut;
            if (key != null && typeof(T).IsAssignableFrom(key.DataType) && mAttributes.TryGetValue(key, out valueOut))
            {
                if (valueOut is T && value.CompareTo((T)valueOut) > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The reverse of GreaterThan: true when the argument is smaller, for example stored 5 with
        /// value 3.
        /// </summary>
        public bool LessThan<T>(AttributeDefinition key, T value) where T : IComparable
        {
            object valueOut;
            if (key != null && typeof(T).IsAssignableFrom(key.DataType) && mAttributes.TryGetValue(key, out valueOut))
            {
                if (valueOut is T && value.CompareTo((T)valueOut) < 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Limits the types the formatter may bind while reading one attribute value to the
        /// expected type and types reachable from it.
        /// </summary>
        private sealed class ExpectedTypeBinder : System.Runtime.Serialization.SerializationBinder
        {
            private readonly HashSet<Type> mAllowed = new HashSet<Type>();

            public ExpectedTypeBinder(Type expected)
            {
                AddType(expected);
            }

            /// <summary>
            /// Reduces array, pointer and by-ref types to their element type, then adds the type,
            /// its generic arguments, and the types of every instance field not marked
            /// NonSerialized, walking base types up to object. The Add result doubles as a visited
            /// check, so a type with a field of its own type stops recursing. For an expected type
            /// of Point[], the walk starts at Point.
            /// </summary>
            private void AddType(Type type)
            {
                while (type != null && type.HasElementType)
                    type = type.GetElementType();
                if (type == null || !mAllowed.Add(type))
                    return;
                if (type.IsGenericType)
                    foreach (Type arg in type.GetGenericArguments())
                        AddType(arg);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (System.Reflection.FieldInfo field in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        if (!field.IsNotSerialized)
                            AddType(field.FieldType);
            }

            /// <summary>
            /// Resolves the type named in the stream and checks its element type. Primitives,
            /// string, enums and collected types pass; an unresolved or unlisted type throws
            /// SerializationException, which aborts the whole Deserialize call.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                Type element = type;
                while (element != null && element.HasElementType)
                    element = element.GetElementType();
                // The file also names the expected type, so classes that rebuild themselves from
                // serialization info, which the field walk cannot see into, are refused too.
                if (element == null || !(element.IsPrimitive || element == typeof(string) || element.IsEnum || mAllowed.Contains(element)) ||
                    (!element.IsValueType && typeof(System.Runtime.Serialization.ISerializable).IsAssignableFrom(element)))
                    throw new System.Runtime.Serialization.SerializationException("Unexpected type in attribute data: " + typeName);
                return type;
            }
        }

        /// <summary>
        /// Entries follow one another with no length prefix, so each payload must consume exactly
        /// what Serialize wrote. A payload is a bool, a length-prefixed string, a double converted
        /// to Length, raw Marshal.SizeOf bytes for enums and sequential-layout types, or otherwise
        /// an object read by the formatter straight from the base stream.
        /// </summary>
        internal void Deserialize(BinaryReader reader, StruWalkerModel model)
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            int numberOfAttributes = reader.ReadInt16();
            for (int i = 0; i < numberOfAttributes; i++)
            {
                int attributeIndex = reader.ReadInt16();
                // The index must be valid in the model's definition list, which therefore has to
                // be loaded first.
                AttributeDefinition definition = model.AttributeDefinitions[attributeIndex];
                object value;
                var type = definition.DataType;
                if (type == typeof(System.Boolean))
                {
                    value = reader.ReadBoolean();
                }
                else if (type == typeof(System.String))
                {
                    value = reader.ReadString();
                }
                else if (type == typeof(TALLENEX.Shared.Utility.Length))
                {
                    value = (TALLENEX.Shared.Utility.Length)reader.ReadDouble();
                }
                else if (type.IsEnum || ((type.Attributes & System.Reflection.TypeAttributes.SequentialLayout) != 0))
                {
                    if (type.IsEnum)
                        type = Enum.GetUnderlyingType(type);
                    int size = System.Runtime.InteropServices.Marshal.SizeOf(type);
                    byte[] data = reader.ReadBytes(size);
                    // The bytes are copied into a freshly boxed default instance that is pinned
                    // only during the copy, so the box itself ends up holding the value.
                    value = Activator.CreateInstance(type);
                    System.Runtime.InteropServices.GCHandle gcHandle = System.Runtime.InteropServices.GCHandle.Alloc(value, System.Runtime.InteropServices.GCHandleType.Pinned);
                    System.Runtime.InteropServices.Marshal.Copy(data, 0, gcHandle.AddrOfPinnedObject(), size);
                    gcHandle.Free();
                }
                else
                {
                    // A new binder for each entry, built from that definition's type, restricts
                    // what this one value may contain.
                    formatter.Binder = new ExpectedTypeBinder(definition.DataType);
                    value = formatter.Deserialize(reader.BaseStream);
                }
                // Turns the underlying integer back into the enum type so the stored value passes
                // later type checks.
                if (definition.DataType.IsEnum)
                    value = Enum.ToObject(definition.DataType, value);
                // A definition that appears twice keeps its first value.
                if (!mAttributes.ContainsKey(definition))
                    mAttributes.Add(definition, value);
            }
        }

        /// <summary>
        /// Writes the layout Deserialize reads; each definition's position in the model's list is
        /// written as its index.
        /// </summary>
        internal void Serialize(BinaryWriter writer, StruWalkerModel model)
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            writer.Write((ushort)mAttributes.Count);
            foreach (KeyValuePair<AttributeDefinition, object> kvp in mAttributes)
            {
                AttributeDefinition definition = kvp.Key;
                object attributeValue = kvp.Value;
                writer.Write((short)model.AttributeDefinitions.IndexOf(definition));
                Type type = definition.DataType;
                if (type == typeof(Boolean))
                {
                    writer.Write((bool)attributeValue);
                }
                else if (type == typeof(String))
                {
                    writer.Write((string)attributeValue);
                }
                else if (type == typeof(TALLENEX.Shared.Utility.Length))
                {
                    TALLENEX.Shared.Utility.Length length = (TALLENEX.Shared.Utility.Length)attributeValue;
                    double value = length.Millimeters;
                    writer.Write(value);
                }
                else if (type.IsEnum || ((type.Attributes & System.Reflection.TypeAttributes.SequentialLayout) != 0))
                {
                    if (type.IsEnum)
                    {
                        type = Enum.GetUnderlyingType(type);
                        // The enum value is converted to a boxed Int32 before pinning, and SizeOf
                        // of the underlying type decides how many bytes are copied: 4 for an
                        // int-based enum.
                        attributeValue = Convert.ToInt32(attributeValue);
                    }
                    int size = System.Runtime.InteropServices.Marshal.SizeOf(type);
                    byte[] data = new byte[size];
                    System.Runtime.InteropServices.GCHandle gcHandle = System.Runtime.InteropServices.GCHandle.Alloc(attributeValue, System.Runtime.InteropServices.GCHandleType.Pinned);
                    System.Runtime.InteropServices.Marshal.Copy(gcHandle.AddrOfPinnedObject(), data, 0, size);
                    gcHandle.Free();
                    writer.Write(data);
                }
                else
                {
                    // The formatter writes directly to the underlying stream, between the writer's
                    // own writes.
                    formatter.Serialize(writer.BaseStream, attributeValue);
                }
            }
        }

        /// <summary>
        /// Unlike TryGetValue, this requires an exact runtime type match, so a subclass of the
        /// declared type is refused; Dictionary.Add throws ArgumentException for a key already
        /// present.
        /// </summary>
        public void Add(AttributeDefinition key, object value)
        {
            if (value == null)
                throw new ArgumentNullException("value", "The value should never be null");
            if (key.DataType != value.GetType())
            {
                throw new InvalidTypeException(String.Format("Attribute {0} is defined as type {1} but a value of type {2} was given",
                    key.Name, key.DataType, value.GetType()));
            }
            mAttributes.Add(key, value);
        }

        public bool ContainsKey(AttributeDefinition key)
        {
            return mAttributes.ContainsKey(key);
        }

        public ICollection<AttributeDefinition> Keys
        {
            get { return mAttributes.Keys; }
        }

        public bool Remove(AttributeDefinition key)
        {
            return mAttributes.Remove(key);
        }

        public bool TryGetValue(AttributeDefinition key, out object value)
        {
            return mAttributes.TryGetValue(key, out value);
        }

        public ICollection<object> Values
        {
            get { return mAttributes.Values; }
        }

        /// <summary>
        /// Reading a missing key returns null instead of throwing. Writing applies the same null
        /// and exact-type checks as Add but replaces any existing value.
        /// </summary>
        public object this[AttributeDefinition key]
        {
            get
            {
                try
                {
                    return mAttributes[key];
                }
                catch (KeyNotFoundException)
                {
                    return null;
                }
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value", "The value should never be null");
                if (key.DataType != value.GetType())
                {
                    throw new InvalidTypeException(String.Format("Attribute {0} is defined as type {1} but a value of type {2} was given",
                        key.Name, key.DataType, value.GetType()));
                }
                mAttributes[key] = value;
            }
        }

        public void Add(KeyValuePair<AttributeDefinition, object> item)
        {
            this.Add(item.Key, item.Value);
        }

        public void Clear()
        {
            mAttributes.Clear();
        }

        public bool Contains(KeyValuePair<AttributeDefinition, object> item)
        {
            return mAttributes.Contains(item);
        }

        public int Count
        {
            get { return mAttributes.Count; }
        }

        public IEnumerator<KeyValuePair<AttributeDefinition, object>> GetEnumerator()
        {
            return mAttributes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mAttributes.GetEnumerator();
        }
    }
}
