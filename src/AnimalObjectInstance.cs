/*
 * Pairs an AnimalGameObject with a native collision entry and membership in an
 * AnimalPopulationInstance. It keeps the collision position in step with the transform and
 * forwards view, flee and variant calls to the game object. It also reassigns the animal to
 * another biosphere, or makes it die, when its home biosphere is removed.
 */
using UnityEngine;

public class AnimalObjectInstance : CollisionRefObject {
	public BioSphere BioSphere;
	public AnimalGameObject animalGameObject;
	private Vector2 lastPos; 
	private Transform trans;
	public AnimalPopulationInstance PopulationInstance;

	/// <summary>
	/// Registers itself in the population's Animals list and sets both links between the instance
	/// and the game object.
	/// </summary>
	public AnimalObjectInstance (AnimalGameObject go, AnimalPopulationInstance popInst, BioSphere bioSphere, System.IntPtr collsionRefPtr, Vector2 position) : base (collsionRefPtr, AnimalController.ANIMAL_SPAWN_RADIUS, position)
	{
		animalGameObject = go;
		animalGameObject.CollisionRadius = AnimalController.ANIMAL_SPAWN_RADIUS;
		this.BioSphere = bioSphere;
		animalGameObject.AnimalInstance = this;
		lastPos = Vector2.zero;
		trans = animalGameObject.transform;
		
		PopulationInstance = popInst;
		PopulationInstance.Animals.Add(this);
	}
	
	public void UpdateCollision()
	{		
		// A zero pointer marks an entry that is already released; the method logs and skips it.
		if (CollsionRefPtr == System.IntPtr.Zero)
		{
			Debug.LogWarning("Trying to delete deleted object. WTF?!");
			return;
		}
				
		Vector2 pos = NatureController.Instance.PosSafe2D(trans.position.XZ(),0);
		// The native collision is moved only when the 2D position actually changed.
		if (lastPos != pos) {			
			NatureLib.MoveCollision(pos, animalGameObject.CollisionRadius, CollsionRefPtr);
			CollisionPosition = pos;
			lastPos = pos;
		}
				
	}
	
	public void ShowOverViewVersion()
	{
		animalGameObject.ShowOverViewVersion();
	}
	
	public void ShowZoomViewVersion()
	{
		animalGameObject.ShowZoomViewVersion();
	}
	
	public void ToolInteractionAt (Vector3 worldPos)
	{
		animalGameObject.animalBehaviour.OnFleeFrom(worldPos, 2f);
	}

	/// <summary>
	/// Unlists the animal before destroying the GameObject and then releasing the base collision
	/// entry.
	/// </summary>
	public override void Destroy () { 		
		PopulationInstance.Animals.Remove(this);
		GameObject.Destroy(animalGameObject.gameObject);
		base.Destroy();
	}
	
	public void OnFleeFrom(Vector3 position, float radius)
	{
		animalGameObject.animalBehaviour.OnFleeFrom(position, radius);
	}

	public void OnBioSphereRemoved (BioSphere bioSphere)
	{
		if (BioSphere == bioSphere)
		{
			// Picks the nearest remaining available sphere; when none exists the animal loses its
			// home and dies.
			var sphere = PopulationInstance.FindClosestBioAvalibleBioSphere(CollisionPosition);
			if (sphere == null)
			{
				BioSphere = null;				
				animalGameObject.GoDie();
				
			}
			else
			{
				BioSphere = sphere;
				// The emigration target radius is half the sphere's radius.
				animalGameObject.EmigrateTo(BioSphere.Position,BioSphere.Radius * 0.5f);
			}			
		}
	}

	public void OnBioSphereAdded (BioSphere bioSphere)
	{
		// Only homeless animals adopt a newly added sphere.
		if (BioSphere == null)
		{
			BioSphere = bioSphere;
			animalGameObject.EmigrateTo(BioSphere.Position,BioSphere.Radius * 0.5f);
		}
	}
	
	public void RemoveMe()
	{		
		AnimalController.Instance.RemoveAnimal(this);
	}
	public void MakePolar ()
	{
		animalGameObject.MakePolar();
	}
	
	public void MakeVariant ()
	{
		animalGameObject.MakeVariant();
	}
}
