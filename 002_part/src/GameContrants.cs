/*
 * Holds shared constants: PlayFab codes and catalog names, UI colors each paired with a hex
 * string, and the weapon type enum.
 */
using UnityEngine;

public class GameContrants : MonoBehaviour
{
    /// <summary>
    /// These are static fields, not const, so they can be reassigned at runtime.
    /// </summary>
    public class PlayFab
    {
        public static string GEM_CODE = "GE";
        public static string GOLD_CODE = "GO";

        public static string GUN_CATALOG = "GUNS";
        public static string SWORD_CATALOG = "SWORDS";
    }

    public class Colors
    {
        public static Color Green = new Color(0, 0.8666667f, 0.21960784f, 1f);
        public static string Green_Hex = "#00FF2CFF";
        public static Color Red = new Color(1f, 0, 0, 1f);
        public static string Red_Hex = "#FF0000FF";
        public static Color Yellow = new Color(1f, 0.972549f, 0, 1f);
        public static string Yellow_Hex = "#FFF800FF";

    }
    public enum WeaponTypes
    {
        Gun,
        SecondWeapon
    }
}
