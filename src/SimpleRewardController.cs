/*
 * Grants a single-draw reward every six hours. lastSimpleReward in the store holds the time at
 * which the next reward becomes available, and FinishedTime compares it with server time. The
 * Counter coroutine runs once per second on the scene's Init_Menu and uses that comparison to show
 * the claim button and a countdown text. Claiming raises RewardEvent, stores the card or pays a
 * coin, and sets the availability time six hours ahead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SimpleRewardController
{
    Button buttonReward;
    Text message;
    Init_Menu init;
    TimeSpan diff;
    int hoursLimit = 6;
    public event EventHandler<RewardEvent> RewardEvent;
    public SimpleRewardController(GameObject gameObject)
    {
        // The outer button plays a sound only while the reward button is hidden, but it shows the
        // six-hour notice on every click.
        gameObject.GetComponent<Button>().onClick.AddListener(()=> {
            if (!buttonReward.gameObject.activeSelf)
            {
                SoundsMenuController.MenuButton();
            }
            ViewController
                          .GenerateGlobalMessageUpper()
                          .Message(new List<Message> {
                         new Message{text = "A new reward will be available for you every 6 hours.", duration = 2 },
                          })
                          .Show(false, 3);
        });
        buttonReward = gameObject.transform.GetChild(3).GetComponent<Button>();
        buttonReward.gameObject.SetActive(false);
        buttonReward.onClick.AddListener(GetSimpleReward);
        message = gameObject.transform.GetChild(0).GetComponent<Text>();
        // The placeholder text stays until the coroutine runs. The coroutine starts only if server
        // time was already obtained at construction; otherwise the button stays hidden.
        message.text = $"-- hrs --min";

        init = UnityEngine.GameObject.FindObjectOfType<Init_Menu>();
        if (TimeManager.instance.isServerTimeObtained())
        {
            init.StartCoroutine(Counter());
        }

    }
    void GetSimpleReward()
    {
        SoundsMenuController.Rewards();
        buttonReward.gameObject.SetActive(false);
        List<string> codes = null;
        List<string> simpleCards = new List<string>();
        List<string> premiumCards = new List<string>();
        // One code is drawn, from the simple or premium pool with equal odds.
        if (new System.Random().Next(0, 2) % 2 == 0)
        {
            simpleCards.AddRange(codes = CollectionHelper.GetRandomCode(TypeReward.Simple, 1));
        }
        else
        {
            premiumCards.AddRange(codes = CollectionHelper.GetRandomCode(TypeReward.Premium, 1));
        }
        codes = RewardHelper.NoRepeatsDataStore(codes);
        if (RewardEvent != null)
            RewardEvent(this, new RewardEvent { Codes = codes, typeReward = TypeReward.Simple});
        var previousActivated = CollectionHelper.CountDeckActives(ManagerStore.dataStore.simpleCardCodes, ManagerStore.dataStore.premiumCardCodes);
        // One coin is paid when NoRepeatsDataStore leaves no code, and none when the drawn code
        // remains.
        ManagerStore.dataStore.coins += 1 - codes.Count;
        ManagerStore.dataStore.AddPremiumCardCodes(premiumCards);
        ManagerStore.dataStore.AddSimpleCardCodes(simpleCards);
        var actualActivated = CollectionHelper.CountDeckActives(ManagerStore.dataStore.simpleCardCodes, ManagerStore.dataStore.premiumCardCodes);
        if (actualActivated > previousActivated)
        {
            Mission.MissionHelper.AddValueMission(Mission.MissionEnum.GeneralModel_Unlock3Decks, 1);
        }
        // The stored value is the next availability time, not the claim time: claiming at 12:00
        // server time stores 18:00.
        ManagerStore.dataStore.lastSimpleReward = TimeManager.instance.getTime().AddHours(hoursLimit);
        ManagerStore.SaveStore();
    }

    IEnumerator Counter()
    {
        UpdateButton();
        while (true)
        {
            UpdateMessage();
            UpdateButton();
            yield return new WaitForSeconds(1);
        }
    }
    bool FinishedTime()
    {
        TimeSpan counter = ManagerStore.dataStore.lastSimpleReward - TimeManager.instance.getTime();
        double diffSeconds = counter.TotalSeconds;
        // The reward shows only when the remaining time is zero or less and server time has been
        // obtained, so without server time it never shows.
        return diffSeconds <= 0 && TimeManager.instance.isServerTimeObtained();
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
    void UpdateMessage()
    {
        if (!FinishedTime())
        {
            TimeSpan counter = (ManagerStore.dataStore.lastSimpleReward.Subtract(TimeManager.instance.getTime()));
            // Hours, minutes and seconds are zero-padded to two digits: 1 h 5 min 9 s left reads
            // "01 hrs 05 min 09 sec". Whole days are not shown, because TimeSpan.Hours excludes
            // them.
            message.text = $"{(counter.Hours < 10 ? "0" + counter.Hours : "" + counter.Hours)} hrs {(counter.Minutes < 10 ? "0" + counter.Minutes : "" + counter.Minutes)} min {(counter.Seconds < 10 ? "0" + counter.Seconds : "" + counter.Seconds)} sec";

        }
    }
}

/// <summary>
/// Event data shared by both reward controllers: the codes left after NoRepeatsDataStore and the
/// reward kind that produced them.
/// </summary>
public class RewardEvent : EventArgs
{
    public List<string> Codes;
    public TypeReward typeReward;
}
