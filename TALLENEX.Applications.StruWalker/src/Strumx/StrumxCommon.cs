using System;

namespace StrumxCommon.ObjectModel.Interfaces
{
    /// <summary>
    /// An object told apart from others by its identifier alone.
    /// </summary>
    public interface IDistinct<T> : IComparable, IComparable<IDistinct<T>>, IEquatable<IDistinct<T>>
    {
        T ID { get; }
    }
}

namespace StrumxCommon.ObjectModel.Abstacts
{
    using StrumxCommon.ObjectModel.Interfaces;

    /// <summary>
    /// Base of the distinct objects: ordering and equality follow the identifier.
    /// </summary>
    public abstract class ADistinct<T> : IDistinct<T> where T : IComparable, IComparable<T>, IEquatable<T>
    {
        protected ADistinct(T ID)
        {
            this.ID = ID;
        }

        public T ID { get; }

        public int CompareTo(object obj)
        {
            if (obj is IDistinct<T> other)
            {
                return CompareTo(other);
            }
            return ID.CompareTo(obj);
        }

        public int CompareTo(IDistinct<T> other)
        {
            return other == null ? 1 : ID.CompareTo(other.ID);
        }

        public bool Equals(IDistinct<T> other)
        {
            return other != null && ID.Equals(other.ID);
        }
    }
}

namespace StrumxCommon.ObjectModel
{
    /// <summary>
    /// A colour with red, green, blue and alpha channels from 0 to 1.
    /// </summary>
    public struct Colour
    {
        public Colour(ref float r, ref float g, ref float b, ref float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public float R { get; }
        public float G { get; }
        public float B { get; }
        public float A { get; }
    }
}
