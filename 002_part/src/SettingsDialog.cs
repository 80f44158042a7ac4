// The settings: a row for each language the game is in, the current one ticked.
public class SettingsDialog : DialogController
{
	public override void OnShowDialog()
	{
		foreach (LanguageItem item in GetComponentsInChildren<LanguageItem>())
		{
			item.Set(item.languageName, item.languageCode);
		}
	}
}
