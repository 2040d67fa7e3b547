/*
 * Shows one resource type in a widget made of an orb, an icon, a small label, a detail label and
 * an optional info panel, and switches it between a compact Closed look and a wider Opened look.
 * Start finds the child widgets by name, mirrors the layout for the chosen side, applies the first
 * state instantly and then registers the listener, so that other code can push refreshes through
 * UpdateResources. OnDestroy unregisters it from GuiBase. UpdateResources reads values from the
 * in-game players or from the session's integration service and writes them into the label that
 * the current state shows. SetState tweens between the two layouts and then refreshes the text,
 * and Activate toggles between them. Start must run before UpdateResources or SetState, because
 * both use the widget references it caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ResourcesListenerUnity : IResourcesListener
{
	/// <summary>
	/// Turns a per-second income into the per-minute figure that is shown. For example, 0.5 per
	/// second becomes "30". SetState also uses this value as the width of the Closed collider.
	/// </summary>
	private const float ResourceGenerationInfoPeriod = 60f;
	public ResourceType ListenerResourceType;

	public ResourcesListener.ResourceListenerSide ListenerSide;
	/// <summary>
	/// SetState compares against this field, so writing it directly skips the layout change and its
	/// tweens.
	/// </summary>
	public ResourcesListener.ResourceListenerState ListenerState;
	
	private UnityEngine.UI.Image resOrb;
	private UnityEngine.UI.Image resBg;
	private UnityEngine.UI.Image resFrame;
	private UnityEngine.UI.Image icon;
	private UnityEngine.UI.Image iconGhost;
	private UnityEngine.UI.Text labelSmall;
	private UnityEngine.UI.Text labelDetails;
	private GameObject addInfo;

	/// <summary>
	/// Lets the first positive income open the listener only once.
	/// </summary>
	private bool wasFirstIncome = false;
	/// <summary>
	/// The last income per second that was seen, used to spot changes and to decide whether to
	/// animate.
	/// </summary>
	private float oldIncome = 0;

	#region UNITY_EVENTS

	/// <summary>
	/// Unregisters only from GuiBase.
	/// </summary>
	private void OnDestroy()
	{
		RemoveResourceListener();
	}

	// Use this for initialization
	private void Start()
	{
		// The children are looked up by exact name, so a missing child ends in a
		// NullReferenceException here. iconGhost is not looked up; AnimateListener creates it
		// later.
		resOrb = transform.FindChild("Resources-Orb").GetComponent<UnityEngine.UI.Image>();
		resBg = transform.FindChild("Resources-Bg").GetComponent<UnityEngine.UI.Image>();
		resFrame = transform.FindChild("Resources-Frame").GetComponent<UnityEngine.UI.Image>();
		icon = transform.FindChild("Icon").GetComponent<UnityEngine.UI.Image>();
		labelSmall = transform.FindChild("Label").GetComponent<UnityEngine.UI.Text>();
		labelDetails = transform.FindChild("LabelFull").GetComponent<UnityEngine.UI.Text>();

		if (transform.FindChild("AddInfo"))
		{
			addInfo = transform.FindChild("AddInfo").gameObject;
		}

		// The countdown's action refreshes the widget, plays the pulse and arms the timer again
		// with the next delay from the integration service, so it keeps repeating.
		if(addInfo != null && ListenerResourceType == ResourceType.Life)
		{
			addInfo = transform.FindChild ("AddInfo").gameObject;
			CountDown timer = addInfo.GetComponentInChildren<CountDown> ();

			if(Session.IntegrationServiceExists())
			{
				timer.SetTimer(Session.IntegrationService.GetNextWealthUpdateDelay(WealthType.LIVES), RubySetup.WealthUpdateTimeout);
				Debug.Log("Setting lives timer to: " + timer.myTimer);
				timer.action = delegate 
				{
					UpdateResources();
					AnimateListener();
					timer.SetTimer(Session.IntegrationService.GetNextWealthUpdateDelay(WealthType.LIVES), RubySetup.WealthUpdateTimeout);
				};
			}
			else Debug.Log("Integration service is null for timer");
		}

		// For example, the object becomes "ResourceListenerGold" and the icon sprite becomes
		// "gold-icon".
		transform.name = "ResourceListener" + ListenerResourceType;
		icon.SetSpriteName(ListenerResourceType.ToString().ToLower() + "-icon");
		// The Right layout mirrors the Left one: its pivots and x offsets are flipped.
		if (ListenerSide == ResourcesListener.ResourceListenerSide.Right)
		{
			resFrame.SetPivot(UIWidget.Pivot.Right);
			resBg.SetPivot(UIWidget.Pivot.Right);
			labelDetails.SetPivot(UIWidget.Pivot.Right);
			resFrame.SetPosition(new Vector2(30f, 0f));
			resBg.SetPosition(new Vector2(20f, 0f));
			labelDetails.SetPosition(new Vector2(-30f, 0f));
			if (addInfo != null)
			{
				addInfo.SetPosition(new Vector2(-119f, -1f));
			}
		}
		else
		{
			resFrame.SetPivot(UIWidget.Pivot.Left);
			resBg.SetPivot(UIWidget.Pivot.Left);
			labelDetails.SetPivot(UIWidget.Pivot.Left);
			resFrame.SetPosition(new Vector2(-30f, 0f));
			resBg.SetPosition(new Vector2(-20f, 0f));
			labelDetails.SetPosition(new Vector2(30f, 0f));
			if (addInfo != null)
			{
				addInfo.SetPosition(new Vector2(75f, -1f));
			}
		}

		if (ListenerState == ResourcesListener.ResourceListenerState.None)
		{
			// A None state starts Closed, applied without animation.
			SetState(ResourcesListener.ResourceListenerState.Closed, true);
		}
		else
		{
			// ListenerState is reset to None first so that SetState sees a change. If the preset
			// value stayed, newState would equal ListenerState and no layout would be applied.
			ResourcesListener.ResourceListenerState temp = ListenerState;
			ListenerState = ResourcesListener.ResourceListenerState.None;
			SetState(temp, true);
		}

		// Registration comes last because AddResourceListener calls UpdateResources, which needs
		// the cached widgets and the state that was just applied.
		AddResourceListener();
	}
	#endregion

	#region PUBLIC_API
	public override void UpdateResources()
	{
		switch(ListenerResourceType)
		{
			case ResourceType.Wood:
			case ResourceType.Crystal:
			case ResourceType.Energy:
			case ResourceType.Gold:
				if (The.Players != null)
				{
					// Only Crystal and Wood show an income rate; Energy and Gold skip this block.
					if (ListenerResourceType == ResourceType.Crystal || ListenerResourceType == ResourceType.Wood)
					{
						float income = The.Players.Local.GetResourceGenerationSpeedPerSecond(ListenerResourceType);
						// The format rounds to a whole number. For example, 0.26 per second times
						// 60 is 15.6, which shows as "16".
						string incomeString = String.Format("{0:0}", income * ResourceGenerationInfoPeriod);
						string currentResource = The.Players.Local[ListenerResourceType].ToString();
						// The tolerance stops float noise from counting as a change. The pulse
						// plays only when income rose by more than 1 per second: a rise from 2 to
						// 3.5 animates, while a rise from 2 to 2.8 is only recorded.
						if (Math.Abs(oldIncome - income) > 0.0001f)
						{
							if (income - oldIncome > 1f && income > 0)
							{
								AnimateListener();
							}
							oldIncome = income;
						}

						// The first positive income opens a Crystal listener. For Wood, only the
						// flag is set.
						if (income > 0 && !wasFirstIncome)
						{
							if (ListenerResourceType != ResourceType.Wood)
							{
								SetState(ResourcesListener.ResourceListenerState.Opened, false);
							}
							wasFirstIncome = true;
						}

						// Only the label for the current state is written, so the hidden label
						// keeps old text. SetState calls UpdateResources afterwards for this
						// reason.
						if(ListenerState != ResourcesListener.ResourceListenerState.Opened)
						{
							labelSmall.text = currentResource;
						}
						else
						{
							if (Math.Abs(income) > 0.0001f)
							{
								// The income part is wrapped in a bracketed hex color tag that [-]
								// closes. For example: "120 [4CF8FF](+16/<localized min>)[-]".
								labelDetails.SetText(currentResource + " [4CF8FF](+" + incomeString + "/" + Localization.Get("min") + ")[-]");
							}
							else
							{
								labelDetails.SetText(currentResource + " [4CF8FF](+" + incomeString + "/" + Localization.Get("min") + ")[-]");
							}
						}
						
					}
				}

				// Gold falls back from the in-game player to the session player, then to a
				// placeholder. The placeholder differs between the small and detail labels.
				if (ListenerResourceType == ResourceType.Gold)
				{
					if (ListenerState != ResourcesListener.ResourceListenerState.Opened)
					{
						if (The.Players != null)
						{
							labelSmall.text = The.Players.Local[ListenerResourceType].ToString();
						}
						else if (Session.sessionPlayer != null)
						{
							labelSmall.text = Session.sessionPlayer.CurrentGold.ToString();
						}
						else
						{
							labelSmall.text = "?";
						}
					}
					else
					{
						if (The.Players != null)
						{
							labelDetails.text = The.Players.Local[ListenerResourceType].ToString();
						}
						else if (Session.sessionPlayer != null)
						{
							labelDetails.text = Session.sessionPlayer.CurrentGold.ToString();
						}
						else
						{
							labelDetails.text = "???";
						}
					}
				}

				if (ListenerResourceType == ResourceType.Energy)
				{
					string energyStr = "0%";
					// Energy needs the human player's hero, otherwise it shows "0%". The format
					// rounds, so 87.6 shows as "88%".
					if (The.Players != null && The.Players.Human.Hero != null)
					{
						energyStr = String.Format("{0:0}%", The.Players.Human.Hero.attackable.Energy);
					}

					if (ListenerState != ResourcesListener.ResourceListenerState.Opened)
					{
						labelSmall.text = energyStr;
					}
					else
					{
						labelDetails.text = energyStr;
					}
				}

				break;
			
			case ResourceType.Ruby:
			case ResourceType.Life:
			case ResourceType.Star:
			case ResourceType.PremiumAccount:
			case ResourceType.Gift:

				// This group is refreshed only when an integration service exists, and not in the
				// editor outside play mode. Star is handled further down in either case.
				if(Session.IntegrationServiceExists())
				{
					if(!Application.isEditor || Application.isPlaying)
					{
						if(ListenerResourceType == ResourceType.Life)
						{
							// Life is hidden for premium accounts and PremiumAccount is shown only
							// for them, so at most one of the two widgets is visible.
							if(Session.IntegrationService.IsPremiumAccount())
							{
								NGUITools.SetActive(gameObject, false);
							}
							else
							{
								NGUITools.SetActive(gameObject, true);
							}

							int lives = Session.IntegrationService.Get(WealthType.LIVES);
							// Below the maximum, both labels show the count and the timer panel is
							// shown. At the maximum, the detail label shows localized text and the
							// panel is hidden. For example, with MaxLives 5 and 3 lives, both
							// labels show "3".
							if(lives < RubySetup.MaxLives)
							{
								labelSmall.text = lives.ToString();
								labelDetails.text = lives.ToString();
								if (addInfo != null) NGUITools.SetActive(addInfo.gameObject, true);
							}
							else
							{
								labelSmall.text = lives.ToString();
								labelDetails.text = Localization.Get("MaxLives");
								if (addInfo != null) NGUITools.SetActive(addInfo.gameObject, false);
							}
						}
						if(ListenerResourceType == ResourceType.PremiumAccount)
						{
							if(Session.IntegrationService.IsPremiumAccount())
							{
								NGUITools.SetActive(gameObject, true);
							}
							else
							{
								NGUITools.SetActive(gameObject, false);
							}

							labelSmall.text = Localization.Get("HasVipSmall");
							labelDetails.text = Localization.Get("HasVipBig");
						}
						if(ListenerResourceType == ResourceType.Gift)
						{
							labelSmall.text = Session.IntegrationService.CurrentGifts.Count.ToString();
							labelDetails.text = Session.IntegrationService.CurrentGifts.Count.ToString();
						}
						if(ListenerResourceType == ResourceType.Ruby)
						{
							labelSmall.text = Session.IntegrationService.Get(WealthType.RUBIES).ToString();
							labelDetails.text = Session.IntegrationService.Get(WealthType.RUBIES).ToString();
						}
					}
				}

				if(ListenerResourceType == ResourceType.Star)
				{
					if(Session.sessionPlayer != null)
					{
						// Shows stars earned and bought over the total for the current campaign,
						// for example "12/30".
						int total = Session.sessionPlayer.GetTotalStars(Session.sessionPlayer.CurrentCampaign);
						int current = Session.sessionPlayer.GetTotalStarsEarnedAndBought(Session.sessionPlayer.CurrentCampaign);
						labelSmall.text = current + "/" + total;
						labelDetails.text = current + "/" + total;
					}
					else
					{
						labelSmall.text = "?/??";
						labelDetails.text = "?/??";
					}
				}

				break;
			
			default:
				// Any type without a case here throws, so a new ResourceType needs its own case.
				throw new System.ArgumentOutOfRangeException();
		}
	}

	public override void RemoveResourceListener()
	{
		GuiBase.RemoveResourceListener(this);
	}

	/// <summary>
	/// When gameLogic exists, the listener joins a per-type list, which is created for the first
	/// listener of that type, and the widget's screen position is stored through the GUI camera.
	/// The text is then refreshed and the listener registers with GuiBase in every case.
	/// </summary>
	public override void AddResourceListener()
	{
		if (The.gameLogic != null)
		{
			if (!The.gameLogic.gui.resourceListeners.ContainsKey(ListenerResourceType))
			{
				The.gameLogic.gui.resourceListeners[ListenerResourceType] = new List<IResourcesListener>();
			}
			// The list does not check for duplicates, so a second call adds the listener twice.
			The.gameLogic.gui.resourceListeners[ListenerResourceType].Add(this);
			The.gameLogic.gui.resourcePositions[ListenerResourceType] = GuiBase.GuiCamera.WorldToScreenPoint(transform.position);
		}
		UpdateResources();
		GuiBase.AddResourceListener(this);
	}

	/// <summary>
	/// Plays a pulse: the widget is set to scale 1.2 and bounces back to 1 over one second. The orb
	/// flashes white when Closed. A copy of the icon doubles in size while it fades out, and the
	/// detail label flashes from green to white when Opened.
	/// </summary>
	public override void AnimateListener()
	{
	 	transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
		TweenScale.Begin(gameObject, 1f, Vector3.one).method = UITweener.Method.BounceIn;
		if (ListenerState == ResourcesListener.ResourceListenerState.Closed)
		{
			TweenColor.Begin(resOrb.gameObject, 1f, resOrb.color).from = new Color(1f, 1f, 1f);
		}
		if(iconGhost == null)
		{
			// The ghost icon is made once as a copy of the icon and reused on later calls.
			iconGhost = NGUITools.AddChild(icon.transform.parent.gameObject, icon.gameObject).GetComponent<UnityEngine.UI.Image>();
		}
		if(iconGhost != null)
		{
			iconGhost.transform.localPosition = icon.transform.localPosition;
			iconGhost.transform.localScale = icon.transform.localScale;
			TweenScale.Begin(iconGhost.gameObject, 1f, iconGhost.transform.localScale * 2f);
			TweenAlpha newTween = TweenAlpha.Begin(iconGhost.gameObject, 1f, 0f);
			newTween.from = 1f;
		}
		if (ListenerState == ResourcesListener.ResourceListenerState.Opened)
		{
			TweenColor colorTween = TweenColor.Begin(labelDetails.gameObject, 0.5f, Color.white);
			colorTween.from = new Color(0f, 1f, 0f);
		}
	}

	public override GameObject GetGameObject()
	{
		return gameObject;
	}
	#endregion

	/// <summary>
	/// Any state other than Opened, including None, leads to Opened.
	/// </summary>
	public void Activate()
	{
		if (ListenerState == ResourcesListener.ResourceListenerState.Opened)
		{
			SetState(ResourcesListener.ResourceListenerState.Closed);
		}
		else
		{
			SetState(ResourcesListener.ResourceListenerState.Opened);
		}
	}
	
	/// <summary>
	/// The GameObject argument is ignored.
	/// </summary>
	internal void Activate(GameObject go)
	{
		Activate();
	}

	private void SetState(ResourcesListener.ResourceListenerState newState, bool instant = false)
	{
		BoxCollider collider = gameObject.GetComponent<BoxCollider>();

		#region editor

		// In the editor outside play mode, the layout is set directly without tweens. Because
		// ListenerState is assigned first, the tween branch below is skipped.
		if (Application.isEditor && ! Application.isPlaying)
		{
			ListenerState = newState;
			switch (newState)
			{
				case ResourcesListener.ResourceListenerState.Closed:
					if (collider != null)
					{
						collider.center = new Vector2(0f, 0f);
						collider.size = new Vector3(120f, 92f);
					}
					labelSmall.SetAlpha(1);
					icon.SetPosition(0, 6);
					icon.transform.localScale = new Vector2(1f, 1f);
					resOrb.color = new Color(0.6f, 0.6f, 0.6f);
					labelDetails.SetAlpha(0);
					resBg.SetWidth(40);
					resFrame.SetWidth(60);
					if (addInfo != null)
					{
						addInfo.GetComponent<UIPanel>().alpha = 0; 
					}
					break;
				case ResourcesListener.ResourceListenerState.Opened:
					if (collider != null)
					{
						collider.center = new Vector2(55f, 0f);
						collider.size = new Vector2(170f, 46f);
						if (ListenerSide == ResourcesListener.ResourceListenerSide.Right)
						{
							collider.center = new Vector2(-55f, 0f);
						}
					}
					labelSmall.SetAlpha(0);
					icon.SetPosition(0, 0);
					icon.transform.localScale = new Vector2(1.3f, 1.3f);
					resOrb.color = new Color(1f, 1f, 1f);
					labelDetails.SetAlpha(1);
					resBg.SetWidth(150);
					resFrame.SetWidth(170);
					if (addInfo != null)
					{
						addInfo.GetComponent<UIPanel>().alpha = 1; 
					}
					break;
				default:
					// None is not a valid target and throws.
					throw new ArgumentOutOfRangeException("newState");
			}
		}

		#endregion

		// Asking again for the current state does nothing.
		if (newState != ListenerState)
		{
			ListenerState = newState;
			float animTime = 0.1f;
			// Instant changes still run through the tweens, with a near-zero duration.
			if (instant)
			{
				animTime = 0.001f;
			}

			switch (newState)
			{
				case ResourcesListener.ResourceListenerState.Closed:
					if (collider != null)
					{
						collider.center = new Vector2(0f, 0f);
						collider.size = new Vector2(ResourceGenerationInfoPeriod, 46f);
					}
					TweenAlpha.Begin(labelSmall.gameObject, animTime, 1f); 
					if (addInfo != null)
					{
						TweenAlpha.Begin(addInfo.gameObject, animTime, 0f);
					}
					TweenPosition.Begin(icon.gameObject, animTime, new Vector3(0f, 6f, icon.transform.localPosition.z));
					TweenScale.Begin(icon.gameObject, animTime, new Vector2(1f, 1f));
					TweenColor.Begin(resOrb.gameObject, animTime, new Color(0.6f, 0.6f, 0.6f)); 
					// Closing fades the details out first. The background shrinks to 40 and the
					// frame to 60 only when that fade finishes.
					TweenAlpha tween = TweenAlpha.Begin(labelDetails.gameObject, animTime, 0f);
						EventDelegate.Set(tween.onFinished, 
							() =>
							{
								UnityTweenWidth.Begin(resBg.rectTransform, animTime, 40); 
								UnityTweenWidth.Begin(resFrame.rectTransform, animTime, 60);
							}, true);
					break;
				case ResourcesListener.ResourceListenerState.Opened:
					if (collider != null)
					{
						collider.center = new Vector2(55f, 0f);
						collider.size = new Vector2(170f, 46f);
						if (ListenerSide == ResourcesListener.ResourceListenerSide.Right)
						{
							collider.center = new Vector2(-55f, 0f);
						}
					}
					TweenAlpha.Begin(labelSmall.gameObject, animTime, 0f);
					// Opening widens the background first. The detail label and info panel fade in
					// only when that width tween finishes, while the frame, icon and orb change at
					// the same time.
					UnityTweenWidth bgWidth = UnityTweenWidth.Begin(resBg.rectTransform, animTime, 150);
					EventDelegate.Set(bgWidth.onFinished, 
						() => 
						{
							TweenAlpha.Begin(labelDetails.gameObject, animTime, 1f);
							if (addInfo != null)
							{
								TweenAlpha.Begin(addInfo.gameObject, animTime, 1f);
							}
						}, true);
					UnityTweenWidth.Begin(resFrame.rectTransform, animTime, 170);
					TweenPosition.Begin(icon.gameObject, animTime, new Vector3(0f, 0f, icon.transform.localPosition.z));
					TweenScale.Begin(icon.gameObject, animTime, new Vector2(1.3f, 1.3f));
					TweenColor.Begin(resOrb.gameObject, animTime, new Color(1f, 1f, 1f));
					break;
				default:
					// ListenerState has already taken the new value before this throws.
					throw new ArgumentOutOfRangeException("newState");
			}
			// Refreshes the label that has just become visible, since UpdateResources writes only
			// the one matching the state.
			UpdateResources();
		}
	}
}
