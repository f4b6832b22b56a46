using UnityEngine;

/// <summary>
/// Terrestrial movement behaviour representing a walking state
/// </summary>
public class TerrestrialWalkBehaviour : TerrestrialBaseBehaviour
{
	public TerrestrialWalkBehaviour(TerrestrialBehaviour context) : base (context)
	{}
	
	public override void Start()
	{
		// permitimos el cambio de comportamiento
		CanThink = true;

		// lanzamos la caminata
		movement.WalkTo(context.GetPositionInRange(5, 2));
	}

	public override void Update()
	{
		context.BehaviourChangerUpdate();
		context.CheckStuck();
	}

	public override bool End()
	{
		return base.End();
	}
}
