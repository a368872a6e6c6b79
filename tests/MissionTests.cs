/*
 * Tests that set mission records in a DataStore before StartMain, or change them through
 * MissionHelper, then open the missions panel from Bar Upper/0/0/3 and read its rows. Claiming,
 * changing expired missions, working without server time and the helper's counting, reset and
 * summary are each checked.
 */
using Mission;
using Xunit;

public class MissionTests
{
    /// <summary>
    /// Path prefix of the i-th row in the missions list. Children 5, 6 and 7/1 of a row are its
    /// claim button, its change button and its progress text.
    /// </summary>
    static string Row(int i) => $"UI - Missions/1/1/0/0/0/{i}/";

    [Fact]
    public void ClaimPaysAfterTheCoinAndReplacesTheRow()
    {
        var data = new DataStore();
        data.missionStore.threeDayMissionRecord[0].count = 4;
        Play.StartMain(data);
        Play.Click("Bar Upper/0/0/3");
        Assert.Equal("4/4", Play.Text(Row(1) + "7/1"));
        // The coins are not paid on the click. The button stops taking clicks, and 30 coins arrive
        // after 0.5 s.
        Play.Click(Row(1) + "5");
        Assert.Equal(0, data.coins);
        Assert.False(UnityEngine.EngineLoop.Click(Play.Find(Row(1) + "5")));
        UnityEngine.EngineLoop.Run(0.5f);
        Assert.Equal(30, data.coins);
        // Once claimed, a fresh Winning streak mission at 0/4 shows in row 2.
        Assert.Equal("Winning streak", Play.Text(Row(2) + "0/1"));
        Assert.Equal("0/4", Play.Text(Row(2) + "7/1"));
    }

    [Fact]
    public void ExpiredMissionIsChangedUnlessItIsATutorial()
    {
        var data = new DataStore();
        // The three-day mission is dated 8 days back and the tutorial 400 days back. With these
        // dates the top-bar badge reads 2.
        data.missionStore.threeDayMissionRecord[0].date = DateTime.Now.AddDays(-8);
        data.missionStore.tutorialMissionRecord[0].date = DateTime.Now.AddDays(-400);
        Play.StartMain(data);
        Assert.Equal("2", Play.Find("Bar Upper/0/0/4/0").GetComponent<TMPro.TextMeshProUGUI>().text);
        Play.Click("Bar Upper/0/0/3");
        Assert.False(Play.Find(Row(2) + "6").activeSelf);
        // Changing the expired three-day mission dates it today and puts a new Winning streak
        // mission in row 2.
        Play.Click(Row(1) + "6");
        Assert.Equal(DateTime.Today, data.missionStore.threeDayMissionRecord.Single().date.Date);
        Assert.Equal("Winning streak", Play.Text(Row(2) + "0/1"));
        Assert.False(Play.Find(Row(2) + "6").activeSelf);
        // Row 0's change button removes the tutorial mission, which leaves two rows.
        Play.Click(Row(0) + "6");
        Assert.Empty(data.missionStore.tutorialMissionRecord);
        Assert.Equal(2, Play.Find("UI - Missions/1/1/0/0/0").transform.childCount);
    }

    [Fact]
    public void WithoutServerTimeThePanelOnlyTellsSo()
    {
        Play.StartMain(serverTime: false);
        Play.Click("Bar Upper/0/0/3");
        Assert.Equal("You need internet connection.", Play.Message);
        Assert.Null(Play.Find("UI - Missions"));
    }

    [Fact]
    public void RecordsCountResetAndResume()
    {
        Play.StartMain();
        var store = MissionHelper.missionStore;
        MissionHelper.AddValueMission(MissionEnum.GeneralModel_Open10Envelopes, 2);
        store.tutorialMissionRecord[0].isObtained = true;
        // The tutorial mission is marked obtained, so this add is ignored and the count stays 2.
        MissionHelper.AddValueMission(MissionEnum.GeneralModel_Open10Envelopes, 1);
        Assert.Equal(2, store.tutorialMissionRecord[0].count);

        MissionHelper.AddValueMission(MissionEnum.GeneralModel_Unlock3Decks, 1);
        MissionHelper.MissionReset(MissionEnum.GeneralModel_Unlock3Decks, false);
        Assert.Equal(0, store.weeklyMissionRecord[0].count);
        // After a reset with true, a later reset with false no longer clears the count, which
        // stays at 3.
        MissionHelper.MissionReset(MissionEnum.GeneralModel_Unlock3Decks, true);
        MissionHelper.MissionReset(MissionEnum.GeneralModel_Unlock3Decks, false);
        Assert.Equal(3, store.weeklyMissionRecord[0].count);

        // Eight days ahead, the summary shows 1 mission completed, 1 completed but unclaimed and 2
        // expired. Claiming the reward leaves none unclaimed.
        var resume = MissionHelper.Resume(DateTime.Now.AddDays(8));
        Assert.Equal((1, 1, 2), (resume.completed, resume.completedAndNotClaimed, resume.expired));
        MissionHelper.GetReward(MissionEnum.GeneralModel_Unlock3Decks);
        Assert.Equal(0, MissionHelper.Resume(DateTime.Now).completedAndNotClaimed);
    }
}
