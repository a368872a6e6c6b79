/*
 * Hands out a premium reward of three collection draws once the player has won five games, then
 * resets the win count. The constructor finds child objects, wires the reward button, shows the
 * win markers and starts a one-second Counter on the scene's Init_Menu to keep the button state
 * current. The outer button shows a waiting message while the reward button is hidden. RewardEvent
 * carries the drawn codes to listeners before the store is updated and saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PremiumRewardController
{
    Button buttonReward;
    GameObject panelCoins;
    Init_Menu init;

    public event EventHandler<RewardEvent> RewardEvent;
    public PremiumRewardController(GameObject gameObject)
    {
        gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!buttonReward.gameObject.activeSelf) {
                ViewController
                .GenerateGlobalMessageUpper()
                .Message(new List<Message> {
                    new Message{text = $"Wait until the other day and collect trophies for win a new prize.", duration = 2 },
               })
                .Show(false, 3);

            }
        });

        panelCoins = gameObject.transform.GetChild(2).GetChild(0).GetChild(1).gameObject;
        buttonReward = gameObject.transform.GetChild(2).GetComponent<Button>();
        buttonReward.onClick.AddListener(GetPremiumReward);
        UpdateView();
        init = UnityEngine.GameObject.FindObjectOfType<Init_Menu>();
        init.StartCoroutine(Counter());
    }
    void GetPremiumReward()
    {
        // Five wins are required. With 3 wins, the message asks for 2 more and nothing else
        // changes.
        if (ManagerStore.dataStore.accountWonGames < 5)
        {
            SoundsMenuController.MenuButton();
            ViewController
                            .GenerateGlobalMessageUpper()
                            .Message(new List<Message> {
                                new Message{text = "You need to win " + (5 - ManagerStore.dataStore.accountWonGames) +" more Solitaire Games \n to receive your prize.", duration = 2 },
                           })
                            .Show(false, 3);
            return;
        }
        SoundsMenuController.Rewards();
        System.Random r = new System.Random();
        List<string> codes = new List<string>();

        List<string> simpleCards = new List<string>();
        List<string> premiumCards = new List<string>();
        // Three distinct codes are drawn, each from the simple or premium pool with equal odds. A
        // repeat decrements i so that round is drawn again, but the repeat has already been added
        // to its pool list; the Distinct calls below remove it.
        for (int i = 0; i < 3; i++)
        {
            string code;
            if (r.Next(0, 2) % 2 == 0)
            {
                simpleCards.Add(code = CollectionHelper.GetRandomCode(TypeReward.Simple, 1)[0]);
            }
            else
            {
                premiumCards.Add(code = CollectionHelper.GetRandomCode(TypeReward.Premium, 1)[0]);
            }
            if (codes.Contains(code))
            {
                i--;
            }
            else
            {
                codes.Add(code);
            }

        }
        simpleCards = simpleCards.Distinct().ToList();
        premiumCards = premiumCards.Distinct().ToList();

        simpleCards = RewardHelper.NoRepeatsDataStore(simpleCards);
        premiumCards = RewardHelper.NoRepeatsDataStore(premiumCards);

        // Each of the three draws missing from the filtered list is paid as one coin. For example,
        // if two codes remain after NoRepeatsDataStore, coins rise by 1.
        codes = RewardHelper.NoRepeatsDataStore(codes);
        if (RewardEvent != null)
            RewardEvent(this, new RewardEvent { Codes = codes, typeReward = TypeReward.Premium});
        // Active decks are counted before and after the cards are added. The unlock-decks mission
        // advances by one whenever the count grows, however many decks were added.
        var previousActivated = CollectionHelper.CountDeckActives(ManagerStore.dataStore.simpleCardCodes, ManagerStore.dataStore.premiumCardCodes);
        ManagerStore.dataStore.coins += 3 - codes.Count;
        ManagerStore.dataStore.AddPremiumCardCodes(premiumCards);
        ManagerStore.dataStore.AddSimpleCardCodes(simpleCards);
        var actualActivated = CollectionHelper.CountDeckActives(ManagerStore.dataStore.simpleCardCodes, ManagerStore.dataStore.premiumCardCodes);
        if (actualActivated > previousActivated)
        {
            Mission.MissionHelper.AddValueMission(Mission.MissionEnum.GeneralModel_Unlock3Decks, 1);
        }
        // The win count restarts at zero and the claim time is stored before saving, so UpdateView
        // then empties the markers.
        ManagerStore.dataStore.accountWonGames = 0;
        ManagerStore.dataStore.lastPremiumReward = TimeManager.instance.getTime();
        ManagerStore.SaveStore();
        UpdateView();
    }

    public void UpdateView()
    {
        UpdateCoin();
        UpdateButton();
    }
    void UpdateCoin()
    {
        for (int i = 0; i < panelCoins.transform.childCount; i++)
        {
            Transform t = panelCoins.transform.GetChild(i);
            t.gameObject.SetActive(false);
        }

        // All markers are hidden first, then the first accountWonGames markers are shown, capped
        // at the number of markers. For example, 3 wins with 5 markers lights the first three.
        for (int i = 0; i < ManagerStore.dataStore.accountWonGames && i < panelCoins.transform.childCount; i++)
        {
            Transform t = panelCoins.transform.GetChild(i);
            t.gameObject.SetActive(true);
        }

    }
    void UpdateButton()
    {
        if (FinishedTime())
        {
            buttonReward.gameObject.SetActive(true);
        }
        else
        {
            buttonReward.gameObject.SetActive(false);
        }
    }
    IEnumerator Counter()
    {
        while (true)
        {
            UpdateButton();
            UpdateMessage();
            yield return new WaitForSeconds(1);
        }
    }
    bool FinishedTime()
    {
        return true;
    }
    void UpdateMessage()
    {
        TimeSpan counter = (TimeManager.instance.getTime().AddDays(1).Date.Subtract(TimeManager.instance.getTime()));
    }
}
