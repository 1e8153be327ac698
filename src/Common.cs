/*
 * Static helpers shared across the game's scenes. They cover Adjust and Unity Analytics events,
 * sprites from disk or Resources, random draws without repeats, switching between additively
 * loaded scenes, root-object lookups, text wrapping and kana checks, time and digit display, a
 * support mail link and a time-sale window. The scene helpers work through Unity's SceneManager
 * together with the GameManager and MultiSceneManager singletons. Time checks read the current
 * time from DateTimeServer, and saved values go through SaveData. The class holds only constants,
 * so its static helpers share no state and need no particular call order.
 */
using com.adjust.sdk;
using DG.Tweening;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Common : MonoBehaviour
{
    private const string MAIL_ADRESS = "support@app.example";
    private const string NEW_LINE_STRING = "\n";
    private const string CAUTION_STATEMENT = "---------以下の内容はそのままで---------\n";

    private void Awake()
    {
        Debug.Log("");
    }

    // Start is called before the first frame update
    private void Start()
    {
        Debug.Log("Common.Start");
    }

    /// <summary>
    /// Sends one Adjust event identified by the token, with no parameters or revenue attached.
    /// </summary>
    public static void AdjustTrackEvent(string token)
    {
        Adjust.trackEvent(new AdjustEvent(token));
    }

    public static void sendUnityAnalyze(string eventToken, Dictionary<string, object> dic = null)
    {
        // With parameters, the token becomes the event name. Without them, every call is sent
        // under one shared event name with the token as a key set to 1, so different tokens appear
        // as fields of that same event.
        if (dic != null)
        {
            Analytics.CustomEvent(eventToken, dic);
        }
        else
        {
            //指定したキーをカウントする場合
            dic = new Dictionary<string, object>()
            {
                {
                    eventToken, 1
                }
            };
            Analytics.CustomEvent("ChoidariAnalyze", dic);
        }
     }

    /// <summary>
    /// Returns null when the file does not exist. LoadImage replaces the 0×0 texture size with the
    /// decoded image size, and the sprite covers the whole image with its pivot at the bottom-left
    /// corner (Vector2.zero).
    /// </summary>
    public static Sprite GetSpriteFromLocalFile(string path)
    {
        Sprite sprite = null;

        if (File.Exists(path))
        {
            byte[] pngBytes = System.IO.File.ReadAllBytes(path);

            if (pngBytes != null)
            {
                Texture2D texture = new Texture2D(0, 0);
                bool isLoad = texture.LoadImage(pngBytes);
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            }
        }

        return sprite;
    }

    /// <summary>
    /// Draws count distinct values from start..end inclusive by picking a random index and removing
    /// it, so no value repeats. Example: start 1, end 5, count 3 could give [4, 1, 5]. If count
    /// exceeds end - start + 1, the list runs empty, Random.Range(0, 0) returns 0, and indexing the
    /// empty list throws.
    /// </summary>
    public static List<int> GetRandNumbers(int start, int end, int count)
    {
        List<int> numberList = new List<int>();
        List<int> arrayList = new List<int>();

        for (int i = start; i <= end; i++)
        {
            arrayList.Add(i);
        }

        while (count-- > 0)
        {
            int index = UnityEngine.Random.Range(0, arrayList.Count);
            numberList.Add(arrayList[index]);
            arrayList.RemoveAt(index);
        }

        return numberList;
    }


    /// <summary>
    /// If the scene is already loaded, it is made active, its root objects are shown and those of
    /// other scenes are hidden. Otherwise it is loaded additively on top of the open scenes, and
    /// nothing is hidden here.
    /// </summary>
    public static void SceneMove(string sceneName)
    {
        Scene scene = SceneManager.GetSceneByName(sceneName);
        if (scene.IsValid())
        {
            SceneManager.SetActiveScene(scene);
            SetSceneActive(sceneName);
        }
        else
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }
    }

    /// <summary>
    /// シーンのアクティベート処理
    /// </summary>
    /// <param name="sceneName"></param>
    public static void SetSceneActive(string sceneName)
    {
        // GameManager's flag stays raised while the roots are toggled, so other code can tell a
        // switch is in progress; it is cleared once every loaded scene has been processed.
        GameManager.Instance._isSceneChanging = true;
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);

            var gameObjs = scene.GetRootGameObjects();
            foreach (var gameObj in gameObjs)
            {
                // Every root object of every loaded scene is touched: enabled when its scene's
                // name matches sceneName, disabled otherwise.
                if (!scene.name.Equals(sceneName))
                {
                    gameObj.SetActive(false);
                }
                else
                {
                    gameObj.SetActive(true);
                }
            }
        }

        GameManager.Instance._isSceneChanging = false;
    }

    /// <summary>
    /// Fills name placeholders from saved data: 〇〇〇 becomes the first name and ●●● the last name. A
    /// name that was never saved becomes an empty string.
    /// </summary>
    public static string GetUserNameReplace(string text)
    {
        string firstName = SaveData.GetString("username_first_name", string.Empty);
        string lastName = SaveData.GetString("username_last_name", string.Empty);

        string after = text.Replace("〇〇〇", firstName);
        after = after.Replace("●●●", lastName);

        return after;
    }

    /// <summary>
    /// 指定した遅延が通過したかどうか
    /// </summary>
    /// <param name="latency"></param>
    /// <param name="baseTime"></param>
    /// <returns></returns>
    public static bool LatencyHassPassed(int latency, DateTime baseTime)
    {
        bool isPassed = false;
        // Latency is in seconds and is measured against DateTimeServer's current time; reaching
        // exactly latency seconds already counts as passed.
        DateTime nowTime = DateTimeServer.GetNowTime();
        if ((nowTime - baseTime).TotalSeconds >= latency)
        {
            isPassed = true;
        }

        return isPassed;
    }

    /// <summary>
    /// 指定した時間から遅延した秒数を返す
    /// </summary>
    /// <param name="latency"></param>
    /// <param name="baseTime"></param>
    /// <returns></returns>
    public static int GetNowLatency(int latency, DateTime baseTime)
    {
        // Returns the seconds still left before latency seconds have elapsed since baseTime, or 0
        // once they have. Example: latency 60 with 15.7 s elapsed gives (int)15.7 = 15, so the
        // result is 45.
        int retLatency = 0;
        DateTime nowTime = DateTimeServer.GetNowTime();
        TimeSpan ts = nowTime - baseTime;
        if (ts.TotalSeconds >= latency)
        {
            retLatency = 0;
        }
        else
        {
            retLatency = latency - (int)ts.TotalSeconds;
        }

        return retLatency;
    }


    /// <summary>
    /// １バイト文字かどうか判定
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static bool isOneByteChar(string str)
    {
        // True only when every character encodes to a single UTF-8 byte, that is, when the string
        // is all ASCII. Any other character takes two or more bytes, which makes the lengths
        // differ.
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
        if (bytes.Length == str.Length) return true;
        return false;
    }

    /// <summary>
    /// Inserts line breaks so each line holds at most newLineCount full-width characters, counting
    /// ASCII as width 1 and everything else as width 2. Example: newLineCount 2 gives a limit of 4.
    /// A third full-width character raises the count to 6, so a break goes in before it; with
    /// ASCII, the break comes before the fifth character.
    /// </summary>
    public static string ForceAutoNewLine(string text, int newLineCount)
    {
        int lineCount = 0;
        string strForce = text;

        for (int i = 0; i < strForce.Length; i++)
        {
            if (isOneByteChar(strForce[i].ToString()))
            {
                //１バイト文字
                lineCount += 1;
            }
            else
            {
                //２バイト文字
                lineCount += 2;
            }

            // An existing newline is counted as width 1 above and then resets the count, so lines
            // already broken in the text are measured from zero.
            if (strForce[i].ToString().Equals(NEW_LINE_STRING))
            {
                lineCount = 0;
            }

            if (lineCount > newLineCount * 2)
            {
                // After the insert, index i holds the new newline. The loop's next step reaches
                // the character that overflowed, which then counts as the first character of the
                // new line.
                string temp = strForce.Substring(i);
                strForce = strForce.Substring(0, i) + NEW_LINE_STRING + temp;
                lineCount = 0;
            }
        }

        return strForce;
    }

    /// <summary>
    /// Linear scan over the node's keys with an exact, case-sensitive comparison.
    /// </summary>
    public static bool JSONNodeKeyExists(JSONNode node, string targetKey)
    {
        bool isExists = false;

        foreach (string key in node.Keys)
        {
            if(key.Equals(targetKey))
            {
                isExists = true;
                break;
            }
        }

        return isExists;
    }

    /// <summary>
    /// ロード処理
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="_path"></param>
    /// <returns></returns>
    public T load<T>(string _path) where T : UnityEngine.Object
    {
        // The path is relative to a Resources folder and has no extension; Unity returns null when
        // nothing of type T is found there.
        return Resources.Load<T>(_path);
    }

    /// <summary>
    /// シーン上にあるEventSystemのGameObjectを取得する
    /// </summary>
    /// <returns></returns>
    public static GameObject GetActiveSceneEventSystem()
    {
        // Returns the last root object named exactly "EventSystem" in the active scene, or null if
        // there is none. Every root name is logged during the search.
        GameObject ret = null;
        Scene scene = SceneManager.GetActiveScene();
        GameObject[] gameObjs = scene.GetRootGameObjects();

        foreach (GameObject gameObj in gameObjs)
        {
            Debug.Log(gameObj.name);
            if (gameObj.name.Equals("EventSystem"))
            {
                ret = gameObj;
            }
        }

        return ret;
    }

    /// <summary>
    /// シーン上にあるシーンマネージャーのゲームオブジェクトを取得する
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static T GetActiveSceneManager<T>()
    {
        // Returns the T component of the first root named "GameObject"; failing that, it falls
        // back to the first root object in the scene.
        Scene scene = SceneManager.GetActiveScene();
        GameObject[] gameObjs = scene.GetRootGameObjects();

        foreach (GameObject gameObj in gameObjs)
        {
            if (gameObj.name.Equals("GameObject"))
            {
                return gameObj.GetComponent<T>();
            }
        }

        return gameObjs[0].transform.GetComponent<T>();
    }

    /// <summary>
    /// シーン上にあるCanvasのGameObjectを取得する
    /// </summary>
    /// <returns></returns>
    public static Canvas GetActiveSceneCanvas()
    {
        Canvas ret = null;
        GameObject[] gameObjs = null;
        // MultiSceneManager's recorded scene name is used when it is set; Unity's active scene is
        // the fallback.
        string activeScene = MultiSceneManager.Instance._activeScene;

        if (string.IsNullOrEmpty(activeScene))
        {
            Scene scene = SceneManager.GetActiveScene();
            gameObjs = scene.GetRootGameObjects();
        }
        else
        {
            Scene scene = SceneManager.GetSceneByName(activeScene);
            gameObjs = scene.GetRootGameObjects();
        }

        foreach (GameObject gameObj in gameObjs)
        {
            // Takes the first root whose name contains "Canvas" anywhere. Returns null if there is
            // no such root or if that object has no Canvas component.
            if (gameObj.name.IndexOf("Canvas") >= 0)
            {
                ret = gameObj.GetComponent<Canvas>();
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Gives the dialog instance's position among the canvas's direct children. It returns 0 when
    /// there is no canvas or no such child, which is the same value as a dialog placed first.
    /// </summary>
    public static int GetScenarioDialogSiblingIndex()
    {
        int siblingIndex = 0;

        Canvas canvas = GetActiveSceneCanvas();
        if (canvas != null)
        {
            foreach (Transform child in canvas.transform)
            {
                if (child.name.Equals("ScenarioDialog(Clone)"))
                {
                    return siblingIndex;
                }

                siblingIndex++;
            }
        }

        return 0;
    }

    /// <summary>
    /// 秒から時刻文字列を作るだけ
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static string GetStringTimeFormat(int time)
    {
        // Formats seconds as mm:ss, or as hh:mm:ss from one hour up. Example: 3725 is 62 min 5 s,
        // which becomes 1 h 2 min, giving "01:02:05"; 125 gives "02:05".
        int min = time / 60;
        int sec = time % 60;
        string ret = "";

        if (min >= 60)
        {
            int hour = min / 60;
            min = min % 60;
            string str_hour = String.Format("{0:00}", hour);
            string str_min = String.Format("{0:00}", min);
            string str_sec = String.Format("{0:00}", sec);
            ret =  str_hour + ":" + str_min + ":" + str_sec;
        }
        else
        {
            string str_min = String.Format("{0:00}", min);
            string str_sec = String.Format("{0:00}", sec);
            ret = str_min + ":" + str_sec;
        }

        return ret;
    }

    /// <summary>
    /// The + needs at least one character, so an empty string returns false.
    /// </summary>
    public static bool IsEiSuuji(string s)
    {
        // 半角アルファベット+数字
        if (Regex.IsMatch(s, "^[a-zA-Z0-9]+$"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The * lets an empty string match. Besides the Hiragana and Katakana blocks, it accepts
    /// katakana phonetic extensions (U+31F0–31FF), voiced sound marks (U+3099–309C), half-width
    /// katakana with its middle dot (U+FF65–FF9F), the prolonged sound mark ー (U+30FC) and U+30A0.
    /// </summary>
    public static bool IsHiraganaOrKatakana(string s)
    {
        //ひらがな、カタカナと長音符で構成されているか
        if (Regex.IsMatch(s, @"^[\p{IsHiragana}\p{IsKatakana}\u31F0-\u31FF\u3099-\u309C\uFF65-\uFF9F\u30FC\u30A0]*$"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Also accepts ー and U+30A0 from the Katakana block, so hiragana with a long-vowel mark
    /// passes; an empty string matches.
    /// </summary>
    public static bool IsHiragana(string s)
    {
        //ひらがな、長音符と記号で構成されているか
        if (Regex.IsMatch(s, @"^[\p{IsHiragana}\u30FC\u30A0]*$"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same character set as IsHiraganaOrKatakana without the Hiragana block; an empty string
    /// matches.
    /// </summary>
    public static bool IsKatakana(string s)
    {
        //カタカナと長音符で構成されているか
        if (Regex.IsMatch(s, @"^[\p{IsKatakana}\u31F0-\u31FF\u3099-\u309C\uFF65-\uFF9F\u30FC\u30A0]*$"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 数量配置 スプライトなし版
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="count"></param>
    public static void SetCount(RectTransform obj, int count)
    {
        //この位で表示しない場合
        int obj_Count = count;
        // Each digit image is an optional child. A missing one is skipped, and the others still
        // update.
        Image image_thousand = null;
        Image image_hundred = null;
        Image image_ten = null;
        Image image_one = null;

        //1000
        if (obj.transform.Find("ImageThousand") != null)
        {
            image_thousand = obj.transform.Find("ImageThousand").GetComponent<Image>();
        }
        //100
        if (obj.transform.Find("ImageHundred") != null)
        {
            image_hundred = obj.transform.Find("ImageHundred").GetComponent<Image>();
        }
        //10
        if (obj.transform.Find("ImageTen") != null)
        {
            image_ten = obj.transform.Find("ImageTen").GetComponent<Image>();
        }
        //1
        if (obj.transform.Find("ImageOne") != null)
        {
            image_one = obj.transform.Find("ImageOne").GetComponent<Image>();
        }

        Debug.Log("thou:" + count.ToString());

        //thousand
        int num_thousand = (int)(count / 1000f);
        if (num_thousand >= 1)
        {
            count -= num_thousand * 1000;

            if (image_thousand != null)
            {
                image_thousand.gameObject.SetActive(true);
                // Digit sprites load from Resources as items/dia/item_ followed by the digit
                // value.
                image_thousand.sprite = Resources.Load<Sprite>("items/dia/item_" + num_thousand);
            }
        }
        else
        {
            if (image_thousand != null)
            {
                image_thousand.gameObject.SetActive(false);
                Debug.Log("THOUSAND非表示");
            }
        }

        Debug.Log("hund:" + count.ToString());

        //hundred
        int num_hundred = (int)(count / 100f);
        // The hundreds and tens places stay visible whenever the original number reaches them,
        // even when the digit is 0. Example: 1205 gives thousands 1 (leaving 205), hundreds 2
        // (leaving 5), tens 0 (shown because 1205 ≥ 10) and ones 5, so the sprites are item_1,
        // item_2, item_0, item_5. For 7, only item_7 shows.
        if (num_hundred >= 1 || obj_Count >= 100)
        {
            count -= num_hundred * 100;

            if (image_hundred != null)
            {
                image_hundred.gameObject.SetActive(true);
                image_hundred.sprite = Resources.Load<Sprite>("items/dia/item_" + num_hundred);
            }
        }
        else
        {
            if (image_hundred != null)
            {
                image_hundred.gameObject.SetActive(false);
                Debug.Log("HUNDRED非表示");
            }
        }

        Debug.Log("ten:" + count.ToString());

        //ten
        int num_ten = (int)(count / 10f);
        if (num_ten >= 1 || obj_Count >= 10)
        {
            count -= num_ten * 10;

            if (image_ten != null)
            {
                image_ten.gameObject.SetActive(true);
                image_ten.sprite = Resources.Load<Sprite>("items/dia/item_" + num_ten);
            }
        }
        else
        {
            if (image_ten != null)
            {
                image_ten.gameObject.SetActive(false);
                Debug.Log("TEN非表示");
            }
        }

        //1
        if (image_one != null)
        {
            image_one.gameObject.SetActive(true);
            // The ones digit is always shown, so 0 displays as item_0.
            image_one.sprite = Resources.Load<Sprite>("items/dia/item_" + count);
        }
    }

    /// <summary>
    /// Offsets the world-space position; z is unchanged.
    /// </summary>
    public static void Move(Transform transform, float dx, float dy)
    {
        transform.position += new Vector3(dx, dy, 0f);
    }

    public static void OpenMailer()
    {
        // The subject and body carry the app version, device model, OS, system language and the
        // user key from CallerelManager, so the sender's setup reaches support with the message.
        String subject = "【Choice×Darling-チョイダリ- ver" + Application.version + "】お問い合わせ";

        String body = "\n\n---------以下の内容はそのままで---------\n\n";
        body += "Device   : " + SystemInfo.deviceModel + "\n";
        body += "OS       : " + SystemInfo.operatingSystem + "\n";
        body += "Ver      : " + Application.version + "\n";
        body += "Language : " + Application.systemLanguage.ToString() + "\n";
        body += "ユーザーID: " + CallerelManager.Instance.GetUserKey();

        // Subject and body are percent-encoded so line breaks, spaces and Japanese text survive
        // inside the mailto URL.
        body = Uri.EscapeDataString(body); // 日本語とか使ってる場合はエスケープ処理
        subject = Uri.EscapeDataString(subject);

        // メーラー起動
        Application.OpenURL("mailto:support@app.example?subject=" + subject + "&body=" + body);
    }

    /// <summary>
    /// タイムセールの購入ボタンの制御
    /// </summary>
    /// <param name="timeSaleKey"></param>
    /// <returns></returns>
    public static bool getCanTimeSaleBuy(string timeSaleKey)
    {
        // A null or empty key, or any key other than the single case below, gives false.
        if (timeSaleKey == null || timeSaleKey == string.Empty)
        {
            return false;
        }

        bool canDisp = false;
        string firstDispStr = string.Empty;
        DateTime firstDispDate = new DateTime();

        switch (timeSaleKey)
        {
            case "WakeAppSpecialSale":
                firstDispStr = SaveData.GetString(timeSaleKey, string.Empty);
                // The first call records the current server time under the sale key and allows
                // buying. The parse-and-format round trip stores the time in the format that
                // GetDateTime reads back later.
                if (firstDispStr == string.Empty)
                {
                    //初回のデータ登録
                    firstDispStr = DateTimeServer.GetNowTimeStr();
                    firstDispDate = DateTimeServer.GetDateTime(firstDispStr);
                    firstDispStr = DateTimeServer.GetDateTimeToStr(firstDispDate);
                    SaveData.SetString(timeSaleKey, firstDispStr);

                    Debug.Log("初回タイムセール登録日 : " + firstDispStr);
                    canDisp = true;
                }
                else
                {
                    //初回登録日の読み込み
                    DateTime firstDispDateLoad = DateTimeServer.GetDateTime(firstDispStr);
                    // Later calls allow buying until firstSaleLimit days after that first record.
                    // Example: a limit of 3 with the first record at day 0, 10:00 gives true up to
                    // day 3, 10:00, and false after that.
                    DateTime saleEndDate = firstDispDateLoad.AddDays(Shop.ShopKey.firstSaleLimit);

                    Debug.Log("初回タイムセール登録日 : " + DateTimeServer.GetDateTimeToStr(firstDispDateLoad));
                    Debug.Log("初回タイムセール期限 : " + DateTimeServer.GetDateTimeToStr(saleEndDate));

                    TimeSpan diffDay = saleEndDate - DateTimeServer.GetNowTime();
                    Debug.Log("残りセール日数 : " + diffDay.Days);
                    // TotalSeconds is checked because diffDay.Days truncates toward zero and would
                    // still read 0 for up to a day after the end.
                    if (diffDay.TotalSeconds >= 0)
                    {
                        canDisp = true;
                    }
                }
                break;
        }

        return canDisp;
    }
}
