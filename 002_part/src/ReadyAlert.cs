/*
 * Shows a pre-match 3-2-1-GO countdown overlay, hides it, then runs a callback. Show plays the
 * show clip and, after 0.7 s, starts SetRemainingTime repeating each second; the final tick
 * schedules the hide clip and then the callback.
 */
using ExtensionPlugins;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ReadyAlert : MonoBehaviour
{
    public Text timeRemaining;
    private Animation animation;
    private Action onShowComplete;
    /// <summary>
    /// Reset to 3 each time the countdown starts; each tick shows the value first, then decrements
    /// it.
    /// </summary>
    private int currentTime = 3;

    private void Awake()
    {
        this.animation = base.GetComponent<Animation>();
    }

    public void Show(Action onComplete = null)
    {
        AudioController.Instance.PlaySound("snd_showHide_2");
        this.onShowComplete = onComplete;
        this.animation.clip = this.animation.GetClip("ReadyAlertShow");
        this.animation.Play();
        Extension.WaitAndDo(0.7f, delegate
        {
            currentTime = 3;
            base.InvokeRepeating("SetRemainingTime", 0f, 1f);
        }, this, false);
    }

    private void SetRemainingTime()
    {
        this.timeRemaining.transform.parent.GetComponent<Animation>().Play();
        // Timeline from Show: 3 at 0.7 s, 2 at 1.7 s, 1 at 2.7 s, GO at 3.7 s, hide at 4.7 s,
        // callback at 5.2 s. CancelInvoke with no arguments stops every Invoke on this component,
        // which ends the repeat.
        if (this.currentTime <= 0)
        {
            AudioController.Instance.PlaySound("snd_go", 2f);
            this.timeRemaining.text = "GO!!!";
            base.CancelInvoke();
            Extension.WaitAndDo(1f, delegate
            {
                AudioController.Instance.PlaySound("snd_showHide_2");
                this.animation.clip = this.animation.GetClip("ReadyAlertHide");
                this.animation.Play();
                Extension.WaitAndDo(0.5f, delegate
                {
                    // The callback is cleared after running, so it fires once per Show.
                    if (this.onShowComplete != null)
                    {
                        this.onShowComplete();
                        this.onShowComplete = null;
                    }
                }, this, false);
            }, this, false);
        }
        else
        {
            AudioController.Instance.PlaySound("snd_readyCountdown", 4f);
            this.timeRemaining.text = this.currentTime.ToString();
        }
        this.currentTime--;
    }
}
