/*
 * Loads interface sprites from Resources, either directly from UITexture or from a prefab's
 * SpriteRenderer under UIAtlas, with avatar helpers that read the HeadIconAtlase folder.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResLoader : Single<ResLoader>
{
    public Sprite loadSprite(string spriteName)
    {
        Debug.Log("SpriteName" + spriteName);
        return Resources.Load<Sprite>("UITexture/" + spriteName);
    }
    public Sprite loadSprite(string atlasName, string spriteName)
    {
        var prefab = Resources.Load<GameObject>("UIAtlas/" + atlasName + "/" + spriteName);
        if (prefab == null)
        {
            return null;
        }
        else
        {
            return prefab.GetComponent<SpriteRenderer>().sprite;
        }
    }

    public Sprite loadHeadIcon(string spriteName)
    {
        return loadSprite("HeadIconAtlase", spriteName);
    }

    public Sprite loadHeadIcon(int index)
    {
        // D3 pads to at least three digits: 7 gives photo_007, while 1234 gives photo_1234.
        string spriteName = "photo_" + string.Format("{0:D3}", index);
        return loadSprite("HeadIconAtlase", spriteName);
    }
}
