using System.Collections.Generic;
using System.Linq;
using TypePile;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Start of the game scene "Game": deals, makes a view for each spot and card, and joins the
/// controllers.
/// </summary>
public class Init_Game : MonoBehaviour
{
    public Mode mode;
    public ModeratorController moderatorController;
    public WinController winController;
    public MenuController menuController;
    public Dictionary<Card, GameObject> cards = new Dictionary<Card, GameObject>();
    public Dictionary<PileType, List<GameObject>> deckSpotView = new Dictionary<PileType, List<GameObject>>();

    void Start()
    {
        mode = new Mode();
        for (int i = 0; i < mode.piles.Count; i++)
        {
            var pile = mode.piles[i];
            if (!deckSpotView.ContainsKey(pile.type))
                deckSpotView[pile.type] = new List<GameObject>();
            var spot = ViewController.GetPrefab("Prefab/Game/Spot");
            spot.name = pile.type + (i < 2 ? "" : deckSpotView[pile.type].Count.ToString());
            // Stock, waste, a gap and the foundations on the top row; the tableau below.
            spot.transform.position = i < 6 ? new Vector3((i < 2 ? i : i + 1) * 1.5f, 0) : new Vector3((i - 6) * 1.5f, -2);
            deckSpotView[pile.type].Add(spot);
            foreach (var card in pile.cards)
            {
                cards[card] = ViewController.GetPrefab("Prefab/Game/Card");
                cards[card].name = card.name;
                cards[card].GetComponent<CardView>().card = card;
            }
        }
        moderatorController = new ModeratorController(mode, cards, deckSpotView);
        moderatorController.UpdatedModel += (o, e) => UpdateView();
        foreach (var card in cards.Values)
            card.GetComponent<CardView>().moderator = moderatorController;
        foreach (var spot in deckSpotView.Values.SelectMany(v => v))
            spot.GetComponent<SpotView>().moderator = moderatorController;
        winController = new WinController(mode);
        menuController = new MenuController(mode, winController);
        menuController.ResetOption += (o, e) => Time.timeScale = 1;
        menuController.HomeOption += (o, e) => Time.timeScale = 1;
        UpdateView();
        SoundsMenuController.Initialize();
    }

    /// <summary>
    /// Lays the cards out by pile: under their spot in pile order, a tableau fanned downward, each
    /// linked to the card lying on it and showing its face or back.
    /// </summary>
    public void UpdateView()
    {
        foreach (var spot in deckSpotView.Values.SelectMany(v => v))
        {
            var pile = spot.GetComponent<SpotView>().pile;
            for (int i = 0; i < pile.cards.Count; i++)
            {
                var card = pile.cards[i];
                var view = cards[card].GetComponent<CardView>();
                view.transform.SetParent(spot.transform);
                view.transform.localPosition = new Vector3(0, pile.type == PileType.Tableau ? -0.3f * i : 0, -0.01f * i);
                view.childCard = i + 1 < pile.cards.Count ? cards[pile.cards[i + 1]].GetComponent<CardView>() : null;
                view.transform.GetChild(0).GetComponent<Image>().sprite = ViewController.GetSprite(card.isFaceUp ? "Sprites/Cards/" + card.name : "Sprites/Cards/Back");
            }
        }
    }
}

public abstract class RootChild
{
}

/// <summary>
/// Opens the win panel once the deal is won: time stops, and the win counts for the premium reward
/// and the win-streak mission; its button goes back to "Main".
/// </summary>
public class WinController
{
    public bool isOpen;

    public WinController(Mode mode)
    {
        mode.ChangedInformation += (o, e) =>
        {
            if (!isOpen && mode.IsWon())
                Open();
        };
    }

    void Open()
    {
        isOpen = true;
        var panel = ViewController.GetPrefab("Prefab/UI/Win");
        Time.timeScale = 0;
        ManagerStore.dataStore.accountWonGames++;
        Mission.MissionHelper.AddValueMission(Mission.MissionEnum.GeneralMode_Win4TimesInARow, 1);
        ManagerStore.SaveStore();
        panel.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
        {
            SoundsMenuController.MenuButton();
            Time.timeScale = 1;
            SceneManager.LoadScene("Main");
        });
    }
}
