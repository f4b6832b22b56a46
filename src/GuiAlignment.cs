/*
 * Places a GUI object on screen. It can put the object at a screen-relative point through the GUI
 * camera, and can shift it so a chosen point of its bounds sits on that position. It also sets the
 * object's depth by layer. Bounds come from child colliders or renderers, as the priority says,
 * and are computed in Awake and again before anchoring. Start runs ApplyAlignment and then the
 * LateStart hook, and the stored originalPosition feeds LocalToGlobalPosition.
 */
using UnityEngine;

public class GuiAlignment : MonoBehaviour {
	
	private const int NUM_GUI_LAYERS = 10;
	
	public UnityEngine.SpriteAlignment Alignment = SpriteAlignment.Custom;
	public UnityEngine.SpriteAlignment Anchor = SpriteAlignment.Custom;
	public Vector2 AlignmentOffset = Vector2.zero;
	
	public Vector2 AnchorOffset = Vector2.zero;
	public float VirtualScreenWidth = 1.0f;
	
	public bool SkipZ = false;
	public Camera BackupCamera;
	public CheckBoundPriority BoundComputationPriority;
	
	protected Bounds bounds;
	protected Vector3 originalPosition;
	protected Transform trans;
	
	public enum CheckBoundPriority {
		COLLIDER,
		RENDERER
	}
	
	public void Awake() {
		trans = this.transform;
		ComputeBounds();
	}

	public void Start() {
		
		ApplyAlignment();
		LateStart();
	}
	
	public void ApplyAlignment() {		
		Camera cam;
		if (GuiController.Instance == null) {
			cam = this.BackupCamera;
		} else {
			cam = GuiController.Instance.GuiCamera;
		}
		// The starting world z is read before any move and is used below as the layer index.
		float z = this.trans.position.z;

		Vector3 f = Vector3.zero;
		
		if (this.Alignment != SpriteAlignment.Custom) {
			f = this.AlignmentToVector3(Alignment);
			// For TopRight on a 1024 by 768 screen with VirtualScreenWidth 1, the screen point is
			// (1024, 768) on the near plane. VirtualScreenWidth scales only x.
			f.x *= Screen.width * VirtualScreenWidth;
			f.y *= Screen.height;
			f.z = cam.nearClipPlane;
			f = cam.ScreenToWorldPoint(f);
			f += Vec3.UnitaryMul((Vector3) AlignmentOffset, bounds.size);
			
			trans.position = f;
		}
		
		Vector3 delta = Vector3.zero;
		
		if (this.Anchor != SpriteAlignment.Custom) {
			delta = AlignmentToVector3(Anchor);
			// Bounds are in world space, so they are recomputed after the move above.
			ComputeBounds();
			delta.x = (delta.x + AnchorOffset.x) * bounds.size.x;
			delta.y = (delta.y + AnchorOffset.y) * bounds.size.y;
			delta.z = delta.z * bounds.size.z;
			
			// The shift moves the point bounds.min + delta onto the current position. Anchor
			// TopRight with bounds size (2, 1) puts the top-right corner there.
			Vector3 posOffset = trans.position - bounds.min;
			trans.position += (posOffset - delta);
		}
		
		originalPosition = this.trans.position;
		
		if (!SkipZ) {
			// Depth is near + (far + near) * (z + 1) / 10. With near 0.3 and far 100, z 0 gives
			// 10.33 and z 1 gives 20.36.
			originalPosition.z = cam.ScreenToWorldPoint(Vector3.forward * (cam.nearClipPlane + (cam.farClipPlane + cam.nearClipPlane) * (z + 1f) / NUM_GUI_LAYERS)).z;
		} else {
			originalPosition.z = z;
		}
		
		this.trans.position = originalPosition;
	}
	
	public virtual void LateStart() {}

	/// <summary>
	/// Maps an alignment to fractions of the screen width and height. Custom and any other value
	/// give zero.
	/// </summary>
	private Vector3 AlignmentToVector3(SpriteAlignment alignment) {
		Vector3 result = Vector3.zero;
		
		switch(alignment) {
		case SpriteAlignment.BottomCenter:
			result = new Vector3(0.5f,0f,0f);
			break;
		case SpriteAlignment.BottomLeft:
			result = new Vector3(0f,0f,0f);
			break;
		case SpriteAlignment.BottomRight:
			result = new Vector3(1f,0f,0f);
			break;
		case SpriteAlignment.TopCenter:
			result = new Vector3(0.5f,1f,0f);
			break;
		case SpriteAlignment.TopLeft:
			result = new Vector3(0f, 1f, 0f);
			break;
		case SpriteAlignment.TopRight:
			result = new Vector3(1f,1f,0f);
			break;
		case SpriteAlignment.Center:
			result = new Vector3(0.5f, 0.5f, 0f);
			break;
		case SpriteAlignment.RightCenter:
			result = new Vector3(1f, 0.5f, 0f);
			break;
		case SpriteAlignment.LeftCenter:
			result = new Vector3(0f, 0.5f, 0f);
			break;
		}
		return result;
	}
	
	public Vector3 LocalToGlobalPosition(Vector3 position) {
		return originalPosition + Vec3.UnitaryMul(position, bounds.size);
	}
	
	private bool ColliderCheck() {
		Collider[] colliders = GetComponentsInChildren<Collider>();
		
		if (colliders.Length > 0) {
			bounds = colliders[0].bounds;
			foreach (Collider col in colliders) {
				bounds.Encapsulate(col.bounds);	
			}
			
			return true;
		}
		
		return false;
	}
	
	private bool RendererCheck() {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		if (renderers.Length == 0) {
			Renderer r = GetComponent<Renderer>();
			if (r != null) {
				renderers = new Renderer[1];
				renderers[0] = r;
			}
		}
		
		if (renderers.Length > 0) {
			bounds = renderers[0].bounds;
			
			foreach (Renderer renderer in renderers) {
				bounds.Encapsulate(renderer.bounds);
			}
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// If neither source is found, bounds keep their previous value.
	/// </summary>
	protected void ComputeBounds() {
		
		if (BoundComputationPriority == CheckBoundPriority.COLLIDER) {
			if (! ColliderCheck())
				RendererCheck();
		} else {
			if (! RendererCheck()) {
				ColliderCheck();
			}
		}
	}
}
