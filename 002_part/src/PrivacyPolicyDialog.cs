using System;
using UnityEngine;

// Asks the player to agree to the privacy policy once; the answer is kept on the device.
public class PrivacyPolicyDialog : DialogController
{
	const string KEYAGREEPRIVACYPOLICY = "isAgreedPrivacyPolicy";

	public Action onAgreeCompleted;

	public static bool CheckAgreePrivacyPolicy()
	{
		return PlayerPrefs.GetInt(KEYAGREEPRIVACYPOLICY, 0) != 0;
	}

	public void AgreeButtonOnClick()
	{
		PlayerPrefs.SetInt(KEYAGREEPRIVACYPOLICY, 1);
		PlayerPrefs.Save();

		Close(onAgreeCompleted);
	}
}
