/*
 * Shows one special offer in a popup and lets the player buy it. SetOffer stores the offer and, by
 * its kind, fills the icon, level label, header, description and price button. Buy later switches
 * on the same stored kind to act. The monster, spell and building setters keep their kind in
 * fields that the matching buy methods pass on, so SetOffer must run before Buy. ManualStart also
 * reads the stored offer to draw the player's monster against the offered one. AfterStartAnimation
 * plays the particle burst and its sound.
 */
using UnityEngine;
using System;

public class SpecialOfferPopup : IngamePopup
{
	public ParticleSystem iconParticles;
	public AudioClip soundParticles;
	public UILabel PopupHeader;
	public GameObject BuyButton;
	public UILabel BuyButtonLabel;
	public UILabel lvlLabel;
	public UILabel Header;
	public UILabel Descr;
	public UISprite ArtifactIcon;
	public UISprite Durability;
	public UITexture leftUnit;
	public UITexture rightUnit;

	/// <summary>
	/// Set only by SetUnit, SetSpell and SetBuilding, and read only by BuyUnit, BuySpell and
	/// BuyBuilding.
	/// </summary>
	MonsterKind monsterKind;
	SpellKind spellKind;
	BuildingKind buildingKind;

	internal Action onRepairSuccess;

	public void Buy()
	{
		Debug.Log("Buy:" + offer);
		// Each branch reads the kind stored by SetOffer. The None kind does nothing, and the popup
		// stays open.
		switch (offer.OfferKind) {
			case OfferSetup.OfferKind.None:
				break;
			case OfferSetup.OfferKind.PremiumAccount:
				// The popup closes right after the purchase request, whatever its outcome.
				Session.IntegrationService.PaymentService.Purchase(ItemType.premium_account);
				Close();
				break;
			case OfferSetup.OfferKind.Artifact:
				// Save and close happen only when the conversion returns an item. On null the
				// popup stays open so the player can retry.
				var item = artifactInShop.ConvertToArtifact(currentPlayer, null, null);
				if (item != null)
				{
					Session.SoftSave();
					Close();
				}
				break;
			case OfferSetup.OfferKind.Monster:
				BuyUnit();
				break;
			case OfferSetup.OfferKind.Spell:
				BuySpell();
				break;
			case OfferSetup.OfferKind.Building:
				BuyBuilding();
				break;
			case OfferSetup.OfferKind.Gold:
				BuyGold();
				break;
		}
	}

	void BuyGold()
	{
		// When the ruby conversion succeeds, a small popup reports the pack's gold from the
		// exchange table and closes this popup through its callback. When it fails, the payment
		// window opens and this popup stays open.
		if (Session.IntegrationService.ConvertRubiesToGold(offer.GoldPack))
		{
			GuiBase.ShowSmallItemPopup("gold-icon",string.Format(Localization.Get("GotGold"), RubySetup.GoldExchangeRatesDict[offer.GoldPack].Gold), ()=>Close());
		}
		else
		{
			GuiBase.OpenPaymentWindow();
		}
	}

	void BuyBuilding()
	{
		// Building, unit and spell offers are not bought here. They hand off to the matching small
		// popup for the kind stored by the setter, then close this one.
		GuiBase.ShowSmallBuildingPopup(buildingKind, currentPlayer, null);
		Close();
	}

	void BuyUnit()
	{
		GuiBase.ShowSmallUnitPopup(monsterKind, currentPlayer, null);
		Close();
	}

	void BuySpell()
	{
		GuiBase.ShowSmallSpellPopup(spellKind, currentPlayer, null);
		Close();
	}


	protected override void ManualStart()
	{
		// The player's monster always goes on the left. With no offered monster, None goes on the
		// right. The monsters are passed by ref, so SetTextures may change the locals.
		if (offer.MonsterKind == MonsterKind.None)
		{
			MonsterKind leftMonster = Session.GetMyMonsterKind();
			MonsterKind rightMonster = MonsterKind.None;
			VersusImages.SetTextures(leftUnit, rightUnit, ref leftMonster, ref rightMonster, VersusImageKind.Small);
		}
		else
		{
			MonsterKind leftMonster = Session.GetMyMonsterKind();
			MonsterKind rightMonster = offer.MonsterKind;
			VersusImages.SetTextures(leftUnit, rightUnit, ref leftMonster, ref rightMonster, VersusImageKind.Small);
		}
	}

	/// <summary>
	/// The icon argument is not used.
	/// </summary>
	internal void SetText(string header, string descr, string icon)
	{
		Header.text = header;
		Descr.text = descr;
	}

	internal void SetArtifact(ArtifactInShop item)
	{
		artifactInShop = item;
		ArtifactIcon.spriteName = item.ArtifactKind.ToString();
		ArtifactIcon.MakePixelPerfect();
		artifactInShop.SetLevelLabel(lvlLabel, lvlLabel.gameObject);

		// Artifacts keep the durability sprite enabled at zero fill, while every other setter also
		// disables it.
		Durability.fillAmount = 0;
		// Artifact prices are shown in gold, while unit, spell and building prices are converted
		// to rubies.
		BuyButtonLabel.text = string.Format(Localization.Get("SpecialOfferPrice"), item.GetPrice() + " [gold]");
		Header.text = Localization.Get(item.ArtifactKind.ToString());
		Descr.text = item.GetDescription();
	}

	protected override void AfterStartAnimation()
	{
		SdUtils.PlaySound(soundParticles);
		iconParticles.Play();
		// Loop is cleared after Play, so the burst ends after its current cycle.
		iconParticles.loop = false;
	}

	void SetPremium()
	{
		ArtifactIcon.spriteName = "vip-icon-big";
		ArtifactIcon.MakePixelPerfect();
		lvlLabel.text = "1 [level]";
		BuyButtonLabel.text = string.Format(Localization.Get("SpecialOfferPrice"), "100 [ruby]");
		Header.text = Localization.Get("premium_account");
		Descr.text = string.Empty;
		
		Durability.fillAmount = 0;
		Durability.enabled = false;
	}

	public void SetUnit(MonsterKind kind)
	{
		monsterKind = kind;

		// Without a current player the unit offer falls back to level 1.
		int level = 1;
		if (currentPlayer != null) {
			level = currentPlayer.GetNextUpgradeLevel(monsterKind);
		}

		var price = MonstersSetup.GetMonsterUpgradeCost(monsterKind, level);

		ArtifactIcon.spriteName = SdUtils.GetSpriteName(monsterKind, "icon90");
		ArtifactIcon.MakePixelPerfect();
		lvlLabel.text = level + " [level]";
		BuyButtonLabel.text = string.Format(Localization.Get("SpecialOfferPrice"), IntegrationService.GetGoldCostInRubies(price) + " [ruby]");
		Header.text = Localization.Get(monsterKind.ToString());
		Descr.text = Localization.Get(monsterKind + "Descr");

		Durability.fillAmount = 0;
		Durability.enabled = false;
	}

	public void SetSpell(SpellKind kind)
	{
		spellKind = kind;

		int level = 1;
		if (currentPlayer != null) {
			level = currentPlayer.GetNextUpgradeLevel(spellKind);
		}

		var price = currentPlayer.GetNextSpellUpgradeCost(spellKind, level);

		ArtifactIcon.spriteName = SdUtils.GetSpriteName(spellKind, "icon90");
		ArtifactIcon.MakePixelPerfect();
		lvlLabel.text = level + " [level]";
		BuyButtonLabel.text = string.Format(Localization.Get("SpecialOfferPrice"), IntegrationService.GetGoldCostInRubies(price) + " [ruby]");
		Header.text = Localization.Get(spellKind.ToString());
		Descr.text = Localization.Get(spellKind + "_Desc");

		Durability.fillAmount = 0;
		Durability.enabled = false;
	}

	public void SetBuilding(BuildingKind kind)
	{
		buildingKind = kind;

		var level = currentPlayer.GetNextUpgradeLevel(buildingKind);
		var lvlCfg = BuildingsSetup.GetBuildingLevelConfig(buildingKind, level);
		var researchUnlockCost = lvlCfg.ResearchUnlockCost;

		ArtifactIcon.spriteName = SdUtils.GetSpriteName(buildingKind, "icon90");
		ArtifactIcon.MakePixelPerfect();
		lvlLabel.text = level + " [level]";
		// The building's research unlock cost is cast to int before its ruby equivalent is taken.
		BuyButtonLabel.text = string.Format(Localization.Get("SpecialOfferPrice"), IntegrationService.GetGoldCostInRubies((int)researchUnlockCost) + " [ruby]");

		Header.text = Localization.Get(buildingKind.ToString());
		Descr.text = Localization.Get(buildingKind + "DescriptionMedium");

		Durability.fillAmount = 0;
		Durability.enabled = false;
	}

	void SetGoldPack(GoldPack goldPack)
	{
		// For example, if a pack gives Gold 1200 and GetBonusGold returns 200, then lvlLabel shows
		// 1200, the header shows "1000 [gold]" and the description shows a bonus of 200.
		var rubyAmount = RubySetup.GoldExchangeRatesDict[goldPack].Ruby;
		var gold = RubySetup.GoldExchangeRatesDict[goldPack].Gold;
		var bonusGold = RubySetup.GoldExchangeRatesDict[goldPack].GetBonusGold();
		ArtifactIcon.spriteName = "gold-icon";
		ArtifactIcon.MakePixelPerfect();
		lvlLabel.text = gold.ToString();
		BuyButtonLabel.text = string.Format(Localization.Get("SpecialOfferPrice"), rubyAmount + " [ruby]");
		Header.text = (gold - bonusGold) + " [gold]";
		// The hex tag colours the bonus text, and [-] ends that colour.
		Descr.text = "[ff9900]+ BONUS " + bonusGold + " [gold][-]";
		
		Durability.fillAmount = 0;
		Durability.enabled = false;
	}

	public void SetOffer(OfferSetup.Offer getOffer)
	{
		// The offer is stored before the switch because Buy and ManualStart read it later.
		offer = getOffer;
		switch (offer.OfferKind) {
			case OfferSetup.OfferKind.None:
				break;
			case OfferSetup.OfferKind.PremiumAccount:
				SetPremium();
				break;
			case OfferSetup.OfferKind.Artifact:
				SetArtifact(offer.GetArtifactInShop());
				break;
			case OfferSetup.OfferKind.Monster:
				SetUnit(offer.MonsterKind);
				break;
			case OfferSetup.OfferKind.Spell:
				SetSpell(offer.SpellKind);
				break;
			case OfferSetup.OfferKind.Building:
				SetBuilding(offer.BuildingKind);
				break;
			case OfferSetup.OfferKind.Gold:
				SetGoldPack(offer.GoldPack);
				break;
		}
	}

	OfferSetup.Offer offer;

	ArtifactInShop artifactInShop;
}
