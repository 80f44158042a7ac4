// Stand-in for the Facebook SDK's result types (Facebook.Unity): what the callbacks of FB receive.
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	public interface IAppRequestResult : IResult
	{
		string RequestID { get; }
		IEnumerable<string> To { get; }
	}

	public interface IGraphResult : IResult
	{
		IList<object> ResultList { get; }
	}

	internal class FacebookResult : ILoginResult, IShareResult, IAppRequestResult, IGraphResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
		public string PostId { get; set; }
		public string RequestID { get; set; }
		public IEnumerable<string> To { get; set; }
		public IList<object> ResultList { get; set; }

		public FacebookResult() : this(new Dictionary<string, object>())
		{
		}

		public FacebookResult(Dictionary<string, object> data)
		{
			ResultDictionary = data;
			RawResult = Json.Serialize(data);
			var list = data.TryGetValue("data", out object inner) ? inner as IList<object> : null;
			ResultList = list ?? new List<object>();
		}

		public override string ToString()
		{
			return Error ?? RawResult;
		}
	}
}
