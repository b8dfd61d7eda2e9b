/*
 * Loads the skin icon textures of every weapon item in a gear collection from the "weaponicons"
 * asset bundle, then sizes UITexture widgets with them. Awake registers this instance as
 * ActiveInstance and starts a coroutine. The coroutine requests the icons one at a time, waits for
 * each request, and keeps the textures it finds by icon name. Loaded becomes true only after every
 * skin has been processed. A SetTexture call made earlier defers itself through a coroutine that
 * waits for Loaded and then calls SetTexture again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using AssetBundles;

public class WeaponIconLoader : MonoBehaviour
{
    public GearItemCollection weapons;
    private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

    /// <summary>
    /// Set by the most recent Awake, so when several loaders exist the last one awakened is
    /// returned.
    /// </summary>
    public static WeaponIconLoader ActiveInstance { get; private set; }
    public bool Loaded { get; private set; }

    void Awake()
    {
        Loaded = false;
        WeaponIconLoader.ActiveInstance = this;
        Debug.Log("Awake obj name = " + gameObject.name);

        StartCoroutine(LoadAllTextures());
    }

    private IEnumerator LoadAllTextures()
    {
        Debug.Log("I'm IN!!!!!!!");
        foreach (GearItem item in weapons.items)
        {
            WeaponItem weapon = item as WeaponItem;
            if (weapon != null)
            {
                Debug.Log("is not null!!!!!!!!");
                foreach (WeaponSkin skin in weapon.availableSkins)
                {
                    AssetBundleLoadAssetOperation loadAssetOp = AssetBundleManager.LoadAssetAsync("weaponicons", skin.iconTextureName, typeof(Texture));
                    // The next skin is not requested until the current operation reports done, so
                    // loading time grows with the skin count.
                    while (!loadAssetOp.IsDone())
                    {
                        yield return null;
                    }

                    Texture texture = loadAssetOp.GetAsset<Texture>(); ;
                    if (texture != null)
                    {
                        Debug.Log("!!!!!" + texture.name);
                        // Two skins may share an icon name, so the entry is set rather than added,
                        // and the coroutine still runs on until Loaded is set.
                        textures[skin.iconTextureName] = texture;
                    }
                }
            }
        }
        Loaded = true;
    }

    public void SetTexture(UITexture texture, string textureName, int maxWidth, int maxHeight)
    {
        if (!Loaded)
        {
            // Each early call starts its own waiting coroutine, and all of them apply their
            // textures on the first frame after Loaded turns true.
            StartCoroutine(WiatForLoadingToFinish(texture, textureName, maxWidth, maxHeight));
            return;
        }

        if (textures.ContainsKey(textureName))
        {
            texture.mainTexture = textures[textureName];
            // Sizing starts at the native size, then sets the width to maxWidth with the height
            // following the aspect ratio, and caps the height if that overshoots. Example: a
            // 200×100 icon with a maximum of 100×40 gets width 100 and height 50; since 50 exceeds
            // 40, the height becomes 40 and the width 80.
            texture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            texture.MakePixelPerfect();
            texture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            texture.width = maxWidth;
            if (texture.height > maxHeight)
            {
                texture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                texture.height = maxHeight;
            }
        }
        else
        {
            // Names whose load returned null never receive an entry and end up here.
            Debug.LogError("CANT LOAD: " + textureName);
        }

    }

    private IEnumerator WiatForLoadingToFinish(UITexture texture, string textureName, int maxWidth, int maxHeight)
    {
        while (!Loaded)
        {
            yield return null;
        }
        SetTexture(texture, textureName, maxWidth, maxHeight);
    }
}
