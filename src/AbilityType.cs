/// <summary>
/// Assigns each pilot ability kind a number; the values from ExtendedSidekicks onward are set
/// explicitly, running 8 through 18.
/// </summary>
public enum AbilityType
{
	None,
	BFF_Sidekick,
	TargetingComputer,
	MightySmall,
	FastChargingMissiles,
	IncreasedMissileDamage,
	MoarMissiles,
	ExtendedSidekicks = 8,
	ChibiSidekick = 9,
	IncreasedBulletDamage = 10,
	BossHunter= 11,
	FastReflexes = 12,
	ExtraPowerups = 13,
	BonusCoinDrops = 14,
	IncreasedSpecialWeaponDamage = 15,
	IncreasedParticularWeaponDamage = 16,
	BonusVault = 17,
    MediaSavvy = 18,
}
