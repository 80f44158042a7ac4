/*
 * Shows one gemstone with its name, level and localized effect description, in either a horizontal
 * or a vertical layout. Both layouts contain their own GemstoneController, which is filled as a
 * non-interactive tile that shows the quantity. Clicks are passed to an optional callback, and
 * during the select-gemstone tutorial they also move the tutorial on to the next step.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;
using CodeStage.AntiCheat.ObscuredTypes;

public class GemstoneInDetailController : MonoBehaviour
{
	public GemstoneDataController.GemstoneData gemstoneData;
	public GemstoneDataController.GemstoneType gemstoneType;
	Action<GemstoneInDetailController> onClick;
	
	[Serializable]
	public class AssignObjects
	{
		[Serializable]
		public class Horizontal
		{
			public GameObject root;
			public GemstoneController gemstoneController;
			public Text name;
			public Text description;
		}
		public Horizontal horizontal = new Horizontal();
		
		[Serializable]
		public class Vertical
		{
			public GameObject root;
			public GemstoneController gemstoneController;
			public Text name;
			public Text level;
			public Text description;
		}
		public Vertical vertical = new Vertical();
	}
	public AssignObjects assignObjects = new AssignObjects();
	
	ObscuredBool enableInteractive = true;

	public void Set(string gemstoneID, bool isHorizontal = true, Action<GemstoneInDetailController> onClick = null)
	{
		// Looks the gemstone up by ID in the data controller and uses the data overload below.
		Set(Singleton<GemstoneDataController>.Instance.GetGemstoneData(gemstoneID), isHorizontal, onClick);
	}
	
	public void Set(GemstoneDataController.GemstoneData gemstoneData, bool isHorizontal = true, Action<GemstoneInDetailController> onClick = null)
	{
		this.gemstoneData = gemstoneData;
		this.onClick = onClick;
		
		assignObjects.horizontal.root.SetActive(isHorizontal);
		// Only one layout root is active at a time, and only the active layout's fields are
		// filled.
		assignObjects.vertical.root.SetActive(!isHorizontal);

		// The value is inserted in green in place of <value>, with "%" after it for percent
		// values. For example, a description of "Increase Damage <value>" with value 10 as a
		// percent becomes "Increase Damage <color=...>10%</color>" before the words are localized.
		string description = gemstoneData.Description.ToString().Replace("<value>", "<color=" + GameContrants.Colors.Green_Hex + ">" + gemstoneData.Value + (gemstoneData.IsPercentValue == true ? "%" : string.Empty) + "</color>");
		// Known English effect words are then replaced by their localized text, one after another.
		// The multi-word terms are listed as whole phrases so they are translated as one term.
		description = description.Replace("Increase", ScriptLocalization.Get("Increase"));
		description = description.Replace("Damage", ScriptLocalization.Get("Damage"));
		description = description.Replace("Fire Rate", ScriptLocalization.Get("Fire Rate"));
		description = description.Replace("Attack Speed", ScriptLocalization.Get("Attack Speed"));
		description = description.Replace("Accuracy", ScriptLocalization.Get("Accuracy"));
		description = description.Replace("Critical", ScriptLocalization.Get("Critical"));
		description = description.Replace("Health", ScriptLocalization.Get("Health"));
		description = description.Replace("Armor", ScriptLocalization.Get("Armor"));
		description = description.Replace("Dodge", ScriptLocalization.Get("Dodge"));
		description = description.Replace("Move Speed", ScriptLocalization.Get("Move Speed"));

		if (isHorizontal == true)
		{
			// The arguments make the tile non-interactive, show its quantity and hide its upgrade
			// alert.
			assignObjects.horizontal.gemstoneController.Set(gemstoneData, false, true, false);
			assignObjects.horizontal.name.text = "<color=#FFED00FF>" + ScriptLocalization.Get(gemstoneData.Name) + "</color>" + "<color=#FFAE00FF> Lv " + gemstoneData.Level + "</color>";
			assignObjects.horizontal.description.text = description;
		}
		else
		{
			assignObjects.vertical.gemstoneController.Set(gemstoneData, false, true, false);
			assignObjects.vertical.name.text = ScriptLocalization.Get(gemstoneData.Name);
			assignObjects.vertical.level.text = "Lv " + gemstoneData.Level;
			assignObjects.vertical.description.text = description;
		}

		// With no callback the ButtonController is disabled, so the whole row stops reacting to
		// clicks.
		if (onClick == null)
		{
			GetComponent<ButtonController>().enabled = false;
		}
	}

	public void OnClick()
	{
		if (enableInteractive == false)
		{
			return;
		}
		// While the select-gemstone step is active, the step is hidden. After 0.6 seconds, the
		// back-to-home step is shown if UIMenuController.CheckTutorial(false) returns true. The
		// delayed call is tied to the GemstoneDialog found in the scene.
		if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_SelectGemstoneToSet)
		{
			TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_SelectGemstoneToSet, true, true);
			ExtensionPlugins.Extension.WaitAndDo(0.6f, () =>
				{
					if (UIMenuController.CheckTutorial(false))
					{
						TutorialController.Show(TutorialDataController.TutorialID.Tutorial_BackToHomeMenuFromGemstonePanel);
					}
				}, FindObjectOfType<GemstoneDialog>());
		}

		// The callback runs right away, so it is not held back by the tutorial delay above.
		if (onClick != null)
		{
			onClick(this);
		}
	}
}
