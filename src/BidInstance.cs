/*
 * A pop-up offer bubble that shows a bid with a portrait and a painting, and lets the player
 * accept it, deny it or haggle before a timer runs out. Create instantiates a prefab, and Setup
 * fills the texts and images and stores the finish callback. PlaySequence registers the bubble
 * with the parent sound script, nudges the bid at random and wires the three buttons. It then
 * animates scale, progress bar and vertical slide each frame until a button, Cancel or the timer
 * ends the loop. After that it calls the callback and sends OnBubbleLifeTimeEnd upwards, at once
 * on timeout or after a shrinking fade-out when interrupted.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Analytics;

public class BidInstance : NotificationInstance
{
	[SerializeField] private Image portraitImage;
	[SerializeField] private RawImage paintingImage, landscapeImage;
	[SerializeField] private Text header;
	[SerializeField] private Text content;
	[SerializeField] private Text bid;
	[SerializeField] private Button acceptButton, denyButton, haggleButton;
	[SerializeField] private ProgressBar progressBar;

	private delegate void Del();
	/// <summary>
	/// Invoked once when the play loop ends, for accept, deny, cancel or timeout alike; its bool
	/// result is ignored here.
	/// </summary>
	public delegate bool OnFinish(BidInstance bid);
	private OnFinish onFinish;

	public AudioSource bidSource;
	private UISoundScript soundSystem;

	[SerializeField]
	[Tooltip("Height of the box excluding the content textbox")]
	private float baseHeight = 200;
	
	/// <summary>
	/// Raised by the haggle listener after the bid and label have already been updated.
	/// </summary>
	public readonly UnityEvent OnHaggleFail = new UnityEvent();
	public readonly UnityEvent OnHaggleSuccess = new UnityEvent();

	private string formatString;

	public bool accepted { get; private set; }
	public int bidAmount { get; private set; }
	[SerializeField]
	private int maxHaggles = 3;
	public int nHaggles { get; private set; }

	/// <summary>
	/// Chance that a haggle raises the bid. Each success multiplies it by the falloff, so with the
	/// defaults it goes 0.9, 0.72, 0.576.
	/// </summary>
	[SerializeField]
	private float initalSuccessRate = 0.9f;
	[SerializeField]
	private float successFalloffFactor = 0.8f;

	/// <summary>
	/// Set by the accept and deny buttons or by Cancel; it ends the loop early and selects the
	/// fade-out path.
	/// </summary>
	private bool interrupted;

	void Start()
	{
		// Starts muted; Update turns the volume up once this bubble is first in the sound system's
		// bid list.
		bidSource.volume = 0;
	}

	private void Update()
	{
		// Grows the bubble with its text: the fixed part plus the content label's current rendered
		// height.
		popupBubble.sizeDelta = new Vector2(popupBubble.sizeDelta.x, baseHeight + content.rectTransform.rect.height);

		// Only the front bubble of bidBubbles becomes audible; later ones stay silent until
		// earlier ones are removed in OnDestroy.
		if (soundSystem.bidBubbles.First.Value == this)
		{		
			 bidSource.volume = 1;
		}
	}
	
	private void Setup(string header, string content, Sprite portrait, Texture painting, bool isPortrait, float duration, int bid, OnFinish onFinish)
	{
		this.header.text = header;
		this.content.text = content;
		this.bidAmount = bid;
		// The label's authored text is kept as the format template before it is overwritten, and
		// every later bid update formats through formatString.
		this.formatString = this.bid.text;
		this.bid.text = string.Format(formatString, bid);
		this.portraitImage.sprite = portrait;
		// Only one frame is shown: the one matching the painting's orientation, with the other
		// frame's parent hidden.
		if(isPortrait)
		{
			this.paintingImage.texture = painting;
			paintingImage.transform.parent.gameObject.SetActive(true);
			landscapeImage.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			this.landscapeImage.texture = painting;
			landscapeImage.transform.parent.gameObject.SetActive(true);
			paintingImage.transform.parent.gameObject.SetActive(false);
		}

		this.duration = duration;
		accepted = false;

		this.onFinish = onFinish;
	}

	public static BidInstance Create(BidInstance prefab, string header, string content, Sprite portrait, Texture painting, bool isPortrait, float duration, int bid, OnFinish onFinish)
	{
		BidInstance instance = Instantiate(prefab);
		instance.Setup(header, content, portrait, painting, isPortrait, duration, bid, onFinish);
		return instance;
	}

	public override IEnumerator PlaySequence(Transform followPoint)
	{
		float startTime = Time.time;
		
		// Registration order in bidBubbles decides which bubble Update lets be heard.
		soundSystem = GetComponentInParent<UISoundScript>();
		soundSystem.bidBubbles.AddLast(this);

		interrupted = false;

		// The stored bid is varied by ±10% and rounded up, so 1000 becomes something from 900 to
		// 1100.
		bidAmount = Mathf.CeilToInt(bidAmount * Random.Range(0.9f, 1.1f));
		bid.text = string.Format(formatString, bidAmount);

		acceptButton.onClick.AddListener(
			delegate
			{
				accepted = true;
				this.interrupted = true;
				Analytics.CustomEvent("bidInteractions", new System.Collections.Generic.Dictionary<string, object>
				{
					{"bid", "accepted"}
				});
			});
		
		haggleButton.onClick.AddListener(
			delegate
			{
				// On success the bid is scaled by 1.01–1.2, truncated and raised by 1, so even
				// tiny bids rise (1000 × 1.05 gives 1051). On failure it is scaled by 0.7–1.0 and
				// truncated (1000 × 0.85 gives 850). Only failures count toward maxHaggles.
				if(Random.Range(0f, 1f) < initalSuccessRate)
				{
					initalSuccessRate *= successFalloffFactor;
					bidAmount = (int)(bidAmount * Random.Range(1.01f, 1.2f)) + 1;
					bid.text = string.Format(formatString, bidAmount);
					OnHaggleSuccess.Invoke();
					
					GetComponent<Animator>().SetTrigger("Bid_Raised");
				}
				else
				{
					nHaggles++;
					bidAmount = (int)(bidAmount * Random.Range(0.7f, 1.0f));
					bid.text = string.Format(formatString, bidAmount);
					OnHaggleFail.Invoke();

					GetComponent<Animator>().SetTrigger("Bid_Lowered");

					if (nHaggles >= maxHaggles)
					{
						haggleButton.interactable = false; 
					}
				}
			});
		
		denyButton.onClick.AddListener(
			delegate
			{
				accepted = false;
				this.interrupted = true;
				Analytics.CustomEvent("bidInteractions", new System.Collections.Generic.Dictionary<string, object>
				{
					{"bid", "denied"}
				});
			});
		
		
		// Pointer enter and exit on the bubble toggle IsBeingHeld through an EventTrigger added at
		// runtime.
		EventTrigger.TriggerEvent holdMouse = new EventTrigger.TriggerEvent();
		holdMouse.AddListener(delegate(BaseEventData d) { Debug.Log("ET"); IsBeingHeld = true; });
		
		EventTrigger.TriggerEvent leaveMouse = new EventTrigger.TriggerEvent();
		leaveMouse.AddListener(delegate(BaseEventData d) { Debug.Log("LV"); IsBeingHeld = false; });
		
		EventTrigger trigger = popupBubble.gameObject.AddComponent<EventTrigger>();
		trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter, callback = holdMouse });
		trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerExit, callback = leaveMouse });
		
		while (!interrupted && Time.time - startTime < duration)
		{
			// t rises 0→1 over the first popupTime seconds, holds at 1, then falls to 0 over the
			// last popupTime. With duration 10 and popupTime 0.5, t is 0.5 at 0.25 s and again at
			// 9.75 s.
			float t = Mathf.Clamp01((Time.time - startTime) / popupTime) * (1f - Mathf.Clamp01((Time.time - startTime - duration + popupTime) / popupTime));
			float scale = popupCurve.Evaluate(t);

			// Remaining fraction measured against the time between the two pop animations. With
			// duration 10 and popupTime 0.5 the divisor is 9, so at 4.5 s delta is 0.5.
			progressBar.delta = 1f - (Time.time - startTime) / (duration - popupTime * 2f);
			popupBubble.localScale = new Vector3(scale, scale, 1);

			// Eases toward feedDisplayTargetY, faster when farther away: at 100 units the lerp
			// factor is (3 + 5) × deltaTime.
			popupBubble.anchoredPosition = new Vector2(popupBubble.anchoredPosition.x, Mathf.Lerp(popupBubble.anchoredPosition.y, feedDisplayTargetY, ((Mathf.Abs(feedDisplayTargetY - popupBubble.anchoredPosition.y) * 0.03f) + 5f) * Time.deltaTime));

			yield return null;
		}
		// The callback runs before any fade-out, so the caller sees accepted as soon as the loop
		// ends.
		onFinish(this);
		if(interrupted)
		{
			StartCoroutine(InterruptFadeout());
		}
		else
		{
			Analytics.CustomEvent("bidInteractions", new System.Collections.Generic.Dictionary<string, object>
			{
				{"bid", "missed"}
			});
			// On timeout t has already returned to 0, so the bubble is reported as ended straight
			// away.
			SendMessageUpwards("OnBubbleLifeTimeEnd", this);
		}
	}

	/// <summary>
	/// Plays popupCurve backwards from 1 to 0 over popupTime while the slide easing keeps going,
	/// then reports the end.
	/// </summary>
	private IEnumerator InterruptFadeout()
	{
		float startTime = Time.time;
		float t;
		while ((t = (Time.time - startTime) / popupTime) < 1f)
		{
			float scale = popupCurve.Evaluate(1 - t);
			popupBubble.localScale = new Vector3(scale, scale, 1);

			popupBubble.anchoredPosition = new Vector2(popupBubble.anchoredPosition.x, Mathf.Lerp(popupBubble.anchoredPosition.y, feedDisplayTargetY, ((Mathf.Abs(feedDisplayTargetY - popupBubble.anchoredPosition.y) * 0.03f) + 5f) * Time.deltaTime));
			yield return null;
		}

		SendMessageUpwards("OnBubbleLifeTimeEnd", this);
	}

	/// <summary>
	/// Only raises the flag; the play loop notices it on its next frame, and accepted is left
	/// unchanged.
	/// </summary>
	public override void Cancel()
	{
		interrupted = true;
	}

	/// <summary>
	/// Keeps the shared bid list free of destroyed bubbles so another one can reach the front.
	/// </summary>
	private void OnDestroy()
	{
		if(soundSystem != null)
		{
			soundSystem.bidBubbles.Remove(this);
		}
	}
}
