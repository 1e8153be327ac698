using UnityEngine;

namespace GachaGacha
{
    /// <summary>
    /// 各種ガチャが利用する共通処理。
    /// </summary>
    public class Gachas : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
          
        }

        // Update is called once per frame
        void Update()
        {
        
        }
    }
}
