/*
 * Builds the menu's bottom bar and the modal of the selected tab. GenerateBar parents each tile to
 * the bar, spaces the tiles and hooks each tile's button to SelectByIndex. SelectByIndex destroys
 * any open modal, creates a new one and fills it through a new instance of the tile's
 * ViewMenuBarModal type; a true result from StartingModal removes the modal again and raises
 * CloseModal. background, ratioSeparation, tiles and every tile's buttonAction must be set before
 * GenerateBar. The collection tab spends coins and adds card codes through ManagerStore, and
 * counts each unlock toward a mission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// One tile of the bottom bar: its button content and the ViewMenuBarModal type that fills its modal.
/// </summary>
public class ViewElementBar
{
    public GameObject content;
    /// <summary>
    /// Created with Activator.CreateInstance and cast to ViewMenuBarModal, so it must be a subclass
    /// with a public parameterless constructor or selecting the tab throws.
    /// </summary>
    public Type modal;
    /// <summary>
    /// Returns the Button inside the tile's content that selects the tab; the constructor leaves it
    /// null, and GenerateBar calls it for every tile.
    /// </summary>
    public Func<GameObject, Button> buttonAction;

    public ViewElementBar(GameObject content, Type modal)
    {
        this.content = content;
        this.modal = modal;
    }
}

/// <summary>
/// The bottom bar: one tile a tab, and one modal at a time for the selected tab.
/// </summary>
public class MenuBarUICanvas
{
    public Sprite background;
    public float ratioSeparation;
    public List<ViewElementBar> tiles;
    /// <summary>
    /// Changed only by SelectByIndex, so it reads 0 until a tab is selected, and it keeps the tab's
    /// index even when that tab closes its modal at once.
    /// </summary>
    public int currentIndex { get; private set; }
    public event EventHandler CloseModal;
    GameObject modal;

    public void GenerateBar()
    {
        var bar = ViewController.GetPrefab("Prefab/UI/MenuBar");
        bar.GetComponent<Image>().sprite = background;
        for (int i = 0; i < tiles.Count; i++)
        {
            // A copy per pass: the lambdas would otherwise share i and all select index
            // tiles.Count once the loop ends.
            var index = i;
            tiles[i].content.transform.SetParent(bar.transform);
            // Tiles are centred on the bar, ratioSeparation apart.
            tiles[i].content.transform.localPosition = new Vector3((i - (tiles.Count - 1) / 2f) * ratioSeparation, 0);
            tiles[i].buttonAction(tiles[i].content).onClick.AddListener(() => SelectByIndex(index));
        }
    }

    /// <summary>
    /// Replaces the open modal with the tab's; a tab whose StartingModal returns true closes it at once.
    /// </summary>
    public void SelectByIndex(int index)
    {
        // The old modal is destroyed even when the same tab is selected again, so reselecting
        // rebuilds it.
        if (modal != null)
            GameObject.Destroy(modal);
        currentIndex = index;
        modal = ViewController.GetPrefab("Prefab/UI/Modal");
        // A new view object each time, so nothing carries over between selections of a tab.
        var view = (ViewMenuBarModal)Activator.CreateInstance(tiles[index].modal);
        if (view.StartingModal(modal))
        {
            // The old modal is already gone, so after this no modal stays open.
            GameObject.Destroy(modal);
            if (CloseModal != null)
                CloseModal(this, EventArgs.Empty);
        }
    }
}

public abstract class ViewMenuBarModal
{
    /// <summary>
    /// Fills the modal; true closes it at once.
    /// </summary>
    public abstract bool StartingModal(GameObject modal);
}

public class GameMenuController : ViewMenuBarModal
{
    public override bool StartingModal(GameObject modal)
    {
        var play = ViewController.GetPrefab("Prefab/UI/Game/Play");
        play.transform.SetParent(modal.transform);
        // SetParent keeps world scale by default, which can change the local scale; resetting it
        // shows the prefab at its own size inside the modal.
        play.transform.localScale = Vector3.one;
        play.GetComponent<Button>().onClick.AddListener(() =>
        {
            SoundsMenuController.MenuButton();
            SceneManager.LoadScene("Game");
        });
        return false;
    }
}

public class AchievementsMenuController : ViewMenuBarModal
{
    public override bool StartingModal(GameObject modal)
    {
        Social.ShowAchievementsUI();
        // Shows the platform's achievements screen and returns true, so the empty modal is removed
        // and CloseModal fires.
        return true;
    }
}

/// <summary>
/// Each deck design with its owned cards; an incomplete deck is unlocked for its coin price.
/// </summary>
public class CollectionMenuController : ViewMenuBarModal
{
    /// <summary>
    /// Kept so that GenerateDecks can rebuild the panel inside the same modal after an unlock.
    /// </summary>
    GameObject modal;

    public override bool StartingModal(GameObject modal)
    {
        this.modal = modal;
        GenerateDecks();
        return false;
    }

    void GenerateDecks()
    {
        var collection = ViewController.GetPrefab("Prefab/UI/Collection/Panel_Collection");
        collection.transform.SetParent(modal.transform);
        collection.transform.localScale = Vector3.one;
        // Read once before building, so the "new" marks reflect the list as it stood when the tab
        // opened.
        var unseen = GlobalSettings.unseenCards;
        foreach (var deck in CollectionHelper.allItemBlocks.GroupBy(p => p.Value.itemCard))
        {
            var panel = ViewController.GetPrefab("Prefab/UI/Collection/Deck");
            panel.transform.SetParent(collection.transform);
            panel.transform.localScale = Vector3.one;
            var codes = deck.Select(p => p.Key).ToList();
            // The deck's codes minus what NoRepeatsDataStore returns; this list drives the count
            // text, the card images and whether the unlock button shows.
            var owned = codes.Except(RewardHelper.NoRepeatsDataStore(codes)).ToList();
            panel.transform.GetChild(0).GetComponent<Text>().text = deck.Key.styleDeck;
            // For example "3/4" when three of a design's four cards are owned.
            panel.transform.GetChild(1).GetComponent<Text>().text = $"{owned.Count}/{codes.Count}";
            foreach (var code in owned)
            {
                var card = ViewController.GetPrefab("Prefab/UI/Collection/Card");
                card.transform.SetParent(panel.transform.GetChild(2));
                card.transform.localScale = Vector3.one;
                card.GetComponent<Image>().sprite = ViewController.GetSprite(CardViewHelper.GetStringPath(deck.Key.styleDeck) + "/" + CollectionHelper.allItemBlocks[code].itemBlock.pathImage);
                // Child 0 is the "new" mark.
                card.transform.GetChild(0).gameObject.SetActive(unseen.Contains(code));
            }
            var unlock = panel.transform.GetChild(3).GetComponent<Button>();
            unlock.gameObject.SetActive(owned.Count < codes.Count);
            unlock.transform.GetChild(0).GetComponent<Text>().text = $"Unlock: {deck.Key.price} coins";
            unlock.onClick.AddListener(() =>
            {
                // After a paid unlock the panel is destroyed and rebuilt so counts and buttons
                // update; the unseen list was cleared by the first build and Unlock adds nothing
                // to it, so no "new" marks appear.
                if (Unlock(deck.Key, codes))
                {
                    GameObject.Destroy(collection);
                    GenerateDecks();
                }
            });
        }
        // The marked cards count as seen from now on.
        GlobalSettings.unseenCards = new List<string>();
    }

    bool Unlock(ItemCard deck, List<string> codes)
    {
        SoundsMenuController.MenuButton();
        // Too few coins: a message is shown, nothing is spent and false leaves the panel as it is.
        if (ManagerStore.dataStore.coins < deck.price)
        {
            ViewController
                .GenerateGlobalMessageUpper()
                .Message(new List<Message> {
                    new Message{text = "Collect more coins throughout the game to unlock new deck designs.", duration = 2 },
                })
                .Show(false, messageEmojiSprite.Coin);
            return false;
        }
        // Every code of the design is passed, and the Add methods skip codes already owned, so
        // only missing cards are added.
        ManagerStore.dataStore.coins -= deck.price;
        if (deck.typeReward == TypeReward.Simple)
            ManagerStore.dataStore.AddSimpleCardCodes(codes);
        else
            ManagerStore.dataStore.AddPremiumCardCodes(codes);
        // Each unlock adds 1 to the deck mission, which saves; the SaveStore after it saves again.
        Mission.MissionHelper.AddValueMission(Mission.MissionEnum.GeneralModel_Unlock3Decks, 1);
        ManagerStore.SaveStore();
        return true;
    }
}
