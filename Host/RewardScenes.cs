// The Menu's gift, chest, mini game, ranking and shop parts, and the dialogs they open.
using UnityEngine;

public static partial class Scenes
{
	static void AddRewardPanels(UIMenuController menu)
	{
		Add<MiniGamePanel>("MiniGamePanel", menu.transform);
		Add<FirstTopUpPanel>("FirstTopUpPanel", menu.transform);
		Add<TodayPackPanel>("TodayPackPanel", menu.transform);
		Add<OpenTreasureChestPanel>("OpenTreasureChestPanel", menu.transform);
	}
}
