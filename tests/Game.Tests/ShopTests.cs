using System.Linq;
using UnityEngine;
using Xunit;

// Job 11: the shop popups over the main menu (the ruby shop and lives from its profile), the payment service
// the factory picks, the request encoding.
public class ShopTests : EngineTest, IClassFixture<GameServerFixture> {
    public ShopTests(GameServerFixture server) { }

    public override void Dispose() {
        StandalonePaymentService.TestBillingAnswer = null;
        base.Dispose();
    }

    // The main menu with the service logged in by device and a fresh save; the player gets the rubies given.
    static IntegrationService StartWithRubies(int rubies) {
        MenuTests.OpenMainMenu();
        // The balances the server keeps arrive first.
        EngineLoop.RunFor(1f, true);
        Session.sessionPlayer = Session.Save = SessionPlayer.CreateDefaultSave(CampaignSetup.GetUnlockedByDefaultCampaigns().First().Campaign);
        if (rubies > 0) Session.IntegrationService.Add(WealthType.RUBIES, rubies, TransactionType.BonusIncome);
        return Session.IntegrationService;
    }

    // The popup of class T on top, once it and its buttons have animated in.
    static T Shown<T>() where T : IngamePopup {
        EngineLoop.RunFor(2f);
        return Object.FindObjectsOfType(typeof(T)).Cast<T>().Last(p => p.IsActive());
    }

    static void Click(Component c) { c.gameObject.SendMessage("OnClick"); }

    // The lost level's Restart, which plays the level again.
    static void RestartPlays() {
        var lost = The.gameLogic;
        MenuInput.ClickChoice(Localization.Get("Restart"));
        RunUntil(() => The.gameLogic != lost && The.gameLogic != null && The.gameLogic.GameStarted, 20f);
    }

    // The main menu's profile, with its ruby, life, rating and sync buttons.
    static ProfilePanel Profile() {
        MenuTests.MenuButton("MyProfile").SendMessage("OnClick");
        return Shown<ProfilePanel>();
    }

    [Fact]
    public void RubyPackBoughtInTheShopStaysUnpaidUnlessBillingPays() {
        var service = StartWithRubies(0);
        Assert.IsType<DalderioStandalonePaymentService>(service.PaymentService);

        var profile = Profile();
        Click(profile.rubyButton);
        var shop = Shown<BuyScreenNew>();
        Assert.Equal(service.PaymentService.ListAvailableRubiesPacks().Length, shop.buyRubyButtonList.Count);
        Click(shop.buyRubyButtonList[0]);
        EngineLoop.RunFor(1f);
        Assert.Equal(0, service.Get(WealthType.RUBIES));
        Assert.False(shop.IsActive());

        var pack = service.PaymentService.ListAvailableRubiesPacks()[0];
        StandalonePaymentService.TestBillingAnswer = item => item == pack;
        Click(profile.rubyButton);
        Click(Shown<BuyScreenNew>().buyRubyButtonList[0]);
        Assert.Equal(IntegrationService.GetItemValue(pack), service.Get(WealthType.RUBIES));
        Assert.Equal("[ruby] " + IntegrationService.GetItemValue(pack), profile.ruby.text);
    }

    [Fact]
    public void RubiesBuyGoldAndLivesButNotVip() {
        var service = StartWithRubies(200);

        // 25 gold missing: one ruby at 100 gold a ruby.
        GuiBase.OpenGoldPaymentWindow(25, "YouNeedMoreGold", null);
        Click(Shown<BuyGoldScreenNew>().exchangeButton.transform);
        Assert.Equal(199, service.Get(WealthType.RUBIES));
        Assert.Equal(100, Session.Save.CurrentGold);

        // The 100-ruby pack of the big gold shop brings its bonus too.
        GuiBase.OpenGoldBigPaymentWindow();
        var packs = Shown<BuyGoldBigScreenNew>().buyGold;
        Assert.Equal(RubySetup.GoldExchangeRates.Count, packs.Count);
        Click(packs[2].transform.FindChild("PriceButton"));
        Assert.Equal(99, service.Get(WealthType.RUBIES));
        Assert.Equal(100 + 11000, Session.Save.CurrentGold);

        Assert.True(service.Consume(WealthType.LIVES, 2, TransactionType.SpendLife));
        // Under the most lives, the profile counts down to the next, and logs no warning or error.
        ProfilePanel profile = null;
        Assert.DoesNotMatch("Warning|Error|Exception", Output(() => profile = Profile()));
        Assert.Matches(@"^\d+:\d\d", profile.lifeTimer.GetComponent<UILabel>().text);
        Click(profile.lifeButton);
        var lives = Shown<LifePopup>();
        // Its counter shows the lives and the time to the next.
        Assert.Equal("3", lives.LivesListener.labelSmall.text);
        Assert.Matches(@"^\d+:\d\d", lives.LivesListener.labelCountdown.GetComponent<UILabel>().text);
        Click(lives.LiveButton);
        Assert.Equal(RubySetup.MaxLives, service.Get(WealthType.LIVES));
        Assert.Equal(99 - 2 * RubySetup.LifeToRubyRatio, service.Get(WealthType.RUBIES));

        // VIP is a purchase: unpaid, it gives nothing.
        Click(profile.lifeButton);
        Click(Shown<LifePopup>().VipButton);
        EngineLoop.RunFor(1f);
        Assert.False(service.IsPremiumAccount());

        // The lives bought are the server's too: a new start keeps them.
        AccountTests.Restart();
        service = StartTests.OpenMainMenu();
        EngineLoop.RunFor(1f, true);
        Assert.Equal(RubySetup.MaxLives, service.Get(WealthType.LIVES));
    }

    // A new player's lost level offers gold, bought with rubies or, without them, in the ruby shop; the next
    // start offers the premium account, and the start after it (the premium offer shown once) the next offer.
    // A level's start takes a life, a win gives it back; without lives the lose screen's Restart shows the life popup.
    [Fact]
    public void SpecialOffersAfterALostLevelAndAtTheStartShowOnce() {
        MenuTests.OpenMainMenu();
        MenuTests.ClosePopups();
        var service = Session.IntegrationService;
        service.Add(WealthType.RUBIES, 30, TransactionType.BonusIncome);
        MenuInput.PlayLevels();
        MenuTests.MenuButton("Singleplayer").SendMessage("OnClick");
        MenuInput.Click(MenuInput.CampaignSlot(Campaign.HumanCampaign));
        RunUntil(() => The.gameLogic != null && The.gameLogic.GameStarted, 20f);
        // The level's start takes a life.
        Assert.Equal(RubySetup.MaxLives - 1, service.Get(WealthType.LIVES));
        MenuTests.InBattleMenu("RestartGame"); // its restart loses the level

        var offer = Shown<SpecialOfferPopup>();
        Click(offer.BuyButton.transform);
        EngineLoop.RunFor(1f);
        Assert.Equal(5, service.Get(WealthType.RUBIES));
        Assert.Equal(2500, Session.Save.CurrentGold);
        // Too few rubies for the next: the ruby shop opens instead.
        Click(offer.BuyButton.transform);
        Assert.Equal(2500, Session.Save.CurrentGold);
        Assert.NotNull(Shown<BuyScreenNew>());

        // Lost, the level keeps the life, on the server too; the lose screen's Restart takes another, which a win gives
        // back.
        Assert.Equal(RubySetup.MaxLives - 1, service.Get(WealthType.LIVES));
        RunUntil(() => ServerPlayers.PostText(new GetWealthRequest(), service.currentAuth.loginToken)
            .Contains("\"LIVES\",\"balance\":" + (RubySetup.MaxLives - 1)), 10f, true);
        RestartPlays();
        Assert.Equal(RubySetup.MaxLives - 2, service.Get(WealthType.LIVES));
        // The tutorial level is won as its scenario wins it (TutorialTests).
        Session.FinishLevel(FinishState.Win);
        Assert.Equal(RubySetup.MaxLives - 1, service.Get(WealthType.LIVES));
        // The next level lost without lives: the lose screen's Restart shows the life popup and starts nothing.
        CampaignTests.Continue();
        RunUntil(() => The.gameLogic != null && The.gameLogic.GameStarted, 20f);
        Assert.True(service.Consume(WealthType.LIVES, RubySetup.MaxLives - 2, TransactionType.SpendLife));
        MenuTests.InBattleMenu("RestartGame"); // its restart loses the level
        System.Func<string[]> choices = () => Shown<IngamePopup>().GetComponentsInChildren<UIButton>().Select(b => b.GetComponentInChildren<UILabel>().text).ToArray();
        var lostChoices = choices();
        Assert.Contains(Localization.Get("Restart"), lostChoices);
        MenuInput.ClickChoice(Localization.Get("Restart"));
        var lifePopup = Shown<LifePopup>();
        Assert.Equal("level02", Application.loadedLevelName);
        Assert.Null(Session.SceneToLoad);
        // Its close button brings the lost level's choices back; with a life again, their Restart plays the
        // level and takes the life.
        Click(lifePopup.CloseButton);
        Assert.Equal(lostChoices, choices());
        service.Add(WealthType.LIVES, 1, TransactionType.LifeIncomeByTimer);
        RestartPlays();
        Assert.Equal(0, service.Get(WealthType.LIVES));

        AccountTests.Restart();
        StartTests.OpenMainMenu();
        Assert.Equal(Localization.Get("premium_account"), Offered().Header.text);
        AccountTests.Restart();
        StartTests.OpenMainMenu();
        Assert.Equal(Localization.Get("Hammer"), Offered().Header.text);
    }

    // The special offer of the main menu's start, once the popups before it are closed as a player closes them.
    static SpecialOfferPopup Offered() {
        RunUntil(() => {
            foreach (IngamePopup popup in Object.FindObjectsOfType(typeof(IngamePopup))) if (!(popup is SpecialOfferPopup)) popup.Close();
            EngineLoop.RunFor(0.5f);
            return Object.FindObjectsOfType(typeof(SpecialOfferPopup)).Cast<SpecialOfferPopup>().Any(p => p.IsActive());
        });
        return Shown<SpecialOfferPopup>();
    }

    [Fact]
    public void RequestEncodedAndReplyDecodedBackOrThrownAsError() {
        var device = new DeviceAuthRequest("device-" + System.Guid.NewGuid().ToString("N"), "DUA", string.Empty);
        var token = Send<LoginToken>(device);
        Assert.False(string.IsNullOrEmpty(token.loginToken));

        var wrong = new DeviceAuthRequest("x", "DUA", string.Empty) { email = "nobody@example.org", password = "p" };
        var error = Assert.Throws<Error>(() => Send<LoginToken>(wrong));
        Assert.Equal("LoginCredentialsWrong", error.error);
    }

    static T Send<T>(Request request) where T : class {
        var www = WWWRequestEncoder.EncodeRequestWWWPost(request);
        bool done = false;
        www.www.Send(r => done = true);
        RunUntil(() => done, 10f, true);
        return WWWRequestEncoder.DecodeResponse<T>(www);
    }
}
