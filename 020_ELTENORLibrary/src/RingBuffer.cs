/*
 * Fixed-capacity FIFO queue over an array: Put writes at writePos, Get reads at readPos, both wrap
 * modulo size, and used tracks the fill so a full buffer can be told apart from an empty one when
 * the positions meet.
 */
using System;

namespace ELTENOR.Library
{
  public class RingBuffer<T>
  {
    protected T[] buffer=null;
    protected int readPos;
    protected int writePos;
    protected int used;
    protected int size;

    public RingBuffer (int size)
    {
      this.size = size;

      buffer = new T[size];
      readPos = 0;
      writePos = 0;
      used = 0;
    }

    public virtual void Put (T o)
    {
      if (IsFull())
        throw new InvalidOperationException ("RingBuffer is full");

      buffer[writePos] = o;
      writePos = (writePos + 1) % size;
      used++;
    }

    public T Get ()
    {
      if (IsEmpty())
        throw new InvalidOperationException ("RingBuffer is empty");

      T result = buffer[readPos];
      readPos = (readPos + 1) % size;
      used--;

      return result;
    }

    public bool IsFull ()
    {
      return used == size;
    }

    public bool IsEmpty ()
    {
      return used == 0;
    }

    public int Size
    {
      get { return size; }
    }

    public int Count
    {
      get { return used; }
    }

    public int Free
    {
      get { return (size - used); }
    }


    public void Clear()
    {
      used = 0;
      readPos = 0;
      writePos = 0;
    }


    public T this[int index]
    {
      // Index 0 is the oldest item; for example with size 4, readPos 3 and index 2, the slot is
      // (3+2)%4 = 1.
      get { return (buffer[(readPos + index) % size]); }
      // The setter is relative to the oldest item as well, so it addresses the same slot as the
      // getter for the same index.
      set { buffer[(readPos + index) % size] = value; }
    }

    public T[] ToArray()
    {
      // The result always has size elements in oldest-first order, including slots beyond Count
      // that hold stale or default values.
      T[] ret = new T[size];

      for(int i=0; i < size; i++)
      {
        ret[i] = this[i];
      }
      return (ret);
    }
  }
}
