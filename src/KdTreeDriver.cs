/*
 * Provides the point wrapper, nearest-neighbour search, equality comparer and root type for the 2D
 * tree built on KdNode, plus randomized self-checks. KdTree is the root node, starting on the x
 * axis with two points per leaf by default. Its NearestNeighbor and Remove wrap the recursive
 * search in KdPosition and the destroying lookup in KdNode.Get. KdTreeTest compares search results
 * with a brute-force scan and checks that each removal lowers Count by one.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public class KdPosition<T> {

	public Vector2 position;
	public T data;

	public KdPosition(Vector2 position, T data){
		this.position = position;
		this.data = data;
	}

	/// <summary>
	/// Searches the side of each split that holds the point first, then visits the other side only
	/// when abs(diff), the distance from the point to the split line, is not greater than the best
	/// distance so far; with the point at x 2, split 5 and best 2.5, abs(diff) is 3 and the right
	/// side is skipped.
	/// </summary>
	public static void NearestNeighbor(Vector2 point, ref float bestDistance, ref KdPosition<T> nearestNeighbor, KdNode<T> currentNode, KdTree<T>.Validator validator = null){

		if (currentNode == null) {
			return;
		}

		if (currentNode.IsLeaf) {
			foreach (KdPosition<T> position in currentNode.points) {
				KdTreeTest.nodesCount++;
				if (position == null) {
					continue;
				}
				float distance = Vector2.Distance (point, position.position);

				// A candidate replaces the best only if it is strictly closer and the validator,
				// when given, accepts it, so on equal distances the first one visited is kept.
				if (distance < bestDistance) {
					if (validator == null || validator (point, position)) {
						nearestNeighbor = position;
						bestDistance = distance;
					}
				}
			}
		} else {
			float diff = point [currentNode.axis] - currentNode.splitValue;
			KdNode<T> close = (diff < 0) ? currentNode.left : currentNode.right;

			NearestNeighbor (point, ref bestDistance, ref nearestNeighbor, close, validator);

			if (Mathf.Abs (diff) > bestDistance) {
				return;
			}

			KdNode<T> far = (diff < 0) ? currentNode.right : currentNode.left;

			NearestNeighbor (point, ref bestDistance, ref nearestNeighbor, far, validator);

		}
	}

}




public class KdPositionEquality<T> : IEqualityComparer<KdPosition<T>> {

	public KdPositionEquality () {
	}

	public bool Equals(KdPosition<T> x, KdPosition<T> y) {
		return x.position == y.position && x.data.Equals(y.data);
	}

	public int GetHashCode (KdPosition<T> obj) {
		// The hash truncates the sum of the coordinates, so points at the same position always
		// share a hash.
		return (int)(obj.position.x + obj.position.y);
	}
}


public class KdTree<T> : KdNode<T>{

	const int NODE_CAPACITY = 2;

	public KdTree (int nodeCapacity = NODE_CAPACITY) : base (0, nodeCapacity) {

	}

	public KdPosition<T> NearestNeighbor(Vector2 point, KdTree<T>.Validator validator = null){

		float bestDistance = float.PositiveInfinity;
		// If the tree is empty or the validator rejects every point, this placeholder at (1, 1)
		// with default data is returned.
		KdPosition<T> nearestNeighbor = new KdPosition<T>(Vector2.one, default(T));
		KdPosition<T>.NearestNeighbor (point, ref bestDistance, ref nearestNeighbor, this, validator);

		return nearestNeighbor;
	}

	public T Remove(Vector2 position, T data){
		T t;
		// Removes the first stored point found at exactly that position and returns its data, or
		// default(T) when nothing is there.
		Get (position, out t, true);
		return t;
	}

	public delegate bool Validator(Vector2 point, KdPosition<T> position);
}


public class KdTreeTest{

	public static int nodesCount;

	public KdTreeTest () {

		for (int capacity = 1; capacity < 10; capacity ++) {
			RandomTreeTest2 (capacity + 1);
		}
	}

	public void RandomTreeTest(int capacity){

		nodesCount = 0;
		KdTree<Vector2> tree = new KdTree<Vector2> (capacity);

		Vector2 m = new Vector2 (UnityEngine.Random.Range (-30, 30), UnityEngine.Random.Range (-30, 30));

		KdPosition<Vector2> nearestPoint = new KdPosition<Vector2>(Vector2.one, Vector2.zero);
		float nearestDistance = float.PositiveInfinity;


		int nodeCount = capacity * 10;

		for (int i = 0; i < nodeCount; i++) {

			KdPosition<Vector2> p = new KdPosition<Vector2>(new Vector2(UnityEngine.Random.Range (-30, 30), UnityEngine.Random.Range (-30, 30)), Vector2.zero);

			float distance = Vector2.Distance (p.position, m);

			if (distance < nearestDistance) {
				nearestPoint = p;
				nearestDistance = distance;
			} 
			
			tree.Add (p);
		}

		Debug.Log ("\n\n\n\n\n\n\n\n\n\n");
		Debug.Log ("Result for " + capacity + " capacity and " + nodeCount + " nodes");
		Debug.Log ("Position " + m + " nearestPoint" + nearestPoint + " distance " + nearestDistance);

		KdPosition<Vector2> result = tree.NearestNeighbor (m);

		Debug.Log ("Result: visited " + nodesCount + " " + result + " distance " + Vector2.Distance (result.position, m));
		Debug.Log ("Passed: " + (Vector2.Distance (result.position, m) == Vector2.Distance (m, nearestPoint.position)));
	}


	public void RandomTreeTest2 (int capacity) {

		nodesCount = 0;
		KdTree<Vector2> tree = new KdTree<Vector2> (capacity);

		bool pass = true;

		int nodeCount = capacity * 10;
		KdPosition<Vector2>[] nodes = new KdPosition<Vector2>[nodeCount];

		for (int i = 0; i < nodeCount; i++) {

			// The integer overload of Random.Range yields coordinates from -30 to 29, so repeated
			// positions can occur.
			nodes[i] = new KdPosition<Vector2>(new Vector2(UnityEngine.Random.Range (-30, 30), UnityEngine.Random.Range (-30, 30)), Vector2.zero);
			tree.Add (nodes [i]);
		}

		for (int i = 0; i < nodeCount; i ++) {

			int count = tree.Count;

			tree.Remove(nodes[i].position, nodes[i].data);

			if(count-1 != tree.Count) {
				pass = false;
				break;
			}
		}

		Debug.Log ("\n\n\n\n\n\n\n\n\n\n");
		Debug.Log ("Result for " + capacity + " capacity and " + nodeCount + " nodes");
		Debug.Log ("Passed " + pass);
	}
}
