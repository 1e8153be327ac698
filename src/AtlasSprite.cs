/*
 * Loads every sprite under a Resources path into a dictionary keyed by name at construction, then
 * serves lookups by name, logging and returning null when a name is unknown.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class AtlasSprite
{
    Dictionary<string, Sprite> spriteDic;

    public AtlasSprite(string path)
    {
        spriteDic = new Dictionary<string, Sprite>();
        LoadSprite(path);
    }

    void LoadSprite(string path)
    {
        Sprite[] getSprites = Resources.LoadAll<Sprite>(path);
        foreach (Sprite newSprite in getSprites)
        {
            // Keys drop any extension, and Dictionary.Add throws when two sprites share a name.
            spriteDic.Add(Path.GetFileNameWithoutExtension(newSprite.name), newSprite);
        }
    }

    public Sprite GetSprite(string imgName)
    {
        if (!spriteDic.ContainsKey(imgName))
        {
            Debug.Log("以下のspriteが見つかりません: " + imgName);
            return null;
        }
        return spriteDic[imgName];
    }
}
