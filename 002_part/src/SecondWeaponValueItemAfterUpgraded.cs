/*
 * Shows one stat gain, such as after an upgrade: a localized title, a tinted background and a
 * signed two-decimal bonus.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecondWeaponValueItemAfterUpgraded : MonoBehaviour 
{
    #region Properties
    public Text txtTitle;
    public Image imgBgTitle;
    public Text txtUpgradeValue;
    #endregion

    #region Main
    /// <summary>
    /// For example, an upgradeValue of 1.5 displays "+1.50".
    /// </summary>
    public void Set(string title, float upgradeValue, Color color)
    {
        txtTitle.text = I2.Loc.ScriptLocalization.Get(title);
        txtUpgradeValue.text = "+" + upgradeValue.ToString("0.00");
        imgBgTitle.color = color;
    }
    #endregion

}
