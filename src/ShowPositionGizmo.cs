/*
 * Draws a sphere of the given radius at the object's position.
 */
using UnityEngine;

public class ShowPositionGizmo : MonoBehaviour
{
	public float radius = 0.2f;
		
	void OnDrawGizmos()
	{
		Gizmos.DrawSphere(transform.position,radius);
	}
}
