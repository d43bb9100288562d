/*
 * A timed bill notification bubble that shows a header, a balance, the money left and an icon
 * picked by severity. Create instantiates a prefab, and Setup fills the texts and loads the icon
 * sprite from Resources. PlaySequence scales the bubble in and out along popupCurve and eases it
 * toward feedDisplayTargetY until Cancel or the duration ends the loop. On timeout it reports
 * OnBubbleLifeTimeEnd upwards at once. After Cancel it first runs a reverse-curve fade-out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BillsInstance : NotificationInstance
{
	public enum NotificationType
	{
		Info, Warning, Critical
	}

	[SerializeField]
	private Image notificationTypeImage;
	[SerializeField]
	private Image contentContextImage;
	[SerializeField]
	private Text header;
	[SerializeField]
	private Text balanceText;
	[SerializeField]
	private Text moneyLeftText;

	private float minHeight;

	private bool canceled;

	private void Setup(string header, string balance, string moneyLeft, NotificationType type, Sprite context, float duration, bool cancelable)
	{
		minHeight = popupBubble.sizeDelta.y;

		this.header.text = header;
		this.balanceText.text = balance;
		this.moneyLeftText.text = moneyLeft;
		this.duration = duration;
		// Each severity loads its own sprite path; a value outside the three cases leaves the
		// prefab's sprite in place.
		switch(type)
		{
			case NotificationType.Info:
				notificationTypeImage.sprite = Resources.Load<Sprite>("UI/TooltipImage");
				break;
			case NotificationType.Warning:
				notificationTypeImage.sprite = Resources.Load<Sprite>("UI/AlertImage");
				break;
			case NotificationType.Critical:
				notificationTypeImage.sprite = Resources.Load<Sprite>("UI/NotificationImage");
				break;
		}
		contentContextImage.sprite = context;
	}

	public static BillsInstance Create(BillsInstance notificationPrefab, string header, string balance, string moneyLeft, float duration, NotificationType typeImage, Sprite contextImage, bool cancelable)
	{
		BillsInstance notificationInstance = Instantiate(notificationPrefab);
		notificationInstance.Setup(header, balance, moneyLeft, typeImage, contextImage, duration, cancelable);
		return notificationInstance;
	}

	public override IEnumerator PlaySequence(Transform followPoint)
	{
		canceled = false;
		float startTime = Time.time;
		// The loop runs each frame until canceled or until duration seconds have passed since it
		// started.
		while (!canceled && Time.time - startTime < duration)
		{
			// The envelope ramps up during the first popupTime seconds and back down during the
			// last popupTime seconds, reaching 0 right as the duration ends.
			float t = Mathf.Clamp01((Time.time - startTime) / popupTime) * (1f - Mathf.Clamp01((Time.time - startTime - duration + popupTime) / popupTime));
			float scale = popupCurve.Evaluate(t);

			popupBubble.localScale = new Vector3(scale, scale, 1);

			popupBubble.anchoredPosition = new Vector2(popupBubble.anchoredPosition.x, Mathf.Lerp(popupBubble.anchoredPosition.y, feedDisplayTargetY, ((Mathf.Abs(feedDisplayTargetY - popupBubble.anchoredPosition.y) * 0.03f) + 5f) * Time.deltaTime));

			yield return null;
		}

		// A cancel stops the loop mid-animation, so the bubble still needs to shrink; a timeout
		// has already shrunk it.
		if(canceled)
		{
			StartCoroutine(InterruptFadeout());
		}
		else
		{
			SendMessageUpwards("OnBubbleLifeTimeEnd", this);
		}
	}

	/// <summary>
	/// Only sets the flag; PlaySequence reacts on its next frame.
	/// </summary>
	public override void Cancel()
	{
		canceled = true;
	}

	private IEnumerator InterruptFadeout()
	{
		float startTime = Time.time;
		float t;
		// t goes from 0 to 1 over popupTime, and the curve is read at 1 − t so the scale runs back
		// down.
		while ((t = (Time.time - startTime) / popupTime) < 1f)
		{
			float scale = popupCurve.Evaluate(1 - t);
			popupBubble.localScale = new Vector3(scale, scale, 1);

			popupBubble.anchoredPosition = new Vector2(popupBubble.anchoredPosition.x, Mathf.Lerp(popupBubble.anchoredPosition.y, feedDisplayTargetY, ((Mathf.Abs(feedDisplayTargetY - popupBubble.anchoredPosition.y) * 0.03f) + 5f) * Time.deltaTime));
			yield return null;
		}

		SendMessageUpwards("OnBubbleLifeTimeEnd", this);
	}
}
