using UnityEngine;

/// <summary>
/// Terrestrial movement behaviour representing a running state
/// </summary>
public class TerrestrialRunBehaviour : TerrestrialBaseBehaviour
{
	public TerrestrialRunBehaviour(TerrestrialBehaviour context) : base (context)
	{}

	public override void Start()
	{
		// permitimos el cambio de comportamiento
		CanThink = true;

		// lanzamos la carrera
		movement.RunTo(context.GetPositionInRange(5, 2));
	}

	public override void Update()
	{
		context.BehaviourChangerUpdate();
		context.CheckStuck();
	}
}
