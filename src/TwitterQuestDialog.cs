/*
 * A CommonSelectDialog whose yes action grants a local gift and saves the follow flag and the open
 * flag. It then notifies any open RelatedSitesDialog to hide its badge and opens the follow page.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TwitterQuestDialog : CommonSelectDialog
{


    // Use this for initialization
    void Start()
    {

        // The base Start runs first, before the yes action is set.
        base.Start();

        // 返事をします
        setYesAction(() => {
            // 公式Twitterフォローダイアログからチカイを報酬に贈ります
            GameManager.Instance.AddLocalGift("dia", 0, 5, DateTimeServer.GetNowTimeStr() + "5", 3, "チョイダリ公式Twitterフォロー報酬");

            SaveData.SetInt("twitter_follow", 1); //フォロー決目へんすうをセット

            // Twitter機能一時オープン用データを保存
            SaveData.SetInt(RelatedSitesDialog.getIsTwitterOpenKey(), 1);
            // The flags are saved before the notification is posted, so anything that reacts to it
            // already sees the stored value.
            SaveData.Save();
            NotificationCenter.DefaultCenter.PostNotification (this, RelatedSitesDialog.getOnOpenChoidariTwitterKey ());

            Application.OpenURL("https://twitter.com/intent/follow?screen_name=ExampleGameInfo");
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
