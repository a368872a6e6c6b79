/*
 * Tracks missions: a fixed goals table gives each code its title, target count, reward and mode
 * type, and the saved MissionStore holds progress records in one list per mode type. MissionHelper
 * finds records by code across the three lists, changes counts, claimed flags and dates, and saves
 * after each change. MissionInformation pairs a record with its goal to judge completion. Resume
 * counts completed, unclaimed and expired records, and ExpiredMissionChange removes a record and,
 * outside the tutorial, adds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mission
{
    public enum MissionEnum
    {
        /// <summary>
        /// XmlSerializer saves enum values by name, so renaming a member stops saved records from
        /// loading.
        /// </summary>
        GeneralModel_Open10Envelopes, GeneralModel_Unlock3Decks, GeneralMode_Win4TimesInARow
    }

    public enum ModeTypeEnum
    {
        Tutorial, ThreeDay, Weekly
    }

    public class MissionRecord
    {
        public MissionEnum code;
        public int count;
        public bool isObtained;
        public ModeTypeEnum modeType;
        public DateTime date;
    }

    public class Goal
    {
        public string title;
        public string text;
        public int reward;
        public int count;
        public ModeTypeEnum modeType;
    }

    public class MissionInformation
    {
        public MissionEnum code;
        public Goal goal;
        public MissionRecord missionRecord;
        /// <summary>
        /// Counts are not capped, so a record at 5 with a goal of 4 is still completed.
        /// </summary>
        public bool isCompleted { get { return missionRecord.count >= goal.count; } }
    }

    /// <summary>
    /// The saved missions, one list a mode type.
    /// </summary>
    public class MissionStore
    {
        public List<MissionRecord> tutorialMissionRecord = new List<MissionRecord>();
        public List<MissionRecord> threeDayMissionRecord = new List<MissionRecord>();
        public List<MissionRecord> weeklyMissionRecord = new List<MissionRecord>();

        /// <summary>
        /// XmlSerializer needs this constructor; it leaves the lists empty for the saved records to
        /// fill.
        /// </summary>
        public MissionStore() { }

        // A new store: one record of each mission, dated then.
        public MissionStore(DateTime date)
        {
            // Each goal's record goes into the list of its own mode type, so each of the three
            // lists gets one record here.
            foreach (var goal in MissionHelper.goals)
                Records(goal.Value.modeType).Add(new MissionRecord { code = goal.Key, modeType = goal.Value.modeType, date = date });
        }

        public List<MissionRecord> Records(ModeTypeEnum modeType)
        {
            // Any mode type that is neither Tutorial nor ThreeDay selects the weekly list.
            return modeType == ModeTypeEnum.Tutorial ? tutorialMissionRecord : modeType == ModeTypeEnum.ThreeDay ? threeDayMissionRecord : weeklyMissionRecord;
        }
    }

    public class MissionResume
    {
        public int completed;
        public int completedAndNotClaimed;
        public int expired;
    }

    /// <summary>
    /// Reads and changes the saved missions; every change is saved.
    /// </summary>
    public static class MissionHelper
    {
        public static Dictionary<MissionEnum, Goal> goals = new Dictionary<MissionEnum, Goal>
        {
            { MissionEnum.GeneralModel_Open10Envelopes, new Goal { title = "Envelopes", text = "Open 10 reward envelopes.", reward = 20, count = 10, modeType = ModeTypeEnum.Tutorial } },
            { MissionEnum.GeneralModel_Unlock3Decks, new Goal { title = "Collector", text = "Unlock 3 deck designs.", reward = 50, count = 3, modeType = ModeTypeEnum.Weekly } },
            { MissionEnum.GeneralMode_Win4TimesInARow, new Goal { title = "Winning streak", text = "Win 4 games in a row.", reward = 30, count = 4, modeType = ModeTypeEnum.ThreeDay } },
        };

        public static MissionStore missionStore { get { return ManagerStore.dataStore.missionStore; } }

        static IEnumerable<MissionRecord> AllRecords()
        {
            // Order is tutorial, three-day, weekly, so MissionInformation returns the first match
            // in that order when a code appears more than once.
            return missionStore.tutorialMissionRecord.Concat(missionStore.threeDayMissionRecord).Concat(missionStore.weeklyMissionRecord);
        }

        static MissionInformation Information(MissionRecord record)
        {
            // Throws KeyNotFoundException for a saved record whose code has no goal.
            return new MissionInformation { code = record.code, goal = goals[record.code], missionRecord = record };
        }

        public static MissionInformation MissionInformation(MissionEnum code)
        {
            var record = AllRecords().FirstOrDefault(r => r.code == code);
            return record == null ? null : Information(record);
        }

        public static void AddValueMission(MissionEnum code, int value)
        {
            // Claimed records stop counting, while unclaimed ones keep counting past their goal;
            // the store is saved even when no record matched.
            foreach (var record in AllRecords().Where(r => r.code == code && !r.isObtained))
                record.count += value;
            ManagerStore.SaveStore();
        }

        /// <summary>
        /// Puts a mission not yet complete back to 0, or to its goal when completed is true.
        /// </summary>
        public static void MissionReset(MissionEnum code, bool completed)
        {
            // Completed records are left alone either way; with completed true a record at 1 of 4
            // jumps to 4.
            foreach (var record in AllRecords().Where(r => r.code == code && r.count < goals[code].count))
                record.count = completed ? goals[code].count : 0;
            ManagerStore.SaveStore();
        }

        public static int GetReward(MissionEnum code)
        {
            // Marks every record with the code as claimed without checking completion, and returns
            // the reward whenever called.
            foreach (var record in AllRecords().Where(r => r.code == code))
                record.isObtained = true;
            ManagerStore.SaveStore();
            return goals[code].reward;
        }

        /// <summary>
        /// Takes the record out; a three-day or weekly mission is replaced by a fresh one dated today,
        /// whose information is returned, a tutorial mission is not (null).
        /// </summary>
        public static MissionInformation ExpiredMissionChange(MissionRecord record, DateTime today)
        {
            var records = missionStore.Records(record.modeType);
            // Remove matches by reference, so the record must be the instance held in the store.
            records.Remove(record);
            MissionRecord fresh = null;
            if (record.modeType != ModeTypeEnum.Tutorial)
                records.Add(fresh = new MissionRecord { code = record.code, modeType = record.modeType, date = today });
            ManagerStore.SaveStore();
            return fresh == null ? null : Information(fresh);
        }

        public static MissionResume Resume(DateTime today)
        {
            var resume = new MissionResume();
            foreach (var information in AllRecords().Select(Information))
            {
                if (information.isCompleted)
                    resume.completed++;
                if (information.isCompleted && !information.missionRecord.isObtained)
                    resume.completedAndNotClaimed++;
                // The panel's rule: whole days past 3, 7 or 365.
                var days = information.missionRecord.modeType == ModeTypeEnum.ThreeDay ? 3 : information.missionRecord.modeType == ModeTypeEnum.Weekly ? 7 : 365;
                // TimeSpan.Days counts whole days only: 3 days 23 hours gives 3, so a three-day
                // mission expires from day 4. Completed or claimed records are counted as expired
                // too.
                if ((today - information.missionRecord.date).Days > days)
                    resume.expired++;
            }
            return resume;
        }
    }
}
