// Stand-in for the Unity engine: Transform (hierarchy, local and world placement, directions, matrices).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		Vector3 lpos;
		Quaternion lrot = Quaternion.identity;
		Vector3 lscale = Vector3.one;
		internal Transform parentInternal;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() {}

		public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
		public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
		public Vector3 localScale { get { return lscale; } set { lscale = value; } }
		public Vector3 localEulerAngles { get { return lrot.eulerAngles; } set { lrot = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return (object)parentInternal == null ? lpos : parentInternal.TransformPoint(lpos); }
			set { lpos = (object)parentInternal == null ? value : parentInternal.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return (object)parentInternal == null ? lrot : parentInternal.rotation * lrot; }
			set { lrot = (object)parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale {
			get { return (object)parentInternal == null ? lscale : Vector3.Scale(parentInternal.lossyScale, lscale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 m = Matrix4x4.TRS(lpos, lrot, lscale);
				return (object)parentInternal == null ? m : parentInternal.localToWorldMatrix * m;
			}
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 v = lpos + lrot * Vector3.Scale(lscale, p);
			return (object)parentInternal == null ? v : parentInternal.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			if ((object)parentInternal != null) p = parentInternal.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(lrot) * (p - lpos), lscale);
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		static Vector3 Divide(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

		public Transform parent { get { return parentInternal; } set { SetParent(value, true); } }

		public void SetParent(Transform parent, bool worldPositionStays) {
			if (ReferenceEquals(parent, parentInternal)) return;
			for (Transform t = parent; (object)t != null; t = t.parentInternal)
				if (ReferenceEquals(t, this)) { Messages.LogError("SetParent: a transform cannot be its own ancestor: " + name); return; }
			bool was = go.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if ((object)parentInternal != null) parentInternal.children.Remove(this);
			parentInternal = parent;
			if ((object)parent != null) parent.children.Add(this);
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				lscale = (object)parent == null ? ws : Divide(ws, parent.lossyScale);
			}
			GameObject.ActivityChanged(go, was);
		}

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude < 1e-12f) return;
			rotation = Quaternion.LookRotation(d, worldUp);
		}
	}
}
