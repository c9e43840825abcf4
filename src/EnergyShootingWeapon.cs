/// <summary>
/// Shooting weapon paid from the owner's energy instead of ammo. It can fire while Energy covers
/// EnergyCost, and each bullet spends the cost through UseCost, ending the attack when payment
/// fails.
/// </summary>
public class EnergyShootingWeapon : ShootingWeapon
{
	public override bool CanExecute()
	{
		if (EnergyInfinite)
			return true;

		int energy = Owner.Energy - EnergyCost;
		
		if (energy < 0) {
			return false;
		}
		
		return true;
	}
	
	//----------------------------------------------------------------------------------------------------
	//	更新不要.
	//----------------------------------------------------------------------------------------------------
	protected override void SubBulletCnt()
	{
		// A failed payment terminates the attack instead of just flagging it.
		if (!UseCost()) {
			Terminate();
		}
	}
}
