/// <summary>
/// Melee weapon that keeps all of the base second-weapon controller's behaviour unchanged.
/// </summary>
public class AxeController: SecondWeaponController
{
	

}
