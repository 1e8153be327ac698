/*
 * Keeps reward and limit counters for video ads in SaveData under string keys, reached through a
 * lazily created singleton. Daily flags and limits build their keys from the date that
 * DateTimeServer gives. Because of that, a new day reads fresh keys that start at 0.
 * CanShowTodayDailyMovieReward reads the day's flag, and SetShowedTodayDailyMovieReward both sets
 * it and advances a cycling show counter. Fragment-diamond counters and per-character and
 * per-group ending-reward flags are stored the same way.
 */
using UnityEngine;

public class MovieAdsManager : MonoBehaviour {

    public static MovieAdsManager mInstance = null;
    /// <summary>
    /// On first access, the getter makes a new GameObject with this component. DontDestroyOnLoad
    /// then keeps it alive across scene loads.
    /// </summary>
    public static MovieAdsManager Instance
    {
        get
        {
            if( mInstance == null)
            {
                GameObject go = new GameObject ("MovieAdsManager");
                mInstance = go.AddComponent<MovieAdsManager> ();

                DontDestroyOnLoad (mInstance);
            }
            return mInstance;
        }set
        {

        }
    }

    public int GetDailyMovieRewardShowCount()
    {
        return SaveData.GetInt ("daily_movie_reward_show_count", 0);
    }

    public void AddDailyMovieRewardShowCount()
    {
        int count = GetDailyMovieRewardShowCount ();

        int nextCount = count + 1;
        // The count wraps: 6 becomes 7, and 7 becomes 8, which is reset to 1. Once written, the
        // stored values run from 1 to 7.
        if (nextCount >= 8) {
            nextCount = 1;
        }

        SaveData.SetInt ("daily_movie_reward_show_count", nextCount);
    }

    public bool CanShowTodayDailyMovieReward()
    {
        VideoAdManager.Instance.isReadyPlayMovie();

        System.DateTime now = DateTimeServer.GetNowTime ();
        int year = now.Year;
        int month = now.Month;
        int day = now.Day;

        string year_str = year.ToString ();
        string month_str = string.Format ("{0:00}", month);
        string day_str = string.Format ("{0:00}", day);
        // The key uses the date with a zero-padded month and day, so month 3, day 2 ends in
        // "0302".
        string saveName = "daily_movie_reward_" + year_str + month_str + day_str;
        int todayShow = SaveData.GetInt (saveName, 0);
        // Any positive value means the reward was already shown under today's key.
        if( todayShow > 0)
        {
            return false;
        }

        return true;
    }

    public void SetShowedTodayDailyMovieReward()
    {
        System.DateTime now = DateTimeServer.GetNowTime ();
        int year = now.Year;
        int month = now.Month;
        int day = now.Day;

        string year_str = year.ToString ();
        string month_str = string.Format ("{0:00}", month);
        string day_str = string.Format ("{0:00}", day);
        // This key must match the one CanShowTodayDailyMovieReward reads, or the daily check never
        // sees the flag.
        string saveName = "daily_movie_reward_" + year_str + month_str + day_str;
        SaveData.SetInt (saveName, 1);

        //何回表示したかはカウントを増やす
        AddDailyMovieRewardShowCount();
    }

    public int GetTodayLimitFragmentDiamondCount()
    {
        System.DateTime now = DateTimeServer.GetNowTime ();
        int year = now.Year;
        int month = now.Month;
        int day = now.Day;

        string year_str = year.ToString ();
        string month_str = string.Format ("{0:00}", month);
        string day_str = string.Format ("{0:00}", day);
        // Hyphens separate the date parts here, so these keys differ in form from the daily movie
        // reward keys.
        string saveName = "today_limit_fragment_dia_" + year_str + "-" + month_str + "-" + day_str;
        return SaveData.GetInt (saveName, 0);
    }

    public void AddTodayLimitFragmentDiamondCount(int addVal = 1)
    {
        System.DateTime now = DateTimeServer.GetNowTime ();
        int year = now.Year;
        int month = now.Month;
        int day = now.Day;

        string year_str = year.ToString ();
        string month_str = string.Format ("{0:00}", month);
        string day_str = string.Format ("{0:00}", day);
        string saveName = "today_limit_fragment_dia_" + year_str + "-" + month_str + "-" + day_str;

        int current = SaveData.GetInt (saveName, 0);
        // Nothing limits the total, and a negative addVal lowers it.
        SaveData.SetInt (saveName, current + addVal);
    }

    public int GetFragmentDiamondCount()
    {
        string saveName = "fragment_diamond_count";
        return SaveData.GetInt (saveName, 0);
    }

    public void SetFragmentDiamondCount(int val)
    {
        string saveName = "fragment_diamond_count";
        SaveData.SetInt (saveName, val);
    }

    public int AddFragmentDiamondCount()
    {
        string saveName = "fragment_diamond_count";
        int nextVal = 0;
        int current = GetFragmentDiamondCount ();
        // The count steps 0→1→2→3 and stays at 3. Any stored value of 2 or more, even one above 3
        // set through SetFragmentDiamondCount, becomes 3.
        if( current >= 2)
        {
            nextVal = 3;
        }else{
            nextVal = current + 1;
        }

        SaveData.SetInt (saveName, nextVal);
        return nextVal;
    }

    public bool GotSingleEndingReward(int characterID, int ending)
    {
        string savename = string.Format ("got_single_ending_reward_chara{0}_end{1}", characterID, ending);
        // Any nonzero stored value counts as received. Passing val = 0 to the setter clears it.
        return SaveData.GetInt (savename, 0) != 0;
    }

    public void SetGotSingleEndingReward(int characterID, int ending, int val = 1)
    {
        string savename = string.Format ("got_single_ending_reward_chara{0}_end{1}", characterID, ending);
        SaveData.SetInt (savename, val);
    }

    public bool GotGroupEndingReward(int groupID, int ending)
    {
        // The word "group" keeps these keys apart from the single-character keys, even though both
        // contain "chara".
        string savename = string.Format ("got_group_ending_reward_chara{0}_end{1}", groupID, ending);
        return SaveData.GetInt (savename, 0) != 0;
    }

    public void SetGotGroupEndingReward(int groupID, int ending, int val = 1)
    {
        string savename = string.Format ("got_group_ending_reward_chara{0}_end{1}", groupID, ending);
        SaveData.SetInt (savename, val);
    }


}
