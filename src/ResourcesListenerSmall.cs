using System;
#if UNITY_FACEBOOK
using Facebook.Unity;
#endif
using UnityEngine;
using System.Collections.Generic;






public class ResourcesListenerSmall : IResourcesListener
{
	public UILabel labelSmall;
	public Transform labelTimer;
	public CountDown	labelCountdown;
	internal Action onTimerEnd;

	private UISprite iconGhost;

	public ResourceType ListenerResourceType;
	public string Format;

	public Collider Button;

	public UISprite resOrb;
	public UISprite icon;

	const float ResourceGenerationInfoPeriod = 60f;
	private void OnDestroy()
	{
		RemoveResourceListener();
	}

	private void Awake()
	{
		if (labelSmall == null)
		{
			labelSmall = GetComponent<UILabel>();
		}

		AddResourceListener();

		if (Button != null)
		{
			UIEventListener.Get(Button.gameObject).onClick = delegate(GameObject a)
			{

				switch (ListenerResourceType)
				{
					case ResourceType.Ruby:
						GuiBase.OpenPaymentWindow();
						break;
					case ResourceType.Gift:
						GuiBase.SendMassGift();
						break;
					case ResourceType.Star:
						Session.LoadNextUnlockedLevel();
						break;
					case ResourceType.Gold:
						GuiBase.OpenGoldBigPaymentWindow();
						break;
					case ResourceType.Life:
						GuiBase.ShowLifeAndVipPopup();
						break;
				}
			};
		}
	}

	private void OnEnable()
	{
		UpdateResources(true);
	}

	private void SetText(string newText, bool instant)
	{
		if (labelSmall == null)
			return;

		if (!instant)
		{
			if (string.IsNullOrEmpty(Format))
			{
				if (labelSmall.text != newText)
					AnimateListener();
			}
			else
			{
				if (labelSmall.text != string.Format(Format, newText))
					AnimateListener();
			}
		}

		if (labelSmall.GetComponent<TweenLabelText>() != null)
			Destroy(labelSmall.GetComponent<TweenLabelText>());

		if (string.IsNullOrEmpty(Format))
		{
			labelSmall.text = newText;
		}
		else
		{
			labelSmall.text = string.Format(Format, newText);
		}
	}

	private void SetText(int newValue, bool instant)
	{
		if (labelSmall == null)
			return;

		if (instant && (labelSmall.GetComponent<TweenLabelText>() != null))
			Destroy(labelSmall.GetComponent<TweenLabelText>());

		if (!instant)
		{
			if (string.IsNullOrEmpty(Format))
			{
				if (labelSmall.text != newValue.ToString())
					AnimateListener();
			}
			else
			{
				if (labelSmall.text != string.Format(Format, newValue))
					AnimateListener();
			}
		}

		if (!instant)
		{
			if (string.IsNullOrEmpty(Format))
			{
				TweenLabelText.Begin(labelSmall.gameObject, 0.5f, newValue);
			}
			else
			{
				TweenLabelText.Begin(labelSmall.gameObject, 0.5f, newValue).format = Format;
			}
		}
		else
		{
			if (string.IsNullOrEmpty(Format))
			{
				labelSmall.text = newValue.ToString();
			}
			else
			{
				labelSmall.text = string.Format(Format, newValue);
			}
		}
	}

	//Обновление текста
	public void UpdateResources(bool instant)
	{
		SessionPlayer player = Session.GetPlayer();
		PlayerClass player2 = null;
		if (The.Players != null)
		{
			player2 = The.Players.Local;
		}

		switch (ListenerResourceType)
		{
			case ResourceType.Wood:
			case ResourceType.Crystal:
			case ResourceType.Energy:
			case ResourceType.Gold:
				if (player2 != null)
				{
					switch (ListenerResourceType)
					{
						case ResourceType.Wood:
						case ResourceType.Crystal:
							SetText(player2[ListenerResourceType], instant);
							break;
						case ResourceType.Energy:
							string text = "0%";
							if (player2.Hero != null && player2.Hero.attackable != null)
							{
								text = string.Format("{0:0}%", player2.Hero.attackable.Energy.GetValue());
							}
							SetText(text, instant);
							break;
						case ResourceType.Gold:
							SetText(player2[ListenerResourceType], instant);
							break;
					}
				}
				else
				{
					switch (ListenerResourceType)
					{
						case ResourceType.Wood:
						case ResourceType.Crystal:
							SetText("?", instant);
							break;
						case ResourceType.Energy:
							SetText("0%", instant);
							break;
						case ResourceType.Gold:
							if (player != null)
								SetText(player.CurrentGold, instant);
							else
								SetText("?", instant);
							break;
					}
				}
				break;
			case ResourceType.Ruby:
			case ResourceType.Life:
			case ResourceType.Star:
			case ResourceType.PremiumAccount:
			case ResourceType.Gift:
				if (Session.IntegrationServiceExists() && (!Application.isEditor || Application.isPlaying))
				{
					if (ListenerResourceType == ResourceType.Life)
					{
						if (Session.IntegrationService.IsPremiumAccount())
							NGUITools.SetActive(gameObject, false);
						else
							NGUITools.SetActive(gameObject, true);

						int lives = Session.IntegrationService.Get(WealthType.LIVES);
						if (lives < RubySetup.MaxLives)
						{
							SetText(lives, instant);

							if (labelTimer != null)
								NGUITools.SetActive(labelTimer.gameObject, true);

							if (labelTimer != null && labelCountdown != null)
							{
								labelCountdown.SetTimer(Session.IntegrationService.GetNextWealthUpdateDelay(WealthType.LIVES), RubySetup.WealthUpdateTimeout);
								labelCountdown.action = delegate
								{
									UpdateResources();
									labelCountdown.SetTimer(Session.IntegrationService.GetNextWealthUpdateDelay(WealthType.LIVES), RubySetup.WealthUpdateTimeout);
									if (onTimerEnd != null)
									{
										onTimerEnd();
									}
								};
							}
						}
						else
						{
							if (labelTimer != null)
								NGUITools.SetActive(labelTimer.gameObject, false);

							SetText(lives, instant);
						}
					}

					if (ListenerResourceType == ResourceType.PremiumAccount)
					{
						if (Session.IntegrationService.IsPremiumAccount())
						{
							NGUITools.SetActive(gameObject, true);
						}
						else
						{
							NGUITools.SetActive(gameObject, false);
						}

						SetText(Localization.Get("HasVipSmall"), instant);
					}

					if (ListenerResourceType == ResourceType.Gift)
					{
						if (Session.IntegrationService.IsFriendsSupported())
							NGUITools.SetActive(gameObject, true);
						else
							NGUITools.SetActive(gameObject, false);
					}

					if (ListenerResourceType == ResourceType.Ruby)
					{
						SetText(Session.IntegrationService.Get(WealthType.RUBIES), instant);
					}
				}
				else
				{
					SetText("?", instant);
				}


				if (ListenerResourceType == ResourceType.Star)
				{
					if (player != null)
					{
						int totalStars = player.GetTotalStars(player.CurrentCampaign);
						int earnedStars = player.GetTotalStarsEarnedAndBought(player.CurrentCampaign);
						if (earnedStars == totalStars)
							SetText(earnedStars, instant);
						else
							SetText(earnedStars + "/" + totalStars, instant);

						LevelButtonNew[] buttons = (LevelButtonNew[])FindObjectsOfType(typeof(LevelButtonNew));
						foreach (LevelButtonNew but in buttons)
						{
							but.ResetLevelIndex();
						}
					}
					else
					{
						SetText("?/??", instant);
					}
				}
				break;
		}
	}

	public override void RemoveResourceListener()
	{
		GuiBase.RemoveResourceListener(this);
	}

	public override void AddResourceListener()
	{
		if (The.gameLogic != null)
		{
			if (!The.gameLogic.gui.resourceListeners.ContainsKey(ListenerResourceType))
				The.gameLogic.gui.resourceListeners[ListenerResourceType] = new List<IResourcesListener>();

			The.gameLogic.gui.resourceListeners[ListenerResourceType].Add(this);
			The.gameLogic.gui.resourcePositions[ListenerResourceType] = 
				GuiBase.GuiCamera.WorldToScreenPoint(transform.position);
		}
		GuiBase.AddResourceListener(this);
	}

	public override void UpdateResources()
	{
		UpdateResources(false);
	}

	public override void AnimateListener()
	{
		if (gameObject.GetComponent<UILabel>() == null)
		{
			if (resOrb != null || icon != null)
			{
				transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
				TweenScale.Begin(gameObject, 1.0f, Vector3.one).method = UITweener.Method.BounceOut;
				if (resOrb != null)
				{
					TweenColor.Begin(resOrb.gameObject, 1.0f, resOrb.color).from = new Color(1f, 1f, 1f);
				}
				if (icon != null)
				{
					if (iconGhost == null)
						iconGhost = NGUITools.AddChild(icon.transform.parent.gameObject, icon.gameObject).GetComponent<UISprite>();
				
					if (iconGhost != null)
					{
						iconGhost.transform.localPosition = icon.transform.localPosition;
						iconGhost.transform.localScale = icon.transform.localScale;
						TweenScale.Begin(iconGhost.gameObject, 1.0f, iconGhost.transform.localScale * 2f);
						TweenAlpha aa = TweenAlpha.Begin(iconGhost.gameObject, 1.0f, 0f);
						aa.from = 1f;
					}
				}
			}
		}
	}

	public override GameObject GetGameObject()
	{
		return gameObject;
	}

	internal void Activate(GameObject go)
	{
		
	}
}
