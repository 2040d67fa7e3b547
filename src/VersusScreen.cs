/*
 * Runs the versus intro: two portraits, names and player cards, then a loading bar.
 * PrepareAnimation resets everything and schedules StartAnimation, which schedules StartLoading
 * through Utils.SetTimeout. When the loading bar's tween finishes, or when PlayButton is clicked,
 * the action stored by SetPlay runs. SetPlay must have been called by then, since the stored
 * action is invoked without a null check.
 */
using System;
using System.Linq;
using UnityEngine;

public class VersusScreen : MonoBehaviour
{
	public GameObject LoadingOrb;
	public GameObject LoadingOrbRound;
	public GameObject PlayButton;
	public UISlider LoadingProgress;
	public UITexture Background;
	public UITexture LeftUnit;
	public UITexture RightUnit;
	public TweenPosition LeftUnitTween;
	public TweenPosition RightUnitTween;
	public UILabel LeftPersName;
	public UILabel RightPersName;
	public FriendSmallButton LeftPlayer;
	public FriendSmallButton RightPlayer;
	Action startLoadingAction;

	void Awake()
	{
		// Raises every child panel's depth by 50000 so the screen draws above panels with lower
		// depth.
		var panels = this.GetComponentsInChildren<UIPanel>();
		foreach (UIPanel p in panels)
			p.depth += 50000;
	}

	void SetMonsterKinds()
	{
		//свой и противника
		MonsterKind myKind = Session.GetMyMonsterKind();
		MonsterKind enemyKind = Session.GetEnemyMonster(null, false);

		// The kinds may be replaced by alternatives, so the names and player cards below use the
		// kinds actually shown.
		VersusImages.SetTextures(LeftUnit, RightUnit, ref myKind, ref enemyKind, VersusImageKind.Big);
		SetTextureSize(LeftUnit);
		SetTextureSize(RightUnit);

		Utils.Localize(LeftPersName, myKind.ToString());
		Utils.Localize(RightPersName, enemyKind.ToString());

		LeftPlayer.SetFriendInfo(Session.IntegrationService.GetMyInfo(), myKind);
		RightPlayer.SetFriendInfo(Session.IntegrationService.GetOpponentInfo(), enemyKind);
	}

	void SetTextureSize(UITexture texture)
	{
		// Scales the widget to a height of 768 and keeps its aspect ratio: 512×600 gives a ratio
		// of 1.28, so 655×768.
		var scaleRatio = (float)1024 * 0.75f / texture.height;
		texture.width = (int)(texture.width * scaleRatio);
		texture.height = (int)(texture.height * scaleRatio);
	}

	public void StartAnimation()
	{
		Music.Play(MusicTrackKind.Versus, true);
		NGUITools.SetActive(LoadingOrb, true);
		TweenScale tween_scale = TweenScale.Begin(LoadingOrb.gameObject, 5, Vector3.one);
		tween_scale.method = UITweener.Method.EaseOut;
		tween_scale.from = Vector3.one * 0.7f;

		TweenColor tween_color = TweenColor.Begin(Background.gameObject, 1f, Color.white);
		tween_color.from = new Color(0f, 0f, 0f);

		LeftUnitTween.Reset();
		RightUnitTween.Reset();

		LeftUnitTween.tweenFactor = 0f;
		RightUnitTween.tweenFactor = 0f;

		// Starts each portrait one full widget width off its resting place, using the size set in
		// SetTextureSize.
		LeftUnitTween.from = new Vector3(-LeftUnit.width, 0, 0);
		RightUnitTween.from = new Vector3(RightUnit.width, 0, 0);

		LeftUnitTween.to = new Vector3(0, 0, 0);
		RightUnitTween.to = new Vector3(0, 0, 0);

		LeftUnitTween.PlayForward();
		RightUnitTween.PlayForward();

		// Clears any handlers left on the right tween; the timeout below starts loading.
		RightUnitTween.onFinished.Clear();

		Utils.SetTimeout(StartLoading, 2000);
	}

	public void StartLoading()
	{
		LoadingProgress.value = 0f;

		TweenAlpha.Begin(LoadingOrbRound, 1f, 1f).from = 0f;

		NGUITools.SetActive(LoadingOrbRound, true);
		NGUITools.SetActive(LoadingProgress.gameObject, true);

		float tweenTime = 0.5f;
		TweenAlpha.Begin(LoadingProgress.gameObject, tweenTime, 1f).from = 0f;


		Vector3 dist = LoadingProgress.transform.localPosition;
		TweenPosition tween_loading = TweenPosition.Begin(LoadingProgress.gameObject, tweenTime, dist);
		tween_loading.from = new Vector3(dist.x, dist.y - 20, dist.z);

		// The lambda reads startLoadingAction when the tween ends, so a SetPlay call made before
		// then still takes effect.
		EventDelegate.Set(tween_loading.onFinished, () => {
			startLoadingAction();
		}, true);
	}

	public void SetPlay(Action loadingstartAction)
	{
		this.startLoadingAction = loadingstartAction;
	}

	public void PrepareAnimation()
	{
		SetMonsterKinds();
		// Reads the field when clicked, like the loading callback.
		UIEventListener.Get(PlayButton).onClick = a => { startLoadingAction(); };

		NGUITools.SetActive(LoadingOrb, false);
		NGUITools.SetActive(LoadingOrbRound, false);
		NGUITools.SetActive(LoadingProgress.gameObject, false);
		NGUITools.SetActive(PlayButton, false);

		// Starts black to match the black-to-white fade in StartAnimation.
		Background.color = Color.black;

		LeftUnitTween.from = new Vector3(-LeftUnit.width, 0, 0);
		RightUnitTween.from = new Vector3(RightUnit.width, 0, 0);


		LeftUnitTween.Reset();
		RightUnitTween.Reset();

		Utils.SetTimeout(StartAnimation, 1000);
	}
}
