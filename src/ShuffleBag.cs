/*
 * Slots [0, remaining) hold the undrawn items. Next picks one of them at random and swaps it just
 * past the shrinking boundary.
 */
using System.Collections.Generic;

// Hands out its items in random order without repeats; refills itself once every item was drawn.
public class ShuffleBag<T> {
    readonly List<T> items = new List<T>();
    int remaining = 0;

    public int Count {
        get { return items.Count; }
    }

    public void Add (T item) {
        items.Add(item);
        // Adding restarts the cycle, so every item can be drawn again.
        remaining = items.Count;
    }

    public void AddRange (List<T> newItems) {
        items.AddRange(newItems);
        remaining = items.Count;
    }

    public void Clear () {
        items.Clear();
        remaining = 0;
    }

    public T Next () {
        if (items.Count == 0) {
            // An empty bag returns default(T).
            return default(T);
        }
        if (remaining < 1) {
            // A refill only resets the count; items are not reshuffled, but the next draws pick at
            // random again.
            remaining = items.Count;
        }
        int pick = UnityEngine.Random.Range(0, remaining);
        remaining--;
        T item = items[pick];
        // With 3 items and remaining 3, pick 1 swaps items[1] with items[2] and leaves remaining
        // at 2.
        items[pick] = items[remaining];
        items[remaining] = item;
        return item;
    }
}
