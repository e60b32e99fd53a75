/*
 * Owns one block of unmanaged memory sized as a count of fixed-size elements, grows it on demand,
 * and exposes its address as an IntPtr or as the address of a given element. Dispose must be
 * called to free the block.
 */
using System;
using System.Runtime.InteropServices;

class NativeBuffer : IDisposable
{
    public int elementSize;

    public IntPtr handle;

    public int capacity;

    public NativeBuffer(int initialCapacity, int itemSize)
    {
        elementSize = itemSize;
        handle = Marshal.AllocHGlobal(initialCapacity * itemSize);
        capacity = initialCapacity;
    }


    /// <summary>
    /// Frees the block and clears handle, so a second call does nothing.
    /// </summary>
    public void Dispose()
    {
        if (handle != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(handle);
            handle = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Grows to exactly itemCount elements with no spare room; existing bytes are kept, but the
    /// block may move, so addresses taken earlier are stale afterwards.
    /// </summary>
    public void EnsureCapacity(int itemCount)
    {
        if (capacity >= itemCount)
        {
            return;
        }

        this.capacity = itemCount;
        this.handle = Marshal.ReAllocHGlobal(this.handle, (IntPtr)(this.capacity * this.elementSize));
    }

    public static implicit operator IntPtr(NativeBuffer v)
    {
        return v.handle;
    }

    /// <summary>
    /// Address of element v2: with 8-byte elements, index 3 is handle + 24. The caller keeps v2
    /// within capacity.
    /// </summary>
    public static IntPtr operator +(NativeBuffer v1, int v2)
    {
        return IntPtr.Add(v1.handle, v2 * v1.elementSize);
    }
}
