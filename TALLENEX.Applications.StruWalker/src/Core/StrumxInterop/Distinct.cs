/*
 * Wraps a bare identifier as an IDistinct<T> through a factory method, using a private
 * ADistinct<T> subclass that adds nothing beyond what that base class does with the given ID.
 */
using StrumxCommon.ObjectModel.Interfaces;
using System;

namespace TALLENEX.Applications.StruWalker.Core.StrumxInterop
{
    public static class Distinct
    {
        public static IDistinct<T> NewProxy<T>(T ID) where T : System.IComparable, System.IComparable<T>, IEquatable<T>
        {
            return new DistinctProxy<T>(ID);
        }

        private class DistinctProxy<T> : StrumxCommon.ObjectModel.Abstacts.ADistinct<T> where T : System.IComparable, System.IComparable<T>, System.IEquatable<T>
        {
            public DistinctProxy(T ID) : base(ID) { }
        }
    }
}
