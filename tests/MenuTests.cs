/*
 * Tests that start scene Main through Play.StartMain, switch menu-bar tabs by child index and
 * click controls by their child-index paths. They check the save in ManagerStore.dataStore, the
 * static GlobalSettings and the lines the program prints to Play.output, such as analytics
 * screens, sounds, purchases and opened links. A store purchase only goes through after
 * StoreController.PayNextPurchase, so the store test can check both the unpaid and the paid path.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class MenuTests
{
    [Fact]
    public void BarLogsEveryTabAndOpensTheGameTab()
    {
        var bar = Play.StartMain().menuBarController.menuBarUICanvas;
        // At startup each tab logs its analytics screen once, in bar order, and the bar then rests
        // on tab 2, the game tab that holds Modal/Play.
        Assert.Equal(new[] { "Store", "Collection", "GameMenu", "Achievements", "Options" }, Regex.Matches(Play.output.ToString(), "Analytics screen: (.*)").Select(m => m.Groups[1].Value.Trim()));
        Assert.Equal(2, bar.currentIndex);
        Assert.NotNull(Play.Find("Modal/Play"));
        Play.Click("MenuBar/4");
        Assert.Equal(4, bar.currentIndex);
        Assert.NotNull(Play.Find("Modal/Options"));
    }

    [Fact]
    public void BackKeyPromptsOnTheGameTabAndReturnsFromOthers()
    {
        var bar = Play.StartMain().menuBarController.menuBarUICanvas;
        // On the game tab Back opens the UI Exit prompt, and a second Back closes it. Its button
        // at 1/2 also closes it, and the one at 1/1 quits.
        Play.Back();
        Assert.NotNull(Play.Find("UI Exit"));
        Play.Back();
        Assert.Null(Play.Find("UI Exit"));
        Play.Back();
        Play.Click("UI Exit/1/2");
        Assert.Null(Play.Find("UI Exit"));
        var quit = false;
        Action quitting = () => quit = true;
        // The quit is seen through Application.quitting. The handler is removed right after so
        // that later tests do not set this local.
        Application.quitting += quitting;
        Play.Back();
        Play.Click("UI Exit/1/1");
        Application.quitting -= quitting;
        Assert.True(quit);
        Play.Click("MenuBar/0");
        // From another tab (here the store, index 0) Back returns to the game tab without a
        // prompt.
        Play.Back();
        Assert.Equal(2, bar.currentIndex);
        Assert.Null(Play.Find("UI Exit"));
    }

    [Fact]
    public void StoreBuysOnlyWhatBillingPays()
    {
        Play.StartMain();
        Play.Click("MenuBar/0");
        // The first purchase is not paid by billing, so no coins are added and a failure message
        // is shown.
        Play.Click("Modal/Panel_Money/1/1/0");
        Assert.Equal(0, ManagerStore.dataStore.coins);
        Assert.Equal("The purchase was not completed.", Play.Message);
        StoreController.PayNextPurchase();
        Play.Click("Modal/Panel_Money/1/1/0");
        Assert.Equal(500, ManagerStore.dataStore.coins);
        // Pays the no-ads purchase. Once it is bought, that panel is no longer clickable when the
        // store is opened again.
        StoreController.PayNextPurchase();
        Play.Click("Modal/Panel_NoAds");
        Assert.False(ManagerStore.dataStore.isAds);
        Play.Click("MenuBar/0");
        Assert.False(EngineLoop.Click(Play.Find("Modal/Panel_NoAds")));
    }

    [Fact]
    public void OptionsChangeTheirSettingsAndSoundOffIsSilent()
    {
        Play.StartMain();
        Play.Click("MenuBar/4");
        // Set beforehand so the test can see the tutorial toggle clear it together with
        // GlobalSettings.tutorial.
        GlobalSettings.tutorialKlondike = true;
        var options = "Modal/Options/0/1/";
        Play.Click(options + "0/1");
        Assert.False(GlobalSettings.audio);
        // Audio was just switched off, so the next toggle must print no Sound: line.
        Play.output.GetStringBuilder().Clear();
        Play.Click(options + "1/1");
        Assert.DoesNotContain("Sound:", Play.output.ToString());
        Assert.False(GlobalSettings.tutorial);
        Assert.False(GlobalSettings.tutorialKlondike);
        Play.Click(options + "2/1");
        Assert.True(GlobalSettings.leftOrientation);
        Play.Click(options + "3/1");
        Assert.True(GlobalSettings.deckEstablished);
        Play.Click(options + "4/1");
        Assert.False(GlobalSettings.hintsGame);
        Play.Click(options + "5/1");
        Assert.False(GlobalSettings.inactiveCardShadow);
        Play.Click("Modal/Options/1/0/1/0/1");
        Assert.False(GlobalSettings.stealOneCard);
        Play.Click("Modal/Options/1/1/1/0/1/2");
        // Clicking the third type button sets numberOfTypes to 3 and gives that button the active
        // sprite.
        Assert.Equal(3, GlobalSettings.numberOfTypes);
        Assert.Equal("Sprites/UI Menu/Options/type-boton_active", Play.Find("Modal/Options/1/1/1/0/1/2").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Play.Click("Modal/Options/3");
        Assert.Contains("OpenURL: https://www.facebook.com/cardstudiogames", Play.output.ToString());
        // The audio setting is static and outlives the test, so it is switched back on.
        GlobalSettings.audio = true;
    }

    [Fact]
    public void CollectionUnlocksADeckOnlyWhenCoinsSuffice()
    {
        // The player starts with 40 coins and owns one of the four Classic decks.
        var data = new DataStore { coins = 40, simpleCardCodes = { "Classic 1" } };
        Play.StartMain(data);
        // Marks the owned card as unseen. Opening the tab shows the badge at 2/0/0 and empties the
        // unseen list.
        GlobalSettings.AddUnseenCards(new List<string> { "Classic 1" });
        Play.Click("MenuBar/1");
        var classic = "Modal/Panel_Collection/0/";
        Assert.Equal("1/4", Play.Text(classic + "1"));
        Assert.True(Play.Find(classic + "2/0/0").activeSelf);
        Assert.Empty(GlobalSettings.unseenCards);
        // The coins do not cover this deck, so only a message is shown and neither the coins nor
        // the owned cards change.
        Play.Click("Modal/Panel_Collection/1/3");
        Assert.Equal("Collect more coins throughout the game to unlock new deck designs.", Play.Message);
        Assert.Equal(40, data.coins);
        Assert.Single(data.simpleCardCodes);
        // Unlocking the other three Classic cards costs 30 here (40 down to 10). The count then
        // reads 4/4, the unlock button hides and the unlock mission gains one.
        Play.Click(classic + "3");
        Assert.Equal(10, data.coins);
        Assert.Equal(new[] { "Classic 1", "Classic 2", "Classic 3", "Classic 4" }, data.simpleCardCodes);
        Assert.Equal("4/4", Play.Text(classic + "1"));
        Assert.False(Play.Find(classic + "3").activeSelf);
        Assert.Equal(1, Mission.MissionHelper.MissionInformation(Mission.MissionEnum.GeneralModel_Unlock3Decks).missionRecord.count);
    }

    [Fact]
    public void AchievementsShowFromTheTabAndTheTopBar()
    {
        var bar = Play.StartMain().menuBarController.menuBarUICanvas;
        AchievementsController.UnlockAchievement("YOUR_ACHIEVEMENT_ID_01");
        AchievementsController.UnlockAchievement("YOUR_ACHIEVEMENT_ID_05");
        // Unlocks the 08 achievement ten times. The printed list then shows it at 100, the same as
        // the 01 achievement unlocked once.
        for (int i = 0; i < 10; i++) AchievementsController.UnlockAchievement("YOUR_ACHIEVEMENT_ID_08");
        Play.Click("MenuBar/3");
        Assert.Contains("Achievements: YOUR_ACHIEVEMENT_ID_01 100, YOUR_ACHIEVEMENT_ID_05 1, YOUR_ACHIEVEMENT_ID_08 100", Play.output.ToString());
        // The achievements tab shows the list without moving the bar away from the game tab.
        Assert.Equal(2, bar.currentIndex);
        Play.output.GetStringBuilder().Clear();
        Play.Click("Bar Upper/3");
        Assert.Contains("Achievements: YOUR_ACHIEVEMENT_ID_01 100", Play.output.ToString());
    }

    [Fact]
    public void CoinBalanceFollowsTheSaveAndExplainsOnTap()
    {
        Play.StartMain(new DataStore { coins = 7 });
        Assert.Equal("7", Play.Text("Bar Upper/1/1"));
        ManagerStore.dataStore.coins = 12;
        // The label does not change on the same frame. It shows the new balance once 0.6 s of game
        // time has run.
        EngineLoop.Run(0.6f);
        Assert.Equal("12", Play.Text("Bar Upper/1/1"));
        Play.Click("Bar Upper/1");
        Assert.Equal("Collect more coins throughout the game to unlock new deck designs.", Play.Message);
    }

    [Fact]
    public void PremiumRewardUnderFiveWinsOnlyTellsWhatRemains()
    {
        var data = new DataStore { accountWonGames = 2 };
        Play.StartMain(data);
        var coins = Play.Find("Bar Upper/0/1/2/0/1").transform;
        // With 2 wins, the first two of the five coin markers are lit.
        Assert.Equal(new[] { true, true, false, false, false }, Enumerable.Range(0, 5).Select(i => coins.GetChild(i).gameObject.activeSelf));
        Play.Click("Bar Upper/0/1/2");
        // Five wins are needed, so 5 - 2 = 3 remain, and nothing is taken from the save.
        Assert.Equal("You need to win 3 more Solitaire Games \n to receive your prize.", Play.Message);
        Assert.Equal(2, data.accountWonGames);
        Assert.Empty(data.premiumCardCodes);
    }

    [Fact]
    public void PremiumRewardAtFiveWinsGivesThreeCardsOrCoinsWithItsEnvelope()
    {
        // Every simple card is owned, so each simple one drawn comes as a coin.
        var simple = CollectionHelper.allItemBlocks.Where(p => p.Value.itemCard.typeReward == TypeReward.Simple).Select(p => p.Key).ToList();
        var data = new DataStore { accountWonGames = 5, simpleCardCodes = simple };
        Play.StartMain(data);
        Play.Click("Bar Upper/0/1/2");
        // Three rewards are given, each as a premium card or as a coin, and the win count starts
        // again from 0.
        Assert.Equal(3, data.coins + data.premiumCardCodes.Count);
        Assert.Equal(0, data.accountWonGames);
        Assert.Contains("Sobre Animation plays abrir", Play.output.ToString());
        // The opened envelope plays its animation and counts toward the envelope mission. The
        // animation object is gone after 3 s.
        Assert.Equal(1, Mission.MissionHelper.MissionInformation(Mission.MissionEnum.GeneralModel_Open10Envelopes).missionRecord.count);
        EngineLoop.Run(3);
        Assert.Null(Play.Find("Sobre Animation"));
    }

    [Fact]
    public void SimpleRewardHidesForSixHoursAfterAClaim()
    {
        var data = new DataStore();
        Play.StartMain(data);
        Play.Click("Bar Upper/2/3");
        // One reward is given, as a coin, a simple card or a premium card.
        Assert.Equal(1, data.coins + data.simpleCardCodes.Count + data.premiumCardCodes.Count);
        Assert.Contains("Sobre Animation plays abrir", Play.output.ToString());
        EngineLoop.Run(1.1f);
        Assert.False(Play.Find("Bar Upper/2/3").activeSelf);
        // After the claim the button hides and the timer starts just under six hours.
        Assert.StartsWith("05 hrs 59 min", Play.Text("Bar Upper/2/0"));
    }
}
