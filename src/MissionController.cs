/*
 * Opens the missions window and fills it with one row per mission record. The constructor wires
 * the button at child 3 of the given object. Without server time, that button only shows a short
 * internet message; otherwise GenerateUI builds the window, which closes through its FocusInstance
 * or its close button. Rows come from the tutorial, three-day and weekly record lists, in that
 * order. GenerateItem renders each row and calls itself again to replace a row after an expired
 * mission is changed or a reward is claimed.
 */
using Mission;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MissionController
{
    public MissionController(GameObject gameObject)
    {
        gameObject.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
        {
            // Mission expiry is measured against server time, so the window is not built until
            // that time is available.
            if (!TimeManager.instance.isServerTimeObtained())
            {
                ViewController
                             .GenerateGlobalMessageUpper()
                             .Message(new List<Message> {
                             new Message{ text = "You need internet connection.", duration = 2F},
                             })
                             .Show(false, 3);
                return;
            }
            GenerateUI();
        });
    }

    void GenerateUI()
    {
        SoundsMenuController.MenuButton();
        var ui = ViewController.GetPrefab("Prefab/UI/Mission/UI - Missions");
        ui.GetComponent<Canvas>().worldCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        var focusInstance = ui.AddComponent<FocusInstance>();
        focusInstance.priorityFocus = 5;
        focusInstance.FocusEvent += (o, e) =>
        {
            GameObject.Destroy(ui);
        };
        ui.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            GameObject.Destroy(ui);
        });
        // The date is read once and captured by every row's callbacks. Replacements made later
        // while the window stays open therefore use the time at which it opened.
        var toDay = TimeManager.instance.getTime();
        var content = ui.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetChild(0);
        for (var i = 0; i < MissionHelper.missionStore.tutorialMissionRecord.Count; i++)
        {
            GenerateItem(content, MissionHelper.MissionInformation(MissionHelper.missionStore.tutorialMissionRecord[i].code), toDay);
        }
        for (var i = 0; i < MissionHelper.missionStore.threeDayMissionRecord.Count; i++)
        {
            GenerateItem(content, MissionHelper.MissionInformation(MissionHelper.missionStore.threeDayMissionRecord[i].code), toDay);
        }
        for (var i = 0; i < MissionHelper.missionStore.weeklyMissionRecord.Count; i++)
        {
            GenerateItem(content, MissionHelper.MissionInformation(MissionHelper.missionStore.weeklyMissionRecord[i].code), toDay);
        }
    }

    void GenerateItem(Transform content, MissionInformation missionInformation, DateTime toDay)
    {
        // A null argument, whether it comes from MissionInformation or from ExpiredMissionChange,
        // adds no row.
        if (missionInformation == null)
        {
            return;
        }
        var itemMission = ViewController.GetPrefab("Prefab/UI/Mission/Item Mission");
        // SetParent makes the new row the last child of content, so a replaced row moves to the
        // end of the list.
        itemMission.transform.SetParent(content);
        itemMission.transform.localScale = Vector3.one;
        itemMission.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = missionInformation.goal.title;
        itemMission.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = missionInformation.goal.text;
        itemMission.transform.GetChild(3).GetChild(1).GetComponent<Text>().text = $"{missionInformation.goal.reward} coins.";
        var changeButton = itemMission.transform.GetChild(6).GetComponent<Button>();
        var barImage = itemMission.transform.GetChild(7).GetChild(0).GetComponent<Image>();
        // The fill is progress over goal: a count of 3 with a goal of 5 gives 0.6.
        barImage.fillAmount = (float)missionInformation.missionRecord.count / missionInformation.goal.count;
        var progressText = itemMission.transform.GetChild(7).GetChild(1).GetComponent<Text>();
        progressText.text = missionInformation.missionRecord.isObtained ? "claimed" : $"{missionInformation.missionRecord.count}/{ missionInformation.goal.count}";
        changeButton.onClick.AddListener(() =>
        {
            GameObject.Destroy(itemMission);
            GenerateItem(content, MissionHelper.ExpiredMissionChange(missionInformation.missionRecord, toDay), toDay);
        });
        // These are the days before a mission counts as expired: 3 for three-day, 7 for weekly,
        // 365 for tutorial and 0 for any other type. Expiry needs more whole days than that. For
        // example, a three-day mission dated four days ago shows the change button, but one dated
        // exactly three days ago does not.
        int day = 0;
        switch (missionInformation.missionRecord.modeType)
        {
            case ModeTypeEnum.ThreeDay:
                day = 3;
                break;
            case ModeTypeEnum.Weekly:
                day = 7;
                break;
            case ModeTypeEnum.Tutorial:
                day = 365;
                break;
        }
        bool isExpired = (toDay - missionInformation.missionRecord.date).Days > day;
        changeButton.transform.gameObject.SetActive(isExpired);
        // The reward icon is fully opaque only for a completed, unclaimed mission; otherwise its
        // alpha is 80 out of 255.
        itemMission.transform.GetChild(4).GetComponent<Image>().color = new Color32(255, 255, 255, (byte)((!missionInformation.missionRecord.isObtained && missionInformation.isCompleted) ? 255 : 80));
        var claimButton = itemMission.transform.GetChild(5).GetComponent<Button>();
        claimButton.interactable = missionInformation.isCompleted && !missionInformation.missionRecord.isObtained;
        claimButton.onClick.AddListener(() =>
        {
            // The button is disabled and the icon dimmed at once, so no further claims can be made
            // while the coin animation runs. The coins are added and saved only in the callback,
            // after which the row is replaced by a new mission for the same record.
            claimButton.interactable = false;
            itemMission.transform.GetChild(4).GetComponent<Image>().color = new Color32(255, 255, 255, 80);
            CoinHelper.CreateCoin_SceneMenu(itemMission.transform.GetChild(4).transform.position, () =>
            {
                ManagerStore.dataStore.coins += MissionHelper.GetReward(missionInformation.code);
                ManagerStore.SaveStore();
                GameObject.Destroy(itemMission);
                GenerateItem(content, MissionHelper.ExpiredMissionChange(missionInformation.missionRecord, toDay), toDay);
            });
            progressText.text = "claimed";
        });
    }
}
