// The gem packs bought in the store: the shop on its gem tab.
public class TopUpDialog : ShopDialog
{
	public override void OnShowDialog()
	{
		parameters = new string[] { CategoryType.Gem.ToString() };
		base.OnShowDialog();
	}
}
