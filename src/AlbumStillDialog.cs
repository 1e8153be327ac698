/*
 * Shows an album picture in a closable dialog, either layered from character sprite pieces or as
 * one still image loaded by path. The creator calls Init right after instantiation, so the pattern
 * fields are set before Start reads them. Start then wires the close button and builds the picture
 * once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using SimpleJSON;

public class AlbumStillDialog : MonoBehaviour
{
    GameManager gameManager;

    public string stillPath;
    public int stillPattern = 0;
    public int stillPatternNo = 0;
    SpriteAtlas targetAtlas;

    // インスペクタから登録
    [SerializeField] GameObject images = default;
    [SerializeField] Image imageOne = default;
    [SerializeField] Button button = default;

    /// <summary>
    /// Must run before Start, which is the only place these three values are read.
    /// </summary>
    public void Init(int stillPattern, int stillPatternNo, string stillPath)
    {
        this.stillPattern = stillPattern;
        this.stillPatternNo = stillPatternNo;
        this.stillPath = stillPath;
    }

    // Use this for initialization
    void Start()
    {
        button.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            Destroy(gameObject);
        });

        // A pattern of 1 or more selects layered character mode and doubles as the character
        // number. A value of 0 or below falls back to the single still image.
        if (stillPattern >= 1)
        {
      
            int charNo = stillPattern;

            TextAsset charactersAsset = Instantiate(Resources.Load("infos/mojimoji/Characters")) as TextAsset;
            var jsonData = JSONNode.Parse(charactersAsset.text);
            
            JSONNode CharactersJson = jsonData["character_pattern"].AsObject;

            Debug.Log("SpriteAtlasからscenarios/characters/character" + charNo);
            // The atlas path carries the character number, so pattern 2 loads
            // "SpriteAtlas/character2".
            targetAtlas = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/character" + charNo);

            // Picks the list of piece file names under character_pattern, keyed first by character
            // number and then by pattern number, both as strings.
            var targetData = CharactersJson[charNo.ToString()][stillPatternNo.ToString()].AsArray;    

            //メインのピースを一つずつ配置する
            for (int i = 0; i <= targetData.Count - 1; i++)
            {
                string filenameA = targetData[i];

                // Atlas sprite names have no extension, so an entry such as "face.png" becomes
                // "face" before the lookup.
                filenameA = filenameA.Replace(".png", string.Empty);
                filenameA = filenameA.Replace(".jpg", string.Empty);

                Sprite characterSprite = targetAtlas.GetSprite(filenameA);

                GameObject characterObj = new GameObject();
                characterObj.transform.SetParent(images.transform);
                characterObj.AddComponent<Image>().sprite = characterSprite;

                //フェイスのスケールをバグらないように戻す
                characterObj.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                // Every piece gets the same top-centre pivot and origin position, so pieces stack
                // in list order and later ones are drawn over earlier ones.
                characterObj.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
                characterObj.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
                characterObj.GetComponent<Image>().SetNativeSize();
            }
        }
        else {
            //スチル表示
            string path = $"scenarios/group_stills/{this.stillPath}";
            Sprite stillSprite = FileManager.Instance.GetSpriteFromFile(path);
            imageOne.sprite = stillSprite;
            imageOne.SetNativeSize();
        }


    }
}
