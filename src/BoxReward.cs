/*
 * Serializable record of a reward's sprite, display name and collect callback; one constructor
 * also copies the sprite name from a live UISprite, the other sets only the name and leaves
 * RewardSprite null.
 */
using UnityEngine;
using System;
using UnityHelpers;
using Action = System.Action;

[Serializable]
public class BoxReward 
{
    public UISprite RewardSprite;
    public string SpriteName;
    public string RewardName;
    public Action onCollect;

    public BoxReward(UISprite sprite, string name, Action onCollect)
    {
        RewardSprite = sprite;
        SpriteName = sprite.spriteName;
        RewardName = name;
        this.onCollect = onCollect;
    }

    public BoxReward(string spriteName, string name, Action onCollect)
    {
        SpriteName = spriteName;
        RewardName = name;
        this.onCollect = onCollect;
    }
}
