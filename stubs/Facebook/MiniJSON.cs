// Stand-in for the Facebook SDK's MiniJSON (Facebook.MiniJSON): the namespace the scripts import; nothing calls Json.
namespace Facebook.MiniJSON
{
	public static class Json
	{
	}
}
