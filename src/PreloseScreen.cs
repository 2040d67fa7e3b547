/*
 * Drives the pop-up shown when the hero is about to lose. It offers resurrection for rubies, a
 * restart, a return to the map or finishing the level, plus a stats button. StartAnimation opens
 * it: it pauses the game, disables the camera effect, lays out the panels and plays the logo
 * tweens. The map, close, restart and resurrect paths leave through Close, which destroys the
 * object, pops the pause and re-enables the camera effect. Update closes the screen as soon as the
 * game logic stops allowing resurrection.
 */
using UnityEngine;

public class PreloseScreen : MonoBehaviour
{
	public UIPanel Logo;
	public UIPanel FrontPanel;

	public GameObject statsButton;
    public GameObject buttonMap;
    public GameObject buttonRestart;
    public GameObject buttonResurrect;
    public GameObject buttonDontResurrect;
    public UILabel ResurrectPriceLabel;
    public GameObject buttonClose;
    public IngamePopup PanelMenu;
    /// <summary>
    /// Set once the screen is torn down, so Close pops the pause and restores the camera effect at
    /// most once, even when Update and a button both call it.
    /// </summary>
    private bool closed;
	/// <summary>
	/// Captured in RefreshData before StartAnimation centres the logo, so it holds the logo's
	/// layout position that the second tween phase returns it to.
	/// </summary>
	private Vector3 logoPos;
    private GameInfo gameInfo;


    /// <summary>
    /// Restarts only when there is no integration service or it reports enough lives; otherwise the
    /// lives/VIP popup opens and this screen stays up.
    /// </summary>
    private void RestartFromPreloseScreen()
    {
        if (Session.IntegrationServiceExists() == false || 
            Session.IntegrationService.IsLivesOk() == true)
        {
            this.Lose(DefeatMode.Restart);
        }
        else
        {
            GuiBase.ShowLifeAndVipPopup();
        }
    }
    
    void Start()
	{
		ResurrectPriceLabel.text = RubySetup.ResurrectPriceRuby + " [ruby]";
		PanelMenu.persistent = true;


        UIEventListener.Get(statsButton.gameObject).onClick = this.ShowStats;

        UIEventListener.Get(buttonRestart.gameObject).onClick = (go) =>
        {
            this.RestartFromPreloseScreen();
        };

        UIEventListener.Get(buttonMap.gameObject).onClick = (go) =>
        {
            this.Lose(DefeatMode.HeroDeath);
        };
        
        // Counts as a hero death; Lose already calls Close, so the second Close does nothing
        // because of the closed flag.
        UIEventListener.Get(buttonClose.gameObject).onClick = (go) =>
        {
            this.Lose(DefeatMode.HeroDeath);
            this.Close();
        };

        // Charges ResurrectPriceRuby rubies through the integration service. On success the game
        // continues in Resurrect mode with the earlier music; if the charge fails, the payment
        // window opens and the screen stays. Without a service, resurrection is free only with
        // cheats on, otherwise the click does nothing.
        UIEventListener.Get(buttonResurrect.gameObject).onClick = (go) =>
        {
            if (Session.IntegrationServiceExists())
            {
                if (Session.IntegrationService.Consume(WealthType.RUBIES, RubySetup.ResurrectPriceRuby, TransactionType.Resurrect))
                {
                    Session.SetResurrectMode(DefeatMode.Resurrect);
                    Music.RestorePrevious();
                    this.Close();
                }
                else
                {
                    GuiBase.OpenPaymentWindow();
                }
            }
            else if (GlobalSetup.Cheats) //let free resurrect with cheats
            {
                Session.SetResurrectMode(DefeatMode.Resurrect);
                Music.RestorePrevious();
                this.Close();
            }
        };

        // Ends the level as a loss directly, without calling Close here.
        UIEventListener.Get(buttonDontResurrect.gameObject).onClick = (go) =>
        {
            Session.FinishLevel(FinishState.Lose);
        };
    }

    /// <summary>
    /// Records in the session how the defeat is handled, then tears the screen down.
    /// </summary>
    private void Lose(DefeatMode defeatMode)
    {
        Session.SetResurrectMode(defeatMode);
        this.Close();
    }

    private void Close()
    {
        if (closed == false)
        {
            NGUITools.DestroyImmediate(gameObject);
            The.gameLogic.PopPause();
            The.ui.cameraFX.enabled = true;
            closed = true;
        }
    }

    /// <summary>
    /// Polled every frame; Close's guard keeps the repeated calls harmless once the screen is
    /// closed.
    /// </summary>
    void Update()
    {
        if (The.gameLogic.AllowRessurect == false)
        {
            Debug.Log("!The.gameLogic.AllowRessurect - close ressurect window");
            this.Close();
        }
    }


    internal void StartAnimation()
    {
        // The object is destroyed before any pause is pushed, so closed is set to keep Close from
        // popping a pause that was never pushed.
        if (The.gameLogic.AllowRessurect == false)
        {
            closed = true;
            NGUITools.DestroyImmediate(gameObject);
            return;
        }

        The.gameLogic.PushPause(false, true);
        The.ui.cameraFX.enabled = false;
        
        // Must run before the logo is centred below, so logoPos keeps the layout position.
        this.RefreshData();

        float _Logo1st = 0.5f;
        float _Logo2nd = 0.3f;
        float _LogoDelay = 0.3f;

        Logo.transform.localPosition = new Vector3(0, 0, 0);
        FrontPanel.alpha = 0f;

        Logo.alpha = 0f;

        TweenAlpha ta1 = TweenAlpha.Begin(Logo.gameObject, _Logo1st, 1f);
        ta1.from = 0;

        // Logo bounces from 30x down to normal scale over 0.5 s. After that, with a 0.3 s delay,
        // it slides back to logoPos while the front panel fades in and rises to the centre, each
        // over 0.3 s.
        TweenScale t1 = TweenScale.Begin(Logo.gameObject, _Logo1st, new Vector3(1f, 1f, 1f));
        t1.from = new Vector3(30, 30, 1);
        t1.method = UITweener.Method.BounceOut;

        EventDelegate.Set(t1.onFinished, () =>
        {
            TweenPosition p1 = TweenPosition.Begin(Logo.gameObject, _Logo2nd, logoPos);
            p1.delay = _LogoDelay;

            TweenAlpha ta2 = TweenAlpha.Begin(FrontPanel.gameObject, _Logo2nd, 1f);
            ta2.from = 0;
            ta2.delay = _LogoDelay;

            TweenPosition p = TweenPosition.Begin(FrontPanel.gameObject, _Logo2nd, new Vector3(0, 0, 0));
            p.delay = _LogoDelay;
        }, true);
    }

    private void ShowStats(GameObject go)
    {
        GuiBase.ShowStatisticsPopup(StatisticsFinishState.PreLose, null, null, null, "StatsFromPreloseScreen");
    }
    

    /// <summary>
    /// Stamps the end-game time and shows the stats button only when the local player has game
    /// info.
    /// </summary>
    private void GenerateStats()
    {
        The.gameLogic.SetEndGameTime();
        gameInfo = The.Players.Local.gameInfo;
        if (gameInfo != null)
        {
            NGUITools.SetActive(statsButton, true);            
        }
        else
        {
            NGUITools.SetActive(statsButton, false);
        }
    }

    private void RefreshData()
    {
        Logo.alpha = 0f;

        // Starts one scaled screen height below centre, for example -720 times resizeKoef on a
        // 720-pixel screen, so the later tween slides it up into view.
        FrontPanel.transform.localPosition = new Vector3(0, -Screen.height * GuiBase.resizeKoef, 0);

        logoPos = Logo.transform.localPosition;

        this.GenerateStats();
    }
}
