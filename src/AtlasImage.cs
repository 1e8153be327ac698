/*
 * Image that takes its sprite by name from a serialized SpriteAtlas, repeating the lookup when
 * enabled and whenever spriteName is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

public class AtlasImage : Image
{
    [SerializeField]
    private SpriteAtlas m_Atlas;

    [SerializeField]
    private string m_SpriteName;

    /// <summary>
    /// Setting the atlas alone does not change the shown sprite; it takes effect on the next
    /// spriteName assignment or OnEnable.
    /// </summary>
    public SpriteAtlas atlas
    {
        get
        {
            return this.m_Atlas;
        }
        set
        {
            this.m_Atlas = value;
        }
    }

    public string spriteName
    {
        get
        {
            return this.m_SpriteName;
        }
        set
        {
            this.m_SpriteName = value;
            if (atlas != null)
                this.sprite = atlas.GetSprite(this.m_SpriteName);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (atlas != null)
        {
            this.sprite = atlas.GetSprite(spriteName);
        }
    }
}
