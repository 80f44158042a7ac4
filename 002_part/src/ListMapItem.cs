/*
 * Lists one map with its localized name and a background image loaded as BG_ followed by the map
 * ID. A click stores the ID for matchmaking and selects the map in GoToBattleDialog.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class ListMapItem : MonoBehaviour {
	public Text mapName;
	public Image image;
	public Image tickIcon;
	public MatchDataController.MapBaseData mapData;

	float selectedScale = 1.15f;

	public void Set(MatchDataController.MapBaseData mapData) {
		this.mapData = mapData;
		mapName.text = ScriptLocalization.Get("Maps/" + mapData.Name);
		image.sprite = Resources.Load<Sprite>("BG_" + mapData.ID);
	}

	public void SetSelected(bool isSelected = true) {
		// A selected map is scaled up by 1.15 on every axis and shows its tick.
		if (isSelected) {
			transform.localScale = new Vector3(selectedScale, selectedScale, selectedScale);
		} else {
			transform.localScale = new Vector3(1, 1, 1);
		}
		tickIcon.gameObject.SetActive(isSelected);
	}

	public void OnClick() {
		MatchMatchingManager.mapSelected = mapData.ID;
		FindObjectOfType<GoToBattleDialog>().SetSelectedMap(mapData.ID);
	}
}
