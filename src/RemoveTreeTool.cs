/*
 * Cuts trees along a touch stroke. Each Begin or Continue maps the touch to the terrain, moves the
 * cut trail there and keeps a swish loop playing. It then queries the native collision system for
 * tree-masked objects within RadianSize. Each hit that resolves to a tree is felled away from the
 * touch point, and a cut effect fires one unit above its base when CutDown accepts.
 */
using UnityEngine;

public class RemoveTreeTool : NatureTool
{
    public float RadianSize = 2f;

    SASource cutLoop;

    void Awake()
    {
    }

    public override void Selected(bool selectedByUser)
    {
        if(selectedByUser)
            SimplyAudio.Instance.PlayEffect(AudioHub.Instance.SelectAxe);
    }

    public override void Unselected()
    {
    }

    public override void Begin(STTouch touch)
    {
        RemoveTrees(touch);
    }

    public override void Continue(STTouch touch)
    {
        RemoveTrees(touch);
    }

    private void RemoveTrees(STTouch touch)
    {
        Vector3 worldPos = toolController.ScreenToMapPosSafe(touch.Position);
        if (worldPos == Vector3.zero) return;
        
        Vector2 p = new Vector2(worldPos.x, worldPos.z);
        
        CutTrail.Instance.GoTo(worldPos);

        cutLoop = SimplyAudio.Instance.PlayLoop(AudioHub.Instance.CutSwish, worldPos, cutLoop);

        // The returned count bounds how many CollisionRegister entries are read after
        // GetCollisionRegister is called.
        int size = NatureLib.TestAllCollisionsMasked(new Vector2(p.x, p.y), this.RadianSize,CollisionMask.Tree);
        
        if (size != 0)
        {
            NatureLib.GetCollisionRegister();

            for (int i = 0; i < size; ++i)
            {
                TreeObjectInstance tree = CollisionRefObject.GetByPtr(NatureLib.CollisionRegister[i]) as TreeObjectInstance; 
                // Only tree objects can be cut, and other objects in range are ignored.
                if (tree != null && tree.MasterObject.Category == NatureObjectCategory.Tree)
                {
                    Vector3 normal = (tree.Positions - worldPos).normalized;
                    // Dropping the vertical part makes the tree fall sideways away from the touch
                    // point.
                    Vector3 dir = new Vector3(normal.x, 0, normal.z);
                    // CutDown returns false for a tree that is already falling, so passing over it
                    // again does not fire the effect twice.
                    if (tree.CutDown(dir))
                    {
                        Vector3 firep = tree.Positions;
                        firep.y += 1;
                        CutEffect.Instance.Fire(firep, dir);
                    }
                }
            }
        }
    }

    public override void End()
    {
    }
}
