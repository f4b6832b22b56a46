/*
 * Stores 2D points with attached data in a binary tree whose levels split alternately on x and y.
 * A leaf keeps up to capacity points in a fixed array where null marks a free slot, and the Add
 * that overflows it splits the points between two new child leaves. A destroying Get merges the
 * children back once their combined count is no more than capacity. count is the number of points
 * under a node, while nodeCount tracks points held directly by a leaf.
 */
using UnityEngine;


public class KdNode<T> {

	public int axis, capacity, nodeCount, count;
	public float splitValue;
	public KdPosition<T>[] points;
	public KdNode<T> left, right;

	public KdNode (int axis, int capacity) {
		points = new KdPosition<T>[capacity];
		this.axis = axis;
		this.capacity = capacity;
		left = null;
		right = null;
		nodeCount = 0;
	}

	public bool IsLeaf {
		get {
			return left == null && right == null;
		}
	}

	public int Count {
		get {
			return count;
		}
	}

	public void Add (Vector2 position, T data) {
		Add (new KdPosition<T> (position, data));
	}

	public void Add (KdPosition<T> point) {

		if (IsLeaf) {

			// Both counters rise before the capacity check, so nodeCount already includes the new
			// point when SplitLeafNode divides by it.
			nodeCount ++;
			count ++;

			if (nodeCount > capacity) {
				SplitLeafNode (point);
			} else {

				for (int i = 0; i < points.Length; i ++) {
					if (points [i] == null) {
						points [i] = point;

						break;
					}
				}
			}

		} else {
			if (point.position [axis] < splitValue) {
				left.Add (point);
			} else {
				right.Add (point);
			}
			count = left.Count + right.Count;
		}
	}

	public bool Get (Vector2 point, out T data, bool destroy = false) {

		if (IsLeaf) {

			// This local count is the slot index, so a destroying lookup clears exactly the slot
			// where the match was found.
			int count = 0;
			foreach (KdPosition<T> p in points) {
				if (p != null && p.position == point) {
					if (destroy) {
						nodeCount --;
						this.count --;
						points [count] = null;
					}
					data = p.data;
					return true;
				}

				count ++;
			}

			data = default(T);
			return false;
		} else {

			bool remove;

			if (point [axis] - splitValue < 0) {
				remove = left.Get (point, out data, destroy);
			} else {
				remove = right.Get (point, out data, destroy);
			}

			if (remove == true && destroy) {
				int childCount = left.Count + right.Count;

				// Merging pulls the remaining points of both children into this node's array,
				// which fits because childCount is at most capacity.
				if (childCount <= capacity) {
					JoinChildren ();
					nodeCount = childCount;
				}
			}

			count = left != null ? left.Count + right.Count : nodeCount;
			return remove;
		}
	}

	void JoinChildren () {
		AddChildPoints (AddChildPoints (0, left.points), right.points);
		left.points = null;
		right.points = null;
		left = null;
		right = null;
	}

    /// <summary>
    /// Moves non-null points from a child into this node's array starting at start, clears them in
    /// the child and returns the next free index, so JoinChildren can chain left then right.
    /// </summary>
    int AddChildPoints (int start, KdPosition<T>[] childPoints) {
		int count = 0;
		foreach (KdPosition<T> p in childPoints) {
			if (p != null) {
				points [start] = p;
				childPoints [count] = null;
				start ++;
			}
			count ++;
		}
		return start;
	}

	void AddPositionToChild (KdPosition<T> point) {
		if (point.position [axis] < splitValue) {
			left.Add (point);
		} else {
			right.Add (point);
		}
	}

    /// <summary>
    /// The split value is the mean of the stored points and the new one along this node's axis,
    /// e.g. capacity 2 with x values 0, 3 and 6 splits at 3. Points that all share one position
    /// cannot be split, so the leaf grows to hold them.
    /// </summary>
    void SplitLeafNode (KdPosition<T> point) {

        Vector2 center = new Vector2 (point.position.x, point.position.y);
		bool same = true;
		foreach (KdPosition<T> p in points) {
			if (p != null) {
				center += p.position;
				same &= p.position == point.position;
			}
		}

		// nodeCount stays above capacity here, so every later Add to this leaf retries the split
		// and either grows the array again or splits once a different position arrives.
		if (same) {
			System.Array.Resize (ref points, points.Length + 1);
			points [points.Length - 1] = point;
			return;
		}

		left = new KdNode<T> (1-axis, capacity);
		right = new KdNode<T> (1-axis, capacity);

        splitValue = center[axis] / nodeCount;

		int count = 0;
		foreach (KdPosition<T> p in points) {
			if (p != null) {
				AddPositionToChild (p);
				points[count] = null;
			}

			count ++;
		}

		AddPositionToChild (point);

        nodeCount = 0;
    }
}
