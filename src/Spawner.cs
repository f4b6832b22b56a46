/*
 * At start, places Copies instances of Prefab with random yaw, parented here, at random points
 * around this object. Each point passes through NatureController's PosSafe2DWithScatter and takes
 * its height from NatureLib.
 */
using UnityEngine;

public class Spawner : MonoBehaviour {

	public GameObject Prefab;
	public int Copies;
	public Vector3 Size;
	
	// Use this for initialization
	void Start () {
		Spawn();
	}
	
	void Spawn() {
		NatureController nc = NatureController.Instance;
		for(int i = 0; i < Copies; i++) {
			// Each offset spans minus to plus Size on x and z; height comes from the depth lookup
			// below.
			Vector3 spawnPos = transform.position + Vector3.right*Random.Range(-Size.x,Size.x) + Vector3.forward*Random.Range(-Size.z,Size.z);
			Vector2 spawnPos2d = new Vector2(spawnPos.x, spawnPos.z);
			spawnPos2d = nc.PosSafe2DWithScatter(spawnPos2d, 0);
			spawnPos.y = NatureLib.GetDepth(spawnPos2d);
			
			GameObject go = (GameObject)Instantiate(Prefab, spawnPos, Quaternion.Euler(Vector3.up*Random.Range(0, 360)));
			go.transform.parent = transform;
		}
	}
	
	public void OnDrawGizmos() {
		Gizmos.DrawWireCube(transform.position, Size);
	}
}
