/*
 * Tests that play a Klondike deal through the Play helper. Each test starts a game and lays out a
 * fixed position with Arrange, then drags or taps card objects by their scene path and checks the
 * piles with Names. The model's pile indices are 0 for the stock, 1 for the waste, 2 to 5 for
 * Foundation0 to Foundation3, and 6 to 12 for Tableau0 to Tableau6. Drag and Tap each run the
 * engine for 0.1 s so moves and animations finish before anything is asserted.
 */
using TypePile;
using UnityEngine;
using Xunit;

public class GameTests
{
    // Puts the named cards on the piles of those indices (a leading '-' lays one face down); the rest
    // lie face down on the last tableau pile.
    static void Arrange(Init_Game game, params (int pile, string cards)[] layout)
    {
        // Collects every card by name before the piles are emptied. ToDictionary throws if two
        // cards share a name, so card names must be unique.
        var all = game.mode.piles.SelectMany(p => p.cards).ToDictionary(c => c.name);
        game.mode.piles.ForEach(p => p.cards.Clear());
        foreach (var (pile, names) in layout)
        {
            foreach (var name in names.Split(' '))
            {
                var card = all[name.TrimStart('-')];
                all.Remove(card.name);
                card.isFaceUp = !name.StartsWith("-");
                game.mode.piles[pile].cards.Add(card);
            }
        }
        // Whatever the layout left out goes face down onto piles[12], which is Tableau6, so the
        // deck stays at 52 cards.
        foreach (var card in all.Values)
        {
            card.isFaceUp = false;
            game.mode.piles[12].cards.Add(card);
        }
        // The model was changed directly, so the scene objects are refreshed before any drag or
        // tap looks them up by path.
        game.UpdateView();
    }

    /// <summary>
    /// Writes a face-down card with a leading '-', the same notation Arrange reads, so a layout and
    /// the expected result can be written the same way.
    /// </summary>
    static string Names(Pile pile) => string.Join(" ", pile.cards.Select(c => (c.isFaceUp ? "" : "-") + c.name));

    static void Drag(string from, string to)
    {
        // The card is dropped at the target object's position, as a player's drag would end there.
        EngineLoop.Drag(Play.Find(from), Play.Find(to).transform.position);
        EngineLoop.Run(0.1f);
    }

    static void Tap(string path)
    {
        EngineLoop.Tap(Play.Find(path));
        EngineLoop.Run(0.1f);
    }

    [Fact]
    public void PlayDealsKlondike()
    {
        var game = Play.Game();
        Assert.Equal(52, GameObject.FindObjectsOfType<CardView>().Length);
        Assert.Equal(13, GameObject.FindObjectsOfType<SpotView>().Length);
        // The counts confirm the index map: 24 cards in the stock, an empty waste and foundations,
        // then 1 to 7 cards on the tableaus.
        Assert.Equal(new[] { 24, 0, 0, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7 }, game.mode.piles.Select(p => p.cards.Count));
        Assert.All(game.mode.Piles(PileType.Tableau), p => Assert.True(p.top.isFaceUp && p.cards.Count(c => c.isFaceUp) == 1));
    }

    [Fact]
    public void DropMovesTheRunAndTurnsUpTheCardUnderIt()
    {
        var game = Play.Game();
        Arrange(game, (6, "-2C 8S 7H"), (7, "9D"));
        // 7H on 9D is not one rank lower, so the drop is refused.
        Drag("Tableau0/7H", "Tableau1/9D");
        Assert.Equal("-2C 8S 7H", Names(game.mode.piles[6]));
        // The refused card goes back to its own place in Tableau0 instead of staying where it was
        // dropped.
        Assert.Equal(Play.Find("Tableau0").transform.position + new Vector3(0, -0.6f, -0.02f), Play.Find("Tableau0/7H").transform.position);
        // Dragging 8S carries 7H above it. Once the run is gone, the face-down 2C under it is
        // turned up.
        Drag("Tableau0/8S", "Tableau1/9D");
        Assert.Equal("2C", Names(game.mode.piles[6]));
        Assert.Equal("9D 8S 7H", Names(game.mode.piles[7]));
        // In the new pile 7H is linked as 8S's childCard, so the run keeps moving as one.
        Assert.Same(Play.Find("Tableau1/7H").GetComponent<CardView>(), Play.Find("Tableau1/8S").GetComponent<CardView>().childCard);
    }

    [Fact]
    public void FoundationTakesAnAceFirstThenTheSameSuitUpward()
    {
        var game = Play.Game();
        Arrange(game, (6, "2H"), (7, "AH"), (8, "3H"), (9, "2S"));
        // In turn these drops test a two before any ace (refused), the ace (taken), a two of
        // another suit (refused), a three after the ace (refused) and then the two of hearts
        // (taken).
        foreach (var card in new[] { "Tableau0/2H", "Tableau1/AH", "Tableau3/2S", "Tableau2/3H", "Tableau0/2H" })
            Drag(card, "Foundation0");
        Assert.Equal("AH 2H", Names(game.mode.piles[2]));
    }

    [Fact]
    public void StockDrawsOneOrThreeAndItsEmptySpotTurnsTheWasteBack()
    {
        var game = Play.Game();
        // Five face-down spades on the stock, with 5S on top.
        Arrange(game, (0, "-AS -2S -3S -4S -5S"));
        Tap("Stock/5S");
        Assert.Equal("5S", Names(game.mode.piles[1]));
        // With stealOneCard off a tap draws three cards, so 4S, 3S and 2S follow 5S on the waste.
        GlobalSettings.stealOneCard = false;
        Tap("Stock/4S");
        Assert.Equal("5S 4S 3S 2S", Names(game.mode.piles[1]));
        Tap("Stock/AS");
        // Tapping the empty stock spot turns the waste back face down in its original order.
        Tap("Stock");
        // GlobalSettings is static and shared by every test, so the default is restored.
        GlobalSettings.stealOneCard = true;
        Assert.Equal("-AS -2S -3S -4S -5S", Names(game.mode.piles[0]));
        Assert.Empty(game.mode.piles[1].cards);
    }

    [Fact]
    public void TapPlaysACardWhereItFitsElseShakesIt()
    {
        var game = Play.Game();
        Arrange(game, (6, "AH"), (7, "-3C 5S 4D"), (8, "9C"));
        Tap("Tableau0/AH");
        Assert.Equal("AH", Names(game.mode.piles[2]));
        // Clears the log so the Vibrate lines checked below can only come from the next tap.
        Play.output.GetStringBuilder().Clear();
        // 5S fits on no foundation and on no tableau top, so neither it nor the 4D riding on it
        // moves, and each card logs a Vibrate.
        Tap("Tableau1/5S");
        Assert.Equal("-3C 5S 4D", Names(game.mode.piles[7]));
        Assert.Contains("Tableau1/5S/0: Vibrate", Play.output.ToString());
        Assert.Contains("Tableau1/4D/0: Vibrate", Play.output.ToString());
    }

    [Fact]
    public void PauseMenuStopsTimeRestartsAndGoesHome()
    {
        var game = Play.Game();
        // Opening the pause menu stops time. Resume at 0/1/2 and restart at 0/1/1 set it back to
        // 1, and a restart builds a new Init_Game.
        Play.Click("Menu/Menu");
        Assert.Equal(0, Time.timeScale);
        Play.Click("Menu/0/1/2");
        Assert.Equal(1, Time.timeScale);
        Play.Click("Menu/Menu");
        Play.Click("Menu/0/1/1");
        Assert.Equal(1, Time.timeScale);
        Assert.NotSame(game, GameObject.FindObjectOfType<Init_Game>());
        // A streak of 2 is added before going home through 0/1/0, and leaving this way sets that
        // streak count back to 0.
        Mission.MissionHelper.AddValueMission(Mission.MissionEnum.GeneralMode_Win4TimesInARow, 2);
        Play.Click("Menu/Menu");
        Play.Click("Menu/0/1/0");
        Assert.Equal(1, Time.timeScale);
        Assert.NotNull(GameObject.FindObjectOfType<Init_Menu>());
        Assert.Equal(0, Mission.MissionHelper.MissionInformation(Mission.MissionEnum.GeneralMode_Win4TimesInARow).missionRecord.count);
    }

    [Fact]
    public void WonDealOpensTheWinPanelOnceAndCountsOneWin()
    {
        var game = Play.Game();
        var values = new[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
        // Every foundation is complete except spades, which stops at the queen. The last king lies
        // on Tableau0, so one drop wins.
        Arrange(game, (2, string.Join(" ", values.Select(v => v + "C"))), (3, string.Join(" ", values.Select(v => v + "D"))),
            (4, string.Join(" ", values.Select(v => v + "H"))), (5, string.Join(" ", values.SkipLast(1).Select(v => v + "S"))), (6, "KS"));
        Drag("Tableau0/KS", "Foundation3");
        // The king is taken back and dropped again, yet only one Win panel button exists and only
        // one won game is counted.
        Drag("Foundation3/KS", "Tableau0");
        Drag("Tableau0/KS", "Foundation3");
        Assert.Single(GameObject.FindObjectsOfType<UnityEngine.UI.Button>(), b => b.transform.parent?.name == "Win");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(1, ManagerStore.dataStore.accountWonGames);
        Assert.Equal(1, Mission.MissionHelper.MissionInformation(Mission.MissionEnum.GeneralMode_Win4TimesInARow).missionRecord.count);
        Play.Click("Win/0");
        Assert.Equal(1, Time.timeScale);
        // One win lights the first of the reward coin markers in the top bar.
        Assert.True(Play.Find("Bar Upper/0/1/2/0/1/0").activeSelf);
    }
}
