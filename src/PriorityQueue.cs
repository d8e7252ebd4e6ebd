using System;
using System.Collections.Generic;

/// <summary>
/// A priority queue kept as a binary min-heap in a list.
/// When enqueueing/dequeueing, items are moved around within the underlying list
/// so that it keeps the heap order: every item is smaller than (or equal to) its children.
/// Dequeueing always returns the smallest item (the 0th element), moves the last
/// element to the front and sifts it down again.
/// </summary>
public class PriorityQueue<T> where T:IComparable<T> {

    private List<T> data;

    public PriorityQueue() {
        this.data = new List<T>();
    }

    // get the number of objects in the queue.
    public int Count {
        get {
            return this.data.Count;
        }
    }

    /// <summary>
    /// Attempts to queue/add the item into the collection based on its weight.
    /// </summary>
    /// <param name="item">The item that is to be added to the queue.</param>
    public void Enqueue(T item) {
        //add the item to the back of the collection, then sift it back into heap order
        data.Add(item);

        int ci = data.Count - 1; // child index; start at end
        while (ci > 0) {
            // Children of index i sit at 2i+1 and 2i+2, so (ci-1)/2 maps both back to i. For
            // example, 5 and 6 both map to 2.
            int pi = (ci - 1) / 2; // parent index; this is the binary tree heap
            // On a tie the new item stops below the equal item, so equal priorities are not
            // ordered by insertion.
            if (data[ci].CompareTo(data[pi]) >= 0) break; // child item is larger than (or equal) parent so we're done
            T tmp = data[ci]; data[ci] = data[pi]; data[pi] = tmp;
            ci = pi;
        }
    }

    // retrieves the top item (without removing it)
    public T Peek() {
        // An empty queue throws ArgumentOutOfRangeException here.
        T frontItem = data[0];
        return frontItem;
    }

    /// <summary>
    /// Removes and returns the top item in the priority queue
    /// </summary>
    /// <returns>Item with highest priority in the queue / first index in the list</returns>
    public T Dequeue() {
        //assumes pq is not empty; up to calling code
        int li = data.Count - 1; // last index (before removal)
        T frontItem = data[0];   // fetch the front
        // The last element is copied to the root before removal. With one item this copies the
        // item onto itself, then removes it, leaving the queue empty.
        data[0] = data[li];
        data.RemoveAt(li);

        --li; // last index (after removal)
        int pi = 0; // parent index. start at front of pq
        while (true) {
            int ci = pi * 2 + 1; // left child index of parent
            if (ci > li) break;  // no children, so we're done
            int rc = ci + 1;     // right child
            // The smaller child is picked, so the one moved up is no larger than its sibling and
            // the heap order holds.
            if (rc <= li && data[rc].CompareTo(data[ci]) < 0) // if there is a right child and it's less than the left child
                ci = rc; // swap the left child for the right

            if (data[pi].CompareTo(data[ci]) <= 0) break; // parent is less than child so we're done

            T tmp = data[pi]; // parent is greater than child, therefore swap them.
            data[pi] = data[ci];
            data[ci] = tmp;
            pi = ci;    // assign the child index to parent, so next iteration it is the parent.
        }
        return frontItem;
    }

    // check if it's consistent, for debugging purposes. Only use in Debug builds!
    public bool IsConsistent() {
        // is the heap property invariant maintained?
        if (data.Count == 0)
            return true;

        int li = data.Count - 1; // last index
        // Each parent's children are checked directly.
        for (int pi = 0; pi < data.Count; ++pi) {
            int lci = 2 * pi + 1;    // left child index
            int rci = 2 * pi + 2;    // right child index

            if (lci <= li && data[pi].CompareTo(data[lci]) > 0) return false; // if lc is higher priority, good bye
            if (rci <= li && data[pi].CompareTo(data[rci]) > 0) return false; // check the right child too.
        }
        return true; // passed all checks
    }

    public override string ToString() {
        // Items are listed in heap-array order, not in sorted order.
        string str = string.Empty;
        for (int i = 0; i < this.data.Count; ++i) {
            str += data[i].ToString() + " ";
        }
        str += "count = " + data.Count;
        return str;
    }
}
