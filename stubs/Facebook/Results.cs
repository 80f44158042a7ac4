// Stand-in for the Facebook SDK's result types (Facebook.Unity): what the callbacks of FB receive.
namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	internal class FacebookResult : ILoginResult, IShareResult, IAppRequestResult
	{
		public string Error { get; set; }

		// Nothing here is ever cancelled: there is no dialog to close.
		public bool Cancelled
		{
			get { return false; }
		}
	}
}
