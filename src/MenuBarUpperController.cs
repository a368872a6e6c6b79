/*
 * Builds the upper menu bar from a prefab and hands its child objects to the sub-controllers: a
 * coin counter, a Play Games achievements button, missions, and a simple and a premium reward
 * controller. Reward events from both reward controllers go to GenerateVisualAnimation, which
 * loads card or coin sprites into a Spine envelope animation and destroys it after it finishes.
 * Achievement progress is counted in PlayerPrefs under each achievement id and reported through
 * the Social API. Two endless coroutines hosted on the scene's Init_Menu poll the coin total and
 * the mission state. RewardHelper removes card codes the data store already holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Mission;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity.Modules;
using Spine.Unity;

/// <summary>
/// Configures and activates the Play Games platform, starts sign-in, and makes the given button
/// open the achievements screen; the achievement table and UnlockAchievement are static, and
/// UnlockAchievement does nothing until a user is authenticated.
/// </summary>
public class AchievementsController
{
    public AchievementsController(GameObject achievement)
    {
        // InitializeInstance runs before Activate so that PlayGamesPlatform.Instance is created
        // with this configuration, which is built with no options.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
        .Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();
        SignIn();

        // The click listener is added whatever the outcome of sign-in, which finishes later in its
        // callbacks.
        var btn = achievement.GetComponent<Button>();
        btn.onClick.AddListener(() => ShowAchievements());

    }

    /// <summary>
    /// Calls the Play Games authentication only when no user is signed in, then calls
    /// Social.localUser.Authenticate in every case; neither callback uses its result.
    /// </summary>
    private void SignIn()
    {
        // authenticate user:
        if (!Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.Authenticate(SignInCallback);
        }
        Social.localUser.Authenticate((bool success) =>
        {
        });
    }

    void SignInCallback(bool success)
    {

    }

    public void ShowAchievements()
    {
        SoundsMenuController.MenuButton();
        Social.ShowAchievementsUI();
    }

    /// <summary>
    /// Positional arguments are id, type, money, stepToIncrement and goal. For example the fifth
    /// entry is Incremental with goal 3, so UpdateProgress returns true on the third counted call;
    /// every entry here steps by 1.
    /// </summary>
    public static List<Achievement> achievements = new List<Achievement>()
    {
        new Achievement("YOUR_ACHIEVEMENT_ID_01",TypeAchievement.Single, 3, 1, 1),
        new Achievement("YOUR_ACHIEVEMENT_ID_02",TypeAchievement.Single, 6, 1, 1),
        new Achievement("YOUR_ACHIEVEMENT_ID_03", TypeAchievement.Single, 6, 1, 1),
        new Achievement("YOUR_ACHIEVEMENT_ID_04",TypeAchievement.Single, 3, 1, 1),
        new Achievement("YOUR_ACHIEVEMENT_ID_05",TypeAchievement.Incremental, 6, 1, 3),
        new Achievement("YOUR_ACHIEVEMENT_ID_06",TypeAchievement.Incremental, 15,1, 10),
        new Achievement("YOUR_ACHIEVEMENT_ID_07",TypeAchievement.Incremental, 12,1, 10),
        new Achievement("YOUR_ACHIEVEMENT_ID_08",TypeAchievement.Incremental, 12,1, 10),
        new Achievement("YOUR_ACHIEVEMENT_ID_09",TypeAchievement.Incremental,20,1, 50 ),
        new Achievement("YOUR_ACHIEVEMENT_ID_10",TypeAchievement.Incremental, 20,1, 50),
        new Achievement("YOUR_ACHIEVEMENT_ID_11",TypeAchievement.Incremental, 15, 1, 50),
        new Achievement("YOUR_ACHIEVEMENT_ID_12",TypeAchievement.Incremental, 35, 1, 100),
        new Achievement("YOUR_ACHIEVEMENT_ID_13",TypeAchievement.Incremental, 9, 1, 1000),
        new Achievement("YOUR_ACHIEVEMENT_ID_14",TypeAchievement.Incremental, 100, 1, 1000)
    };

    public class Achievement
    {
        public string id;
        public TypeAchievement type;
        public int money;
        public int stepToIncrement;
        /// <summary>
        /// Count that UpdateProgress compares against; it is 1 for every Single entry, and
        /// UnlockAchievement does not read it for them.
        /// </summary>
        public int goal;
        public Achievement(string id, TypeAchievement type, int money, int stepToIncrement, int goal)
        {
            this.id = id;
            this.type = type;
            this.money = money;
            this.stepToIncrement = stepToIncrement;
            this.goal = goal;
        }
    }

    public enum TypeAchievement
    {
        Incremental, Single
    }

    /// <summary>
    /// Scans the whole table and acts on each entry whose id matches, so an unknown id does
    /// nothing; id must not be null because Equals is called on it. Single entries are reported
    /// once at 100 percent, one id is counted locally, and all other ids are incremented on the
    /// server.
    /// </summary>
    public static void UnlockAchievement(string id)
    {
        if (!Social.localUser.authenticated)
        {
            return;
        }
        for (int i = 0; i < achievements.Count; i++)
        {
            if (id.Equals(achievements[i].id))
            {
                // The for-loop variable i is shared by all iterations, so callbacks that run later
                // use this captured entry instead of achievements[i].
                var achievement = achievements[i];
                if (achievements[i].type == TypeAchievement.Single)
                {
                    // A stored 1 means an earlier report succeeded, so no request is sent; a
                    // missing key reads as 0.
                    if (PlayerPrefs.GetInt(id) == 1)
                    {
                        return;
                    }
                    Social.ReportProgress(achievements[i].id, 100f, (bool success) =>
                    {
                        // The flag is set only on success, so a failed report is retried.
                        if (success)
                        {
                            PlayerPrefs.SetInt(achievement.id, 1);
                        }
                    });
                    // continue, not return, so the scan goes on through the remaining entries.
                    continue;
                }
                // For this id, local progress is counted and the achievement is reported as
                // complete once the count reaches its goal, instead of incrementing on the server; a
                // failed report steps the count back, so the next call reports again.
                if (id.Equals("YOUR_ACHIEVEMENT_ID_08"))
                {
                    // With goal 10, the ninth stored count plus one gives 10 and the report is
                    // sent; on failure 9 is written back, so the next call reaches 10 again.
                    if (UpdateProgress(PlayerPrefs.GetInt(id), achievements[i]))
                    {
                        Social.ReportProgress(achievements[i].id, 100f, (bool success) =>
                        {
                            if (!success)
                            {
                                PlayerPrefs.SetInt(achievement.id, achievement.goal - 1);
                            }
                        });
                    }
                    continue;
                }

                // Each remaining incremental id is advanced on the server by stepToIncrement; the
                // callback then adds one to the local count whether success is true or false, and
                // its return value is not used.
                PlayGamesPlatform.Instance.IncrementAchievement(achievements[i].id, achievements[i].stepToIncrement, (bool success) =>
                {
                    UpdateProgress(PlayerPrefs.GetInt(id), achievement);
                });
            }
        }
    }

    /// <summary>
    /// Adds one to progress, stores it under the achievement id and returns true only when the new
    /// count equals goal exactly. With goal 50, progress 49 stores 50 and returns true; the next
    /// call stores 51 and returns false.
    /// </summary>
    static bool UpdateProgress(int progress, Achievement achievement)
    {
        bool isCompleted = false;
        int progressNew = progress + 1;
        if (progressNew == achievement.goal)
        {
            isCompleted = true;
        }

        PlayerPrefs.SetInt(achievement.id, progressNew);
        return isCompleted;
    }

}

/// <summary>
/// Shows the stored coin total in the second child Text of the given object and shows an
/// explanatory message when the object's button is clicked.
/// </summary>
public class CoinController
{
    UnityEngine.UI.Text text;

    Init_Menu init;
    UnityEngine.UI.Button button;
    public CoinController(GameObject gameObject)
    {
        // This class is not a MonoBehaviour and cannot start a coroutine itself, so it uses the
        // Init_Menu found in the scene as host; if none exists the StartCoroutine call throws.
        init = GameObject.FindObjectOfType<Init_Menu>();
        text = gameObject.transform.GetChild(1).GetComponent<UnityEngine.UI.Text>();

        button = gameObject.GetComponent<UnityEngine.UI.Button>();
        init.StartCoroutine(UpdateView());

        button.onClick.AddListener(() => MessageCoins());
    }

    private void MessageCoins()
    {
        SoundsMenuController.MenuButton();
        ViewController.GenerateGlobalMessageUpper().Message(new List<Message>()
            {
                new Message{text="Collect more coins throughout the game to unlock new deck designs.", duration = 2f}
            }, false, 40).Show(false, messageEmojiSprite.Coin);
    }

    /// <summary>
    /// Rewrites the label every 0.5 seconds for as long as the host runs the coroutine, so a coin
    /// change appears up to half a second later.
    /// </summary>
    IEnumerator UpdateView()
    {
        while (true)
        {
            text.text = ManagerStore.dataStore.coins.ToString();
            yield return new WaitForSeconds(.5f);
        }
    }

}

/// <summary>
/// Instantiates the bar prefab and passes each sub-controller a child found by fixed index, so
/// reordering the prefab's children changes which controller receives which object.
/// </summary>
public class MenuBarUpperController
{

    public SimpleRewardController simpleRewardController;
    public PremiumRewardController premiumRewardController;
    public CoinController coinController;
    public AchievementsController achievementController;
    public MissionController missionController;

    public MenuBarUpperController()
    {
        var bar = ViewController.GetPrefab("Prefab/UI/Bar Upper/Bar Upper");
        // Needs an object tagged MainCamera with a Camera component; its camera is assigned to the
        // bar's Canvas.
        bar.GetComponent<Canvas>().worldCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        coinController = new CoinController(bar.transform.GetChild(1).gameObject);
        achievementController = new AchievementsController(bar.transform.GetChild(3).gameObject);
        missionController = new MissionController(bar.transform.GetChild(0).GetChild(0).gameObject);
        premiumRewardController = new PremiumRewardController(bar.transform.GetChild(0).GetChild(1).gameObject);
        // Both reward controllers raise RewardEvent, and each event plays one envelope animation.
        premiumRewardController.RewardEvent += (object o, RewardEvent e) =>
        {
            GenerateVisualAnimation(e);
        };
        simpleRewardController = new SimpleRewardController(bar.transform.GetChild(2).gameObject);
        simpleRewardController.RewardEvent += (object o, RewardEvent e) => GenerateVisualAnimation(e);
        var initMenu = GameObject.FindObjectOfType<Init_Menu>();
        // The mission badge is the fifth child of the mission button, and its CanvasGroup is what
        // the coroutine shows or hides.
        initMenu.StartCoroutine(UpdateMissionButton(bar.transform.GetChild(0).GetChild(0).GetChild(4).GetComponent<CanvasGroup>()));

    }

    /// <summary>
    /// Every 2 seconds, summarises the missions at the TimeManager's current time and shows the
    /// count completed minus completedAndNotClaimed plus expired. For example, 5 completed, 2 of
    /// them not claimed and 1 expired shows 4; a total of 0 sets alpha to 0, which hides the badge
    /// without deactivating it.
    /// </summary>
    private IEnumerator UpdateMissionButton(CanvasGroup countAlertCanvas)
    {

        var textAlert = countAlertCanvas.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        while (true)
        {
            var resumen = MissionHelper.Resume(TimeManager.instance.getTime());

            int total = resumen.completed - resumen.completedAndNotClaimed + resumen.expired;

            if (total != 0)
            {
                textAlert.text = total.ToString();
                countAlertCanvas.alpha = 1;
            }
            else
            {
                countAlertCanvas.alpha = 0;
            }

            yield return new WaitForSeconds(2);
        }


    }

    /// <summary>
    /// Instantiates the envelope prefab, attaches sprites to the skeleton slots card1 to card3,
    /// plays "abrir" once and destroys the object 1.5 seconds after completion. Every code must be
    /// a key of CollectionHelper.allItemBlocks, or the dictionary lookup throws. The codes are also
    /// marked as unseen, and one envelope is counted toward the mission.
    /// </summary>
    private void GenerateVisualAnimation(RewardEvent rewardEvent)
    {
        var prefab = ViewController.GetPrefab("Prefab/UI/Bar Upper/Sobre Animation");
        var skeleton = prefab.GetComponent<SkeletonAnimation>();

        var dictionaryAllItemBlocks = CollectionHelper.allItemBlocks;
        var listReward = rewardEvent.Codes;
        ItemBlockByCard itemBlockByCard = null;
        Sprite sprite = null;
        float scale = 1.3f;
        GlobalSettings.AddUnseenCards(rewardEvent.Codes);
        // Simple shows one item in card3 and hides the other two slots; Premium fills one slot per
        // code and puts a coin in every slot left over.
        switch (rewardEvent.typeReward)
        {
            case TypeReward.Simple:
                {
                    if (listReward.Count != 0)
                    {
                        // Only the first code is shown, even when the list holds more than one.
                        itemBlockByCard = dictionaryAllItemBlocks[listReward[0]];
                        sprite = ViewController.GetSprite(CardViewHelper.GetStringPath(itemBlockByCard.itemCard.styleDeck) + "/" + itemBlockByCard.itemBlock.pathImage);
                        scale = 1.3f;
                    }
                    else
                    {
                        sprite = ViewController.GetSprite("Sprites/UI Menu/big_coin");
                        scale = 1f;
                    }

                    var attachCard = skeleton.skeleton.AttachUnitySprite("card1", sprite);
                    // A scale of 0 hides the slot without removing its attachment.
                    attachCard.scaleX = attachCard.scaleY = 0.0f;
                    attachCard.UpdateOffset();

                    attachCard = skeleton.skeleton.AttachUnitySprite("card2", sprite);
                    attachCard.scaleX = attachCard.scaleY = 0.0f;
                    attachCard.UpdateOffset();


                    attachCard = skeleton.skeleton.AttachUnitySprite("card3", sprite);
                    attachCard.scaleX = scale;
                    attachCard.scaleY = scale;
                    attachCard.rotation = -90;
                    attachCard.UpdateOffset();


                    break;
                }
            case TypeReward.Premium:
                {
                    for (int i = 0; i < listReward.Count; i++)
                    {
                        itemBlockByCard = dictionaryAllItemBlocks[listReward[i]];
                        sprite = ViewController.GetSprite(CardViewHelper.GetStringPath(itemBlockByCard.itemCard.styleDeck) + "/" + itemBlockByCard.itemBlock.pathImage);
                        var attachCard = skeleton.skeleton.AttachUnitySprite("card" + (i + 1), sprite);
                        attachCard.scaleX = scale;
                        attachCard.scaleY = scale;
                        attachCard.rotation = -90;
                        attachCard.UpdateOffset();
                    }
                    // With two codes, card1 and card2 get cards and card3 gets a coin; with three
                    // or more codes this loop does not run.
                    for (int i = listReward.Count; i < 3; i++)
                    {
                        sprite = ViewController.GetSprite("Sprites/UI Menu/big_coin");
                        var attachCard = skeleton.skeleton.AttachUnitySprite("card" + (i + 1), sprite);
                        attachCard.scaleX = 1;
                        attachCard.scaleY = 1;
                        attachCard.rotation = -90;
                        attachCard.UpdateOffset();
                    }
                    break;
                }
        }



        skeleton.state.SetAnimation(0, "abrir", false);

        // Complete fires when the animation ends, and the object is destroyed 1.5 seconds after
        // that.
        skeleton.state.Complete += (t) =>
        {
            GameObject.Destroy(prefab.gameObject, 1.5f);
        };

        MissionHelper.AddValueMission(MissionEnum.GeneralModel_Open10Envelopes, 1);
    }
}
/// <summary>
/// Returns a new list in input order without the codes already present in premiumCardCodes or
/// simpleCardCodes; repeats within the input are kept, so [A, B, A] with B owned gives [A, A].
/// </summary>
public static class RewardHelper
{

    public static List<string> NoRepeatsDataStore(List<string> list)
    {
        var response = new List<string>();
        for (int i = 0; i < list.Count; i++)
        {
            if (ManagerStore.dataStore.premiumCardCodes.Contains(list[i]) || ManagerStore.dataStore.simpleCardCodes.Contains(list[i]))
            {
                continue;
            }
            response.Add(list[i]);
        }
        return response;
    }
}
