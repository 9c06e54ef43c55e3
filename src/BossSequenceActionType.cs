/// <summary>
/// Lists the kinds of step a boss sequence action can perform.
/// </summary>
public enum BossSequenceActionType
{
	wait,
	animate, 
	shoot,
	changeModels,
	animateSecondaryModels,
	swapSecondaryModels,
	playExplosions,
	playSound,
	stopLoopingSound,
}
