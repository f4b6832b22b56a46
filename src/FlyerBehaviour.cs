/*
 * Drives a bird on top of the shared animal behaviour, moving between flying, perching in trees
 * and flying off. The targetTree property keeps the bird registered with at most one tree and
 * takes its perch transform, birdPlacement, from that tree. StopInTree sets up the approach to the
 * perch, and FlyOffTree releases the tree and sends the bird 5 units away at its own random flight
 * height. Switching into MOVE from any other state triggers FlyOffTree.
 */
using UnityEngine;

public class FlyerBehaviour : AnimalBehaviour
{
    public AnimationClip[] PeckAnimations;
    public AnimationClip GlideAnimation;
    public AnimationClip FlyOffAnimation;
    public Vector2 PeckInterval;
    public Vector2 GlideInterval;
    /// <summary>
    /// Vector3.one converts to the Vector2 (1, 1), so the default flight height is 1.
    /// </summary>
    public Vector2 FlyingHeightInterval = Vector3.one;
    
	[HideInInspector]
    public FlyingState flyingState;
    /// <summary>
    /// The attribute applies to originalTarget across the blank line.
    /// </summary>
    [HideInInspector]

    public Vector3 originalTarget;
    public float FlyToTreeProbability;

    private float flyingHeight = 4f;
    
    internal Transform birdPlacement;

    private TreeController treeController;
    private Vector3 treePosition;
    private TreeObjectInstance _targetTree;
    /// <summary>
    /// Every assignment, including null, first releases the previous tree. Assigning null leaves
    /// birdPlacement as it was.
    /// </summary>
    public TreeObjectInstance targetTree
    {
        get
        {
            return _targetTree;
        }
        set
        {
            if (_targetTree != null)
            {
                _targetTree.UnsubscribeBirdInterest(this);
            }
            _targetTree = value;
            if (_targetTree != null)
            {
                birdPlacement = _targetTree.SubscribeBirdInterest(this);
            }
        }
    }

    protected new void Start()
    {
        base.Start();

        treeController = TreeController.Instance;

        state = AnimationState.MOVE;
        maxTimeInState = float.PositiveInfinity;

        FlyToNearestTree();
        flyingHeight = Random.Range(FlyingHeightInterval.x, FlyingHeightInterval.y);
        movement.StandingAltitude = flyingHeight;
        movement.isFlying = true;
		flyingState = FlyingState.FLYING;
    }

    /// <summary>
    /// Destroys the base move and idle behaviours before replacing them with flyer versions.
    /// </summary>
    protected override void SetBehaviours()
    {
        base.SetBehaviours();
        moveBehaviour.Destroy();
        idleBehaviour.Destroy();

        moveBehaviour = new FlyerMoveBehaviour(this);
        idleBehaviour = new FlyerIdleBehaviour(this);
    }

    protected override void DestroyBehaviours()
    {
        base.DestroyBehaviours();
    }

    private void OnDestroy()
    {
        // Clearing the property unsubscribes the bird from its tree.
        targetTree = null;
        base.OnDestroy();
    }

    protected void Update()
    {
        stuck = false;
        base.Update();
        DebugDrawLines();
    }

    private void DebugDrawLines()
    {
        if (targetTree != null)
        {
            Debug.DrawLine(trans.position, targetTree.TransformPoint(birdPlacement.localPosition), Color.green);
            Debug.DrawLine(trans.position, targetTree.Positions, Color.blue);
        }
    }

    /// <summary>
    /// Calling this claims the nearest free tree and returns its perch point in world space. It
    /// falls back to the base behaviour when there is no controller or no free tree.
    /// </summary>
    public override Vector3 GetPositionInRange(float range, float minDist, bool fromBiosphere = true)
    {
        if (treeController != null)
        {
            TreeObjectInstance t = treeController.NearestAvailableTree(trans.position.XZ());
            if (t != null)
            {
                targetTree = t;
                return targetTree.TransformPoint(birdPlacement.localPosition);
            }
        }
        return base.GetPositionInRange(range, minDist, fromBiosphere);
    }

    public void StopInTree(TreeObjectInstance tree)
    {
        targetTree = tree;
        treePosition = tree.CollisionPosition.XYZ();
        Vector3 target = targetTree.TransformPoint(birdPlacement.localPosition);
        Vector3 forward = targetTree.TransformRotation(birdPlacement.localRotation) * Vector3.forward;
        forward.Normalize();
        // The approach point sits 5 units behind the perch along the perch's forward. Example: a
        // perch at (10, 3, 0) facing +z gives (10, 3, -5).
        originalTarget = target - forward * 5;
        movement.StandingAltitude = targetTree.GetBirdPlacementAltitude(birdPlacement.localPosition);
		flyingState = FlyingState.FLYING_IN;
    }

    public void FlyOffTree()
    {
        targetTree = null;
        PlayAnimation(null, 0.2f, false, 0);
        // Example: a bird at (3, 2, 4) with the tree at the origin gets a horizontal direction of
        // (0.6, 0, 0.8), flies toward (6, 2, 8), and is shifted 2 units to its left.
        Vector3 position = trans.position - treePosition;
        position.y = 0;
        position = trans.position + position.normalized * 5 - trans.right * 2;
        movement.RunTo(position);
        movement.StandingAltitude = flyingHeight;
		flyingState = FlyingState.FLYING;
        state = AnimationState.MOVE;

        SimplyAudio.Instance.PlayEffect(animalGameObject.AnimalAudioHub.FlyOff);
    }

    public void TreeDestroyed()
    {
        FlyOffTree();
    }

    public void FlyToNearestTree()
    {
        state = AnimationState.MOVE;
        movement.RunTo(GetPositionInRange(2, 2));
    }

    public void FlyAround()
    {
        state = AnimationState.MOVE;
        // Calls the base version directly, so no tree is claimed.
        movement.RunTo(base.GetPositionInRange(2, 2));
    }

    protected override void SwitchState(AnimationState state)
    {
        // Keeps the old state so the switch can detect entry into MOVE.
        AnimationState oldState = this.state;
        base.SwitchState(state);
        if (oldState != AnimationState.MOVE && state == AnimationState.MOVE)
        {
            FlyOffTree();
        }
    }
}
