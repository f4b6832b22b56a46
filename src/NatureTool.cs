/*
 * Base for the nature tools, with empty selection and touch hooks that subclasses override. Start
 * caches the tool and animal controllers. A helper notifies every animal within a fixed radius of
 * a world point.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class NatureTool : MonoBehaviour

{
    const float TOOL_RADIUS = 10f;

    protected ToolController toolController;
    protected AnimalController animalController;

    public void Start()
    {
        toolController = ToolController.Instance;
        animalController = AnimalController.Instance;
    }

    public virtual void Selected(bool selectedByUser = true)
    {}

    public virtual void Unselected()
    {}

    public virtual void Begin(STTouch touch)
    {}

    public virtual void BeginDrag(STTouch touch)
    {}

    public virtual void Continue(STTouch touch)
    {}

    public virtual void End() {}

    public virtual void OnLeftOverRelease(STTouch touch)
    {}

    public virtual bool CaptureTouch(STTouch touch)
    {
        // By default every touch is accepted.
        return true;
    }

    protected void InteractWithAnimals(Vector3 worldPos)
    {
        // The area query uses only the X and Z coordinates with a radius of 10, so height
        // differences do not exclude animals.
        List<AnimalObjectInstance> animals = animalController.GetAnimalsInArea(Vec3.XZ(worldPos), TOOL_RADIUS);
        var c = animals.Count;
        for (int i = 0; i < c; ++i )
        {
            animals[i].ToolInteractionAt(worldPos);
        }
    }
}
