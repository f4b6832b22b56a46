// Stand-in for the Unity engine: Touch, one finger on the screen (none on the desktop).
namespace UnityEngine {
	public struct Touch {
		public int fingerId { get; }
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}
}
