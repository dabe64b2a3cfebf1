/*
 * Holds a fixed number of T values in one block of unmanaged memory, and marshals each element in
 * or out on every index access. The block is freed by Dispose, or by the finalizer if Dispose is
 * never called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace TALLENEX.Shared.Utility
{
    /// <summary>
    /// A generic unmanaged buffer that automatically cleans up after itself.
    /// </summary>
    [Obsolete("This is quite slow and shouldn't be used in cases where performance is critical")]
    public class UnmanagedBuffer<T> : IDisposable where T : struct
    {
        // variables
        IntPtr mBuffer;
        int mElementCount;
        int mElementSize;

        // constructor
        public UnmanagedBuffer(int numElements)
        {
            this.mElementCount = numElements;
            this.mElementSize = Marshal.SizeOf(typeof(T));
            // Bytes = count × marshalled size, so 10 ints need 40 bytes. AllocHGlobal does not
            // zero the block, so reading an element before writing it returns leftover bytes.
            this.mBuffer = Marshal.AllocHGlobal(numElements * mElementSize);
        }
        public UnmanagedBuffer(System.Collections.Generic.ICollection<T> collection) : this(collection.Count)
        {
            int index = 0;
            // Copies the elements in the collection's enumeration order, so index 0 holds the
            // first element enumerated.
            foreach (T element in collection)
                this[index++] = element;
        }

        // destructor
        ~UnmanagedBuffer()
        {
            this.Dispose();
        }

        // getters
        public IntPtr Buffer
        {
            get { return mBuffer; }
        }
        public int Count
        {
            get { return this.mElementCount; }
        }
        public int Length
        {
            get { return this.mElementCount; }
        }

        public T this[int index] 
        {
            get 
            {
                return (T)Marshal.PtrToStructure(GetPointerToElement(index),typeof(T)); 
            }
            set 
            {
                Marshal.StructureToPtr(value,GetPointerToElement(index),false);
            } 
        }

        public IntPtr GetPointerToElement(int index)
        {
            Debug.Assert((index >= 0) && (index < this.mElementCount), "Index is out of range");
            // Element address = base + index × element size, so index 3 of an int buffer lies 12
            // bytes in. The range check is a Debug.Assert, so release builds compute the address
            // without checking.
            return new System.IntPtr((Int64)mBuffer + (index * mElementSize));
        }

        // IDisposable
        public void Dispose()
        {
            if (mBuffer != IntPtr.Zero)
            {
                // Free the buffer
                Marshal.FreeHGlobal(mBuffer);
                // Zeroing the pointer makes any later Dispose, including the finalizer's call,
                // free nothing.
                mBuffer = IntPtr.Zero;
            }

            GC.SuppressFinalize(this);
        }

    }
}
