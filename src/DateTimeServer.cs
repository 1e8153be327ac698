/*
 * Keeps the current time as a "yyyy-MM-dd HH:mm:ss" string under the SaveData key "datetime",
 * seeded by a web request and advanced one second per IncrementServerTime call. GetNowTime and
 * GetNowTimeStr read that key and fall back to a fixed default when it is absent. SetTodays stores
 * the current day in PlayerPrefs as "todays", IncrementServerTime stores the day after its step as
 * "tmp_todays", and IsDayChange reports whether the two differ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

using SimpleJSON;

public class DateTimeServer : MonoBehaviour {
    const string ENDPOINT = "https://time-service.example/api/times.php";

    /// <summary>
    /// Coroutine that stops on an HTTP or network error without changing saved state or posting
    /// "OnServerTimeUpdated"; otherwise it stores and persists the response's "datetime" field,
    /// then reads it back for logging.
    /// </summary>
    public static IEnumerator RequestServerTime() {
        UnityWebRequest request = UnityWebRequest.Get(ENDPOINT);
        yield return request.SendWebRequest();

		if (request.isHttpError || request.isNetworkError) {
			yield break;
		}

        var jsonData = JSON.Parse(request.downloadHandler.text);

        string datetime = (string)jsonData["datetime"];
        Debug.Log("datetime " + datetime);

        SaveData.SetString("datetime", datetime);
        SaveData.Save();

        string dt = SaveData.GetString("datetime", "2018-05-17 17:00:00");

        Debug.Log("SaveData.GetString datetime " + dt);

        NotificationCenter.DefaultCenter.PostNotification(null, "OnServerTimeUpdated");
    }

    public static void SetTodays() {
        DateTime now = GetNowTime();

        int year = now.Year;
        int month = now.Month;
        int day = now.Day;

        string strYear = year.ToString();
        // Zero-padding makes this string match the date written by IncrementServerTime; for
        // example, month 5 gives "05".
        string strMonth = string.Format("{0:00}", month);
        string strDay = string.Format("{0:00}", day);

        PlayerPrefs.SetString("todays", strYear+"-"+strMonth+"-"+strDay);
    }

    public static void IncrementServerTime() {
        DateTime now = GetNowTime();

        // Crossing midnight changes the date: 23:59:59 becomes 00:00:00 of the next day, so
        // tmp_todays differs from todays and IsDayChange returns true until SetTodays runs again.
        now = now.AddSeconds(1);
        string dt = GetDateTimeToStr(now);

        SaveData.SetString("datetime", dt);

        // --tmp_todays
        int year = now.Year;
        int month = now.Month;
        int day = now.Day;

        string strYear = year.ToString();
        string strMonth = string.Format("{0:00}", month);
        string strDay = string.Format("{0:00}", day);

        PlayerPrefs.SetString("tmp_todays", strYear + "-" + strMonth + "-" + strDay);
    }

    public static bool IsDayChange() {
        string todays = PlayerPrefs.GetString("todays", "0000-00-00");
        string tmp_todays = PlayerPrefs.GetString("tmp_todays", "0000-00-00");

        if (!todays.Equals(tmp_todays)) {
            return true;
        }

        return false;
    }

    public static string GetNowTimeStr() {
        return SaveData.GetString("datetime", "2018-05-17 17:00:00");
    }

    public static string GetDateTimeToStr(DateTime t) {
        int year = t.Year;

        int month = t.Month;
        int day = t.Day;
        int hour = t.Hour;
        int minute = t.Minute;
        int second = t.Second;

        string strYear = year.ToString();

        string strMonth = string.Format("{0:00}", month);
        string strDay = string.Format("{0:00}", day);
        string strHour = string.Format("{0:00}", hour);
        string strMinute = string.Format("{0:00}", minute);
        string strSecond = string.Format("{0:00}", second);

        return strYear + "-" + strMonth + "-" + strDay + " " + strHour + ":" + strMinute + ":" + strSecond;
    }

    public static DateTime GetNowTime() {
        return ParseDateTime(SaveData.GetString("datetime", "2018-05-17 17:00:00"));
    }

    public static DateTime GetDateTime(string datetime) {
        // Empty input returns a fixed date instead of being parsed; a null argument throws, since
        // Equals is called on it.
        if (datetime.Equals(string.Empty)) {
            return new DateTime(2018, 1, 1, 0, 0, 0);
        }

        return ParseDateTime(datetime);
    }

    static DateTime ParseDateTime(string datetime) {
        // Expects the layout GetDateTimeToStr writes; for example, "2018-05-17 17:00:00" yields
        // 2018, 5, 17, 17, 0, 0. A missing space or field throws on indexing or int.Parse.
        string[] dateTimeParts = datetime.Split(' ');
        string[] dateParts = dateTimeParts[0].Split('-');
        string[] timeParts = dateTimeParts[1].Split(':');

        int year = int.Parse(dateParts[0]);
        int month = int.Parse(dateParts[1]);
        int day = int.Parse(dateParts[2]);
        int hour = int.Parse(timeParts[0]);
        int minute = int.Parse(timeParts[1]);
        int second = int.Parse(timeParts[2]);

        return new DateTime(year, month, day, hour, minute, second);
    }
}
