/*
 * Binary min-heap kept in a list. Enqueue appends an item and sifts it up. Dequeue removes the
 * smallest priority value, moves the last item to the root and sifts it down. Both take
 * logarithmic time.
 */
using System.Collections.Generic;
using System;

public class PriorityQueue<T>
{

    /// <summary>
    /// Heap rule: each element's priority is at least that of its parent at (i - 1) / 2, so index 0
    /// always holds the minimum.
    /// </summary>
    private readonly List<KeyValuePair<T, float>> elements = new List<KeyValuePair<T, float>>();

    public int Count { get { return elements.Count; } }

    public void Enqueue(T p_item, float p_priority)
    {
        elements.Add(new KeyValuePair<T, float>(p_item, p_priority));
        HeapifyUp(elements.Count - 1);
    }

    /// <summary>
    /// Requires Count greater than zero, because reading elements[0] on an empty list throws
    /// ArgumentOutOfRangeException. With one element, the root is overwritten with itself and then
    /// removed, and HeapifyDown finds Count zero and returns.
    /// </summary>
    public T Dequeue()
    {
        T item = elements[0].Key;
        elements[0] = elements[elements.Count - 1];
        elements.RemoveAt(elements.Count - 1);
        HeapifyDown(0);
        return item;
    }

    private void HeapifyUp(int index)
    {
        while (index > 0)
        {
            int parentIndex = (index - 1) / 2;
            // The >= comparison leaves an equal priority below its parent, so ties do not come out
            // in insertion order.
            if (elements[index].Value >= elements[parentIndex].Value)
            {
                break;
            }
            Swap(index, parentIndex);
            index = parentIndex;
        }
    }

    private void HeapifyDown(int index)
    {
        while (index < elements.Count)
        {
            // The children of index i sit at 2i + 1 and 2i + 2; for example, index 1 has children
            // 3 and 4.
            int leftChildIndex = 2 * index + 1;
            int rightChildIndex = 2 * index + 2;
            int smallestIndex = index;

            if (leftChildIndex < elements.Count && elements[leftChildIndex].Value < elements[smallestIndex].Value)
            {
                smallestIndex = leftChildIndex;
            }
            if (rightChildIndex < elements.Count && elements[rightChildIndex].Value < elements[smallestIndex].Value)
            {
                smallestIndex = rightChildIndex;
            }

            if (smallestIndex == index)
            {
                break;
            }

            Swap(index, smallestIndex);
            index = smallestIndex;
        }
    }

    private void Swap(int indexA, int indexB)
    {
        KeyValuePair<T, float> temp = elements[indexA];
        elements[indexA] = elements[indexB];
        elements[indexB] = temp;
    }
}
