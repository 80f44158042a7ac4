/*
 * Shows and awards the daily Facebook share and invite-friends gifts. Set asks
 * GiftCenterDataController whether each gift can still be claimed, then toggles the matching
 * button pair, the alert text and the gift pack icon. Share and InviteFriends run the Facebook
 * action. In its success callback they stamp the server date as the claim day and save to the
 * server. They then call Set again so the entry shows as used, and open OpenGiftPackDialog for
 * that pack.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookGiftPanel : MonoBehaviour
{
	public AssignObjects assignObjects = new AssignObjects ();

	public bool isCanShare;
	public bool isCanInviteFriends;

	public void Set ()
	{
		isCanShare = GiftCenterDataController.Instance.IsCanGetShareFacebookGift ();
		isCanInviteFriends = GiftCenterDataController.Instance.IsCanGetInviteFriendsGift ();

		assignObjects.shareFacebook.shareButton.SetActive (isCanShare);
		assignObjects.shareFacebook.sharedButton.SetActive (!isCanShare);
		// The alert appears only when the gift cannot be claimed, together with the "shared"
		// button.
		assignObjects.shareFacebook.alert.gameObject.SetActive (!isCanShare);
		// The Resources path is the gift pack ID followed by "_Icon". A missing sprite leaves the
		// Image with a null sprite.
		assignObjects.shareFacebook.giftPackIcon.sprite = Resources.Load<Sprite> (GiftCenterDataController.Instance.baseData.dailyShare.GiftPackID + "_Icon");

		assignObjects.inviteFriends.inviteButton.SetActive (isCanInviteFriends);
		assignObjects.inviteFriends.invitedButton.SetActive (!isCanInviteFriends);
		assignObjects.inviteFriends.alert.gameObject.SetActive (!isCanInviteFriends);
		assignObjects.inviteFriends.giftPackIcon.sprite = Resources.Load<Sprite> (GiftCenterDataController.Instance.baseData.dailyInviteFriends.GiftPackID + "_Icon");
	}

	public void Share ()
	{
		FacebookController.Instance.FeedShare (delegate {
			// The claim day is the server's date, the day IsCanGetShareFacebookGift compares with.
			GiftCenterDataController.Instance.dataOnServer.lastDayShareFacebook = Singleton<StatsDataController>.Instance.serverTime.Date.ToString ("s");
			GiftCenterDataController.Instance.SaveDataOnServer (null, null);

			Set ();

			DialogController.Show ("OpenGiftPackDialog", null, null, true, 1f, false).GetComponent<OpenGiftPackDialog> ().Set (GiftCenterDataController.Instance.baseData.dailyShare.GiftPackID);
		}, null);

	}

	public void InviteFriends ()
	{
		FacebookController.Instance.AppRequest (delegate {
			// Mirrors Share: it stores the server date, with the time zeroed and written in "s"
			// format, as the invite claim day.
			GiftCenterDataController.Instance.dataOnServer.lastDayInviteFriend = Singleton<StatsDataController>.Instance.serverTime.Date.ToString ("s");
			GiftCenterDataController.Instance.SaveDataOnServer (null, null);

			Set ();

			DialogController.Show ("OpenGiftPackDialog", null, null, true, 1f, false).GetComponent<OpenGiftPackDialog> ().Set (GiftCenterDataController.Instance.baseData.dailyInviteFriends.GiftPackID);
		}, null);
	}

	/// <summary>
	/// Serializable so the Inspector can assign the UI references, grouped per gift entry.
	/// </summary>
	[System.Serializable]
	public class AssignObjects
	{
		public ShareFacebook shareFacebook = new ShareFacebook ();
		public InviteFriends inviteFriends = new InviteFriends ();

		[System.Serializable]
		public class ShareFacebook
		{
			public Image giftPackIcon;
			public GameObject shareButton;
			public GameObject sharedButton;
			public Text alert;
		}

		[System.Serializable]
		public class InviteFriends
		{
			public Image giftPackIcon;
			public GameObject inviteButton;
			public GameObject invitedButton;
			public Text alert;
		}
	}
}
