// A sword: the shared melee behaviour, with sword attack sounds (its ID contains "sword").
public class SwordController : SecondWeaponController
{

}
