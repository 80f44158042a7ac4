/*
 * Shows one language choice with its flag, its name and a tick when it is the current localization
 * language.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class LanguageItem : MonoBehaviour {
	[System.Serializable]
	public class AssignObjects {
		public Image flag;
		public Text name;
		public GameObject tickIcon;
	}
	public AssignObjects assignObjects = new AssignObjects();
	public string languageName;
	public string languageCode;
	public bool isCurrentLanguage;

	public void Set(string languageName, string languageCode) {
		this.languageName = languageName;
		this.languageCode = languageCode;
		this.isCurrentLanguage = LocalizationManager.CurrentLanguage == languageName ? true : false;
		GetComponent<SetLanguage>()._Language = languageName;

		// The flag sprite is loaded from Resources using the language code as its name.
		assignObjects.flag.sprite = Resources.Load<Sprite>(languageCode);
		assignObjects.name.text = languageName;
		assignObjects.tickIcon.SetActive(isCurrentLanguage);
	}

	/// <summary>
	/// After SetLanguage switches the language, every LanguageItem in the scene runs Set again, so
	/// only the newly current entry keeps its tick. That loop also covers this item, so its own Set
	/// call above runs twice.
	/// </summary>
	public void OnClick() {
		GetComponent<SetLanguage>().OnClick();

		Set(languageName, languageCode);

		LanguageItem[] languageItems = FindObjectsOfType<LanguageItem>();
		for (int i = 0; i < languageItems.Length; i ++) {
			languageItems[i].Set(languageItems[i].languageName, languageItems[i].languageCode);
		}
	}
}
