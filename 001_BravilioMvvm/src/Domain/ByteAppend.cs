using System.Collections;
using System.Collections.Generic;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    ///  This class will allow linked item size arrays to fill up
    /// </summary>
    /// <typeparam name="T">Type for the generic class</typeparam>
    public class ByteAppend<T> : IEnumerable<T>
    {
        /// Simple Data List Object Creation
        /// Initializes a LinkedList of T arrays
        private LinkedList<T[]> m_lstItems = new LinkedList<T[]>();

        /// <summary>
        /// The total number of elements across all chunks. It is kept as a running sum so Count
        /// costs nothing.
        /// </summary>
        private int m_nCount;

        /// <summary>
        ///  Count condition
        /// </summary>
        public int Count => m_nCount;

        /// <summary>
        /// Transformation function to a complete Array
        /// </summary>
        public T[] ToArray()
        {
            // Each indexer call walks the chunk list, so ToArray costs roughly elements × chunks.
            T[] aItems = new T[Count];
            for (int i = 0; i < Count; i++)
            {
                aItems[i] = this[i];
            }

            return aItems;
        }

        /// <summary>
        ///  Addition of item n-size to the Complete stack or list of T type Items
        /// </summary>
        /// <param name="aItems">One or more passed to the Add call</param>
        public void Add(T[] aItems)
        {
            // Null and empty chunks are skipped, which keeps every stored chunk at length 1 or
            // more so the index search in GetItemIndex always advances.
            if (aItems == null)
            {
                return;
            }

            if (aItems.Length == 0)
            {
                return;
            }

            m_lstItems.AddLast(aItems);
            m_nCount += aItems.Length;
        }

        /// <summary>
        /// Grabs the Actual Index of The Item In the Collection
        /// </summary>
        /// <param name="nRealIndex">Actual Index value</param>
        /// <param name="nOffset">Out offset value, typically for the length of the returned value</param>
        private T[] GetItemIndex(int nRealIndex, out int nOffset)
        {
            nOffset = 0;

            int nTmpOffset = 0;
            // nOffset ends as the start index of the returned chunk. For chunks of 3 and 5
            // elements, index 4 returns the second chunk with offset 3, which is local index 1.
            foreach (var aItems in m_lstItems)
            {
                nTmpOffset += aItems.Length;

                if (nTmpOffset > nRealIndex)
                {
                    return aItems;
                }

                nOffset = nTmpOffset;
            }

            // An index past Count returns null, so the indexer throws NullReferenceException
            // rather than IndexOutOfRangeException.
            return null;
        }

        /// <summary>
        /// This indexer allows the getting directly and gets the value[int_value]
        /// </summary>
        public T this[int nIndex]
        {
            get
            {
                int nOffset;
                var aItems = GetItemIndex(nIndex, out nOffset);
                return aItems[nIndex - nOffset];
            }


            set
            {
                int nOffset;
                var aItems = GetItemIndex(nIndex, out nOffset);
                // Writes go into the caller's original array, because Add stores references rather
                // than copies.
                aItems[nIndex - nOffset] = value;
            }
        }
        /// <summary>
        ///  Basic required method for an iEnumerable
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            foreach (var aItems in m_lstItems)
            {
                foreach (var item in aItems)
                {
                    yield return item;
                }
            }
        }
        /// <summary>
        /// Sub method for a IEnumerable which often re-calls the first GetEnumerator() 
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
