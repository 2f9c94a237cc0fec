/*
 * Tracks how many days in a row the game has been played and hands out random rewards, keeping its
 * state in the BonusData table of the shared SQLite database. A caller gets the singleton through
 * Instance and calls Initialize once. Initialize reads the table's rows and parses the day and
 * notification reward tables from JSON. On a first run it stamps today's date; otherwise it runs
 * IsEligible against the stored date. IsEligible moves the streak forward or resets it, draws
 * rewards, raises the static BonusDay event and then saves the new date. The notification timer is
 * kept in lastNotificationDateTime and nextNotificationTime, which Initialize, IsEligible and
 * UpdateNotificationDates all recompute.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Subscribers receive the current streak length and a map from reward name to the amount drawn.
/// </summary>
public delegate void BonusDaysDataEvent(int successivePlayedDays, Dictionary<string, int> rewards);

public class BonusDaysData
{
    public const string tableName = "BonusData";
    private SqliteDatabase database;
    private string lastPlayedDate;
    private string lastNotification;
    private int successivePlayedDays;
    /// <summary>
    /// Defaults to 10800 seconds, which is three hours; Initialize replaces it with the row's
    /// notification_time_seconds.
    /// </summary>
    private int notificationSeconds;

    /// <summary>
    /// Set by Initialize even when the table has no rows; it stops the table being read twice and
    /// gates CanStartTimer.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// One-shot latch: once CanStartTimer has returned true, it stays set for the life of the
    /// singleton.
    /// </summary>
    private bool canStartTimer;

    private string jSonData;
    private string notificationJsonData;
    /// <summary>
    /// Parsed "data" column: string keys mapping to lists of reward dictionaries, which is the
    /// shape GetRewards casts to.
    /// </summary>
    private Dictionary<string, object> data;

    /// <summary>
    /// Same shape as data, but keyed by user level as text; GetNotificationRewards reads it.
    /// </summary>
    private Dictionary<string, object> notificationData;

    private DateTime lastNotificationDateTime;
    private DateTime nextNotificationTime;

    public static event BonusDaysDataEvent BonusDay;

    private List<string> rewards;

    private static BonusDaysData instance = null;
    private static readonly object padlock = new object();

    private BonusDaysData()
    {
        rewards = new List<string>();
        notificationSeconds = 10800;
    }

    public static BonusDaysData Instance
    {
        get
        {
            // The lock ensures that concurrent first calls create only one instance.
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new BonusDaysData();
                }
                return instance;
            }
        }
    }

    /// <summary>
    /// Returns true only when a row has a null last_played. If there are several rows, each one
    /// overwrites the fields, so the last row wins. An empty table loads nothing and still marks
    /// the object initialized.
    /// </summary>
    public bool Initialize()
    {
        bool isFirstTime = false;
        if (!_initialized)
        {
            database = new SqliteDatabase(GameData.DATABASE_NAME);
            string query = "select * from " + tableName;
            DataTable dt = database.ExecuteQuery(query);
            List<DataRow> rows = dt.Rows;

            foreach (DataRow dr in rows)
            {
                object lastPlayed = dr["last_played"];
                // Read before the branch, so both the first-run and returning paths compute the
                // next notification time from the stored interval.
                notificationSeconds = Convert.ToInt32(dr["notification_time_seconds"].ToString());
                jSonData = dr["data"].ToString();
                data = (Dictionary<string, object>) Json.Deserialize(jSonData);
                notificationJsonData = dr["notification_data"].ToString();
                notificationData = (Dictionary<string, object>) Json.Deserialize(notificationJsonData);

                if (lastPlayed == null)
                {
                    // The date-only format makes Convert.ToDateTime give midnight, so IsEligible
                    // counts whole calendar days.
                    lastPlayedDate = DateTime.Now.ToString("yyyy-MM-dd");
                    lastNotification = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    // The round trip through the string drops sub-second precision, matching what
                    // is stored in the database.
                    lastNotificationDateTime = Convert.ToDateTime(lastNotification);
                    // Overwritten by UpdateNotificationDates just below, which moves it
                    // notificationSeconds ahead of now.
                    nextNotificationTime = lastNotificationDateTime;
                    ConsoleApp.Log("first day: " + lastPlayedDate);
                    // On a first run successivePlayedDays is still 0, so 0 is what gets written as
                    // the streak.
                    UpdateDates();
                    UpdateNotificationDates();

                    isFirstTime = true;
                }
                else
                {
                    lastPlayedDate = dr["last_played"].ToString();
                    lastNotification = dr["last_notification"].ToString();

                    lastNotificationDateTime = Convert.ToDateTime(lastNotification);
                    nextNotificationTime = lastNotificationDateTime.AddSeconds(notificationSeconds);

                    successivePlayedDays = Convert.ToInt32(dr["successive_played_days"].ToString());
                    // This can raise BonusDay during Initialize, so handlers must be attached
                    // before Initialize is called to see the first reward; the returned flag is
                    // discarded here.
                    IsEligible();
                }
            }
        }

        _initialized = true;
        return isFirstTime;
    }

    /// <summary>
    /// Restarts the notification timer from now. Called at 14:00:00 with 10800 seconds, it sets the
    /// next time to 17:00:00. It does nothing until Initialize has opened the database.
    /// </summary>
    public void UpdateNotificationDates()
    {
        if (database != null)
        {
            lastNotification = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            lastNotificationDateTime = Convert.ToDateTime(lastNotification);
            // No WHERE clause, so every row of the table gets the new timestamp.
            string query = "UPDATE BonusData SET last_notification = '" + lastNotification + "'";
            nextNotificationTime = lastNotificationDateTime.AddSeconds(notificationSeconds);

            ConsoleApp.Log(query);
            database.ExecuteNonQuery(query);
        }
    }

    /// <summary>
    /// Saves today's date together with whatever streak value the caller has just set, so it must
    /// run after successivePlayedDays changes.
    /// </summary>
    private void UpdateDates()
    {
        if (database != null)
        {
            lastPlayedDate = DateTime.Now.ToString("yyyy-MM-dd");
            string query = "UPDATE BonusData SET last_played = '" + lastPlayedDate + "', successive_played_days = " + successivePlayedDays;

            ConsoleApp.Log(query);
            database.ExecuteNonQuery(query);
        }
    }

    /// <summary>
    /// For each entry in the list under key "2", picks one reward type at random by its position in
    /// the dictionary's enumeration order. Range with ints excludes the maximum, so the index runs
    /// from 0 to Count-1. For Coins with value 200 the amount is 150 to 199; for any other type
    /// with value 5 it is 1 to 4. If the picked type is already in the result, that entry adds
    /// nothing, because later positions never match the index.
    /// </summary>
    private void GetRewards()
    {
        string key = "2";
        Dictionary<string, int> appliedRewards = null;

        if (data.ContainsKey(key))
        {
            appliedRewards = new Dictionary<string, int>();

            List<object> rewards = (List<object>) data[key];
            foreach (object reward in rewards)
            {
                Dictionary<string, object> rewardTypes = (Dictionary<string, object>) reward;
                int randomIndex = UnityEngine.Random.Range(0, rewardTypes.Keys.Count);

                int tempCounter = 0;
                foreach (KeyValuePair<string, object> item in rewardTypes)
                {
                    if (randomIndex == tempCounter)
                    {
                        if (!appliedRewards.ContainsKey(item.Key))
                        {
                            int rewardValue = Convert.ToInt32(item.Value);
                            if (item.Key == "Coins")
                            {
                                rewardValue = UnityEngine.Random.Range(rewardValue - 50, rewardValue);
                            }
                            else
                            {
                                rewardValue = UnityEngine.Random.Range(1, rewardValue);
                            }
                            appliedRewards.Add(item.Key, rewardValue);
                            break;
                        }
                    }
                    tempCounter++;
                }
            }
            
        }

        // Raised whenever key "2" exists and there are subscribers, even if no reward was added.
        if (appliedRewards != null && BonusDay != null)
        {
            BonusDay(successivePlayedDays, appliedRewards);
        }
    }

    /// <summary>
    /// Uses the same random draw as GetRewards, but keyed by the player's current level from
    /// GameData. It returns null when that level has no entry, and it raises no event.
    /// </summary>
    public Dictionary<string, int> GetNotificationRewards()
    {
        string key = GameData.Instance.UserLevel.ToString();
        Dictionary<string, int> appliedRewards = null;

        if (notificationData.ContainsKey(key))
        {
            appliedRewards = new Dictionary<string, int>();

            List<object> rewards = (List<object>)notificationData[key];
            foreach (object reward in rewards)
            {
                Dictionary<string, object> rewardTypes = (Dictionary<string, object>)reward;
                ConsoleApp.Log("---------------------------" + rewardTypes.Keys.Count);
                int randomIndex = UnityEngine.Random.Range(0, rewardTypes.Keys.Count);

                int tempCounter = 0;
                foreach (KeyValuePair<string, object> item in rewardTypes)
                {
                    ConsoleApp.Log("randomIndex: " + randomIndex + "key = " + item.Key + ", value: " + item.Value + ", tempCounter: " + tempCounter);
                    if (randomIndex == tempCounter)
                    {
                        if (!appliedRewards.ContainsKey(item.Key))
                        {
                            int rewardValue = Convert.ToInt32(item.Value);
                            if (item.Key == "Coins")
                            {
                                rewardValue = UnityEngine.Random.Range(rewardValue - 50, rewardValue);
                            }
                            else
                            {
                                rewardValue = UnityEngine.Random.Range(1, rewardValue);
                            }
                            appliedRewards.Add(item.Key, rewardValue);
                            break;
                        }
                    }
                    tempCounter++;
                }
            }

        }

        return appliedRewards;
    }

    /// <summary>
    /// Compares the calendar dates of today and the last play. A difference of 1 day adds to the
    /// streak. A difference of 2 or more resets the streak to 1. In both cases it draws rewards and
    /// saves today's date. A difference of 0 or less changes nothing and writes nothing.
    /// </summary>
    public bool IsEligible()
    {
        bool hasEligibility = false;
        DateTime dtLastPlayed = Convert.ToDateTime(lastPlayedDate);

        // Recomputes the notification times from the stored string on every check, not just when
        // the player is eligible.
        lastNotificationDateTime = Convert.ToDateTime(lastNotification);
        nextNotificationTime = lastNotificationDateTime.AddSeconds(notificationSeconds);

        string today = DateTime.Now.ToString("yyyy-MM-dd");
        DateTime dtToday = Convert.ToDateTime(today);
        TimeSpan difference = dtToday.Subtract(dtLastPlayed);
        ConsoleApp.Log("today: " + today + ", last played: " + lastPlayedDate + "difference: " + difference.Days);

        if (difference.Days == 1)
        {
            successivePlayedDays++;
            ConsoleApp.Log("successivePlayedDays: " + successivePlayedDays);
            GetRewards();
            hasEligibility = true;
            UpdateDates();
        }
        else if (difference.Days > 1)
        {
            // A gap of more than one day starts a new streak, counting today as day 1.
            successivePlayedDays = 1;
            GetRewards();
            hasEligibility = true;
            UpdateDates();
        }

        ConsoleApp.Log("is eligible for bonus: " + hasEligibility +
            ", difference.Days " + difference.Days +
            ", mins " + difference.Minutes +
            ", successive dates: " + successivePlayedDays);

        return hasEligibility;
    }

    /// <summary>
    /// Returns true at most once, on the first call after Initialize; every later call returns
    /// false.
    /// </summary>
    public bool CanStartTimer()
    {
        if (_initialized && !canStartTimer)
        {
            canStartTimer = true;
            return true;
        }
        return false;
    }

    public DateTime LastNotificationDateTime
    {
        get
        {
            return lastNotificationDateTime;
        }
    }

    public int NotificationSeconds
    {
        get
        {
            return notificationSeconds;
        }
    }

    /// <summary>
    /// Equal to lastNotificationDateTime plus notificationSeconds at the moment either was last
    /// recomputed.
    /// </summary>
    public DateTime NextNotificationTime
    {
        get
        {
            return nextNotificationTime;
        }
    }
}
