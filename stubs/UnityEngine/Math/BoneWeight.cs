// Stand-in for the Unity engine: BoneWeight, the skinning of one vertex by up to four bones.
namespace UnityEngine {
	public struct BoneWeight {
	}
}
