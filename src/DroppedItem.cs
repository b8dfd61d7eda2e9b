/*
 * Drives a pickup dropped in the level. ShowHologram builds an animated label above it, and Update
 * then blinks the hologram (or the mesh) in ever shorter cycles until it auto-hides. ActivateBonus
 * applies the effect chosen by itemType, broadcasts "activateBonus", disables the collider and
 * calls HideHologram, which plays the exit animations and can destroy the object. The
 * hiddingInProgress flag is shared by all of these: once set, blinking stops and any later hide
 * call returns at once.
 */
using UnityEngine;
using UnityHelpers;

public class DroppedItem : MonoBehaviour
{
    /// <summary>
    /// Text written into the hologram's "label" child.
    /// </summary>
    public string title = "";
    public GearItem item;
    public DroppableItemEnum itemType;
    public GameObject hologramPrefab;
    public GameObject dropIcon;
    public GameObject ingame_drop;
    /// <summary>
    /// When set, a manual hide also shrinks the item and floats it upward, and shows the particles
    /// object if one is assigned.
    /// </summary>
    public bool moveOnDestroy = false;
    public GameObject particles;
    public Component tween;
    public AudioClip onDestroySound;

    GameObject hologram = null;
    MeshRenderer meshRenderer = null;
    PlayerWeapon playerWeapon = null;
    private float autoHideTimer = 0.0f;
    public float autoHideLenght = 1.5f; // The time between 2 showing and hide cycle.
    public float autoHideMultiplier = 0.7f; //How much its faster or slower on next round.
    private bool isVisible = true; // Current state of the visibility the item.

    /// <summary>
    /// Kept so that HideHologram can abort the endless icon bobbing.
    /// </summary>
    UnityHelpers.RepeatForever iconFlying;

    /// <summary>
    /// Loaded lazily for coin bags and released in OnDestroy.
    /// </summary>
    GameObject coinPrefab;
    /// <summary>
    /// Gates every Destroy call in HideHologram, so when false the item stays in the scene after
    /// hiding.
    /// </summary>
    public bool destroyAfterActivate = false;
    [HideInInspector]
    public Enemy enemyOwner = null;
    public bool hologramIsNotAbleToShow = false;

    /// <summary>
    /// Assumes an object tagged "Player" exists; otherwise player is null and the next line throws.
    /// meshRenderer serves as the blink target when no hologram was built.
    /// </summary>
    void Start()
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        playerWeapon = player.GetComponent<PlayerWeapon>();

        meshRenderer = gameObject.FindGameObjectWithComponentInChilds<MeshRenderer>();
    }
    
    /// <summary>
    /// Expects the prefab to contain children named "sprite", "label" and "shootToPickLabel";
    /// "sprite2" is optional. Resets the blink timer but not autoHideLenght, so a second call
    /// continues with the already shortened cycle.
    /// </summary>
    public void ShowHologram()
    {
        if (hologramIsNotAbleToShow) return;


        if (hologramPrefab)
        {
            hologram = (GameObject)Instantiate(hologramPrefab);
            hologram.transform.parent = transform;
            hologram.transform.localScale = hologramPrefab.transform.localScale;
            hologram.transform.localPosition = hologramPrefab.transform.localPosition;

            // The sprite is remembered at its prefab scale, collapsed to zero, then eased back to
            // that scale over 0.5 s to make it pop in.
            var sprite = hologram.FindGameObjectWithNameInChilds("sprite");
            var spriteScale = sprite.transform.localScale;
            sprite.transform.localScale = Vector3.zero;
            // Depths order the widgets: sprites 4, icon 5, labels 6.
            sprite.GetComponent<UISprite>().depth = 4;
            var label = hologram.FindGameObjectWithNameInChilds("label");
            label.GetComponent<UILabel>().text = title;
            label.GetComponent<UILabel>().depth = 6;

            var shootToPickLabel = hologram.FindGameObjectWithNameInChilds("shootToPickLabel");
            shootToPickLabel.GetComponent<UILabel>().depth = 6;

            var scaleTo = new UnityHelpers.ScaleTo(spriteScale, 0.5f);
            var easing = new UnityHelpers.EaseExponentialOut(scaleTo);
            easing.Start(sprite);

            var sprite2 = hologram.FindGameObjectWithNameInChilds("sprite2");
            if (sprite2 != null)
            {
                var spriteScale2 = sprite2.transform.localScale;
                sprite2.transform.localScale = Vector3.zero;
                sprite2.GetComponent<UISprite>().depth = 4;
                var scaleTo2 = new UnityHelpers.ScaleTo(spriteScale2, 0.5f);
                var easing2 = new UnityHelpers.EaseExponentialOut(scaleTo2);
                easing2.Start(sprite2);
            }

            if (dropIcon)
            {
                var icon = (GameObject)Instantiate(dropIcon);
                icon.transform.parent = hologram.transform;
                icon.transform.localScale = dropIcon.transform.localScale;
                icon.transform.localPosition = dropIcon.transform.localPosition;
                icon.GetComponentInChildren<UISprite>().depth = 5;

                // Bobs the icon 20 units up over 1.47 s, eased both ways and repeated forever.
                UnityHelpers.MoveLocalTo iconMove = new UnityHelpers.MoveLocalTo(icon.transform.localPosition + Vector3.up * 20, 1.47f);
                UnityHelpers.EaseSineInOut easeIconMove = new UnityHelpers.EaseSineInOut(iconMove);
                iconFlying = new UnityHelpers.RepeatForever(easeIconMove);
                iconFlying.Start(icon);
            }


        }

        // init auto hide timer
        autoHideTimer = 0;
        isVisible = true;
    }

    public bool HiddingInProgress
    {
        get { return hiddingInProgress; }
    }

    private bool hiddingInProgress = false;

    /// <summary>
    /// With auto true, only the icon bobbing stops and the flag is set; both exit animations need a
    /// manual call.
    /// </summary>
    public void HideHologram(bool auto = false)
    {
        // Makes repeated calls harmless. Note that after an auto-hide, the HideHologram call from
        // ActivateBonus returns here and plays no exit animation.
        if (hiddingInProgress) return;

        if (iconFlying != null)
        {
            iconFlying.Abort();
            iconFlying = null;
        }

        // Swells the hologram to 1.5x over 0.5 s, collapses it to zero over 0.1 s, then destroys
        // the item if destroyAfterActivate.
        if (hologram != null && !auto)
        {
            hiddingInProgress = true;
            var sprite = hologram.FindGameObjectWithNameInChilds("sprite");
            sprite.GetComponent<UISprite>().alpha = 1;
            var scaleTo = new UnityHelpers.ScaleTo(hologram.transform.localScale * (1.5f), 0.5f);
            var easing = new UnityHelpers.EaseExponentialOut(new UnityHelpers.EaseSineInOut(scaleTo));

            var scaleTo2 = new UnityHelpers.ScaleTo(Vector3.zero, 0.1f);
            var easing2 = new UnityHelpers.EaseExponentialIn(scaleTo2);
            var callAction = new UnityHelpers.Call(() =>
            {
                if (destroyAfterActivate)
                {
                    Destroy(gameObject);
                }
            });

            var seq = new UnityHelpers.Sequence(easing, easing2, callAction);
            seq.Start(hologram);

            // Blinking may have left the panel at alpha 0, so it is forced visible before the
            // label fades.
            hologram.GetComponent<UIPanel>().alpha = 1;
            var label = hologram.FindGameObjectWithNameInChilds("label");

            // The label rises 100 units while fading out over 0.2 s.
            var moveBy = new UnityHelpers.MoveLocalBy(Vector3.up * (100), 0.2f);
            var alphaTo = new UnityHelpers.FadeUIWidgetTo(0f, 0.2f);
            var simultaneity = new UnityHelpers.Simultaneity(moveBy, alphaTo);
            simultaneity.Start(label);
        }

        if (moveOnDestroy && !auto)
        {
            hiddingInProgress = true;
            if (particles)
            {
                particles.SetActive(true);
            }
            // The object shrinks to zero over 1.75 s while the sequence below floats it 20 units
            // up over 2 s.
            var scaeTo = new UnityHelpers.ScaleTo(Vector3.zero, 1.75f);
            scaeTo.Start(gameObject);

            var moveBy = new UnityHelpers.MoveBy(Vector3.up * (20), 2);
            var easeing = new UnityHelpers.EaseExponentialOut(moveBy);

            var callAction = new UnityHelpers.Call(() =>
            {
                // By 2 s the object may already be gone, for example destroyed by the hologram
                // sequence that ends after 0.6 s, hence the null checks.
                if (this != null && gameObject != null && destroyAfterActivate) Destroy(gameObject);
            });
            var seq = new UnityHelpers.Sequence(easeing, callAction);
            seq.Start(gameObject);
        }

        // Covers the auto path, and manual hides that had neither a hologram nor moveOnDestroy:
        // the item is marked hidden and, if allowed, removed after 10 s.
        if (!hiddingInProgress)
        {
            hiddingInProgress = true;
            if (destroyAfterActivate)
            {
                Destroy(gameObject, 10f);
            }
        }
    }

    /// <summary>
    /// Blink loop. With the defaults 1.5 and 0.7, the item stays visible for 1.5 s, then for 1.05
    /// s, then 0.735 s, and so on; each time it is hidden for one frame only. The 13th expiry
    /// brings the length to about 0.0145, at or below 0.02, so it auto-hides after about 4.95 s in
    /// total.
    /// </summary>
    void Update()
    {
        // While paused, the timer does not advance.
        if (PlayerManager.instance.paused) return;
        if (!hiddingInProgress)
        {
            if (isVisible)
            {
                autoHideTimer += Time.deltaTime;
                if (autoHideTimer >= autoHideLenght)
                {
                    autoHideTimer = 0;
                    // The shortened length is written back to the public field, so the shrinking
                    // persists on this instance.
                    autoHideLenght = autoHideLenght * autoHideMultiplier;
                    if (autoHideLenght > 0.02f)
                    {
                        MakeVisible(false);
                    }
                    else
                    {
                        HideHologram(true);
                    }
                }
            }
            else
            {
                MakeVisible(true);
                isVisible = true;
            }
        }
    }

    /// <summary>
    /// Targets the hologram panel's alpha when a hologram exists, otherwise the mesh renderer; with
    /// neither, only the flag changes.
    /// </summary>
    public void MakeVisible(bool visible)
    {
        //renewing visibility of the object
        isVisible = visible;
        if (hologram != null)
        {
            hologram.GetComponent<UIPanel>().alpha = visible ? 1 : 0;
        }
        else if (meshRenderer != null)
        {
            meshRenderer.enabled = visible;
        }
    }

    /// <summary>
    /// Applies the per-type effect, then runs the shared tail for every type, including star and
    /// unsupported values: event, collider, sound, owner notification and hide.
    /// </summary>
    public void ActivateBonus()
    {
        switch (itemType)
        {
            case DroppableItemEnum.star:
                break;
            case DroppableItemEnum.coin_bag:
                if (!coinPrefab)
                {
                    // Builds the path "Prefabs/droppedItems/drop_coin" with the '/' separator,
                    // which Resources.Load expects.
                    coinPrefab = (GameObject)Resources.Load("Prefabs" + System.IO.Path.AltDirectorySeparatorChar + "droppedItems" + System.IO.Path.AltDirectorySeparatorChar + "drop_coin");
                }
                // Six coins, with task events sent at once for each. Each coin is moved to the
                // item and launched after a staggered delay of 0.05, 0.10, … 0.30 s. The position
                // is read when the delay fires, not now.
                var coinCount = 6;
                for (int i = 0; i < coinCount; i++)
                {
                    GameObject coinInstance = (GameObject)Instantiate(coinPrefab);
                    Evt<string>.Dispatch("TaskCollectEvent", "drop_coin");
                    Evt<string>.Dispatch("TaskCollectWithoutVacuumEvent", "drop_coin");
                    var timer = UnityHelpers.Delayed.Call(0.05f + i * 0.05f, () =>
                    {
                        coinInstance.transform.position = transform.position;
                        EnemyHitHelpers.CoinDrop(coinInstance.GetComponent<Rigidbody>(), coinInstance.GetComponent<SimpleRotateItem>());
                    });
                }
                break;
            case DroppableItemEnum.coin_vacuum:
                EquipmentManager.Instance.ActivatePowerup<CoinVacuumItem>();
                break;
            case DroppableItemEnum.medal:
                //take medal from equipment
                ScoreManager.Instance.CollectMedal();
                break;
            case DroppableItemEnum.bullet_time:
                //slowdown activate
                EquipmentManager.Instance.ActivatePowerup<BulletTimeItem>();
                break;
            case DroppableItemEnum.medikit:
                //instant home cure
                EquipmentManager.Instance.ActivatePowerup<MedikitItem>();
                break;
            case DroppableItemEnum.awesome_ammo:
                EquipmentManager.Instance.ActivatePowerup<AwesomeAmmoItem>();
                break;
            case DroppableItemEnum.die_hard:
                EquipmentManager.Instance.ActivatePowerup<DieHardItem>();
                break;
            case DroppableItemEnum.mystery_box:
                EquipmentManager.Instance.ActivatePowerup<MysteryBoxItem>();
                break;
            case DroppableItemEnum.mega_clip:
                EquipmentManager.Instance.ActivatePowerup<MegaClipItem>();
                break;
            case DroppableItemEnum.AK_47:
                // playerWeapon is set in Start, so this needs Start to have run.
                playerWeapon.SwitchTo("ak-47");
                break;
            case DroppableItemEnum.M16:
                playerWeapon.SwitchTo("m16");
                break;
            case DroppableItemEnum.SPAS_12:
                playerWeapon.SwitchTo("spas-12");
                break;
            case DroppableItemEnum.M249:
                playerWeapon.SwitchTo("m249");
                break;
            case DroppableItemEnum.MK11:
                playerWeapon.SwitchTo("mk11");
                break;
            case DroppableItemEnum.HK_MP5:
                playerWeapon.SwitchTo("hk_mp5");
                break;
            case DroppableItemEnum.minigun:
                playerWeapon.SwitchTo("minigun");
                break;
            default:
                DDebug.LogWarning("Unsupported drop item enum " + itemType, LogTags.PICK_UP);
                break;
        }

        // EffectLayer instances listen for this event and react when the itemKey matches their
        // boost.
        Evt<GearItem>.Dispatch("activateBonus", item);
        Collider attachedCollider = gameObject.GetComponent<Collider>();
        if (attachedCollider != null)
        {
            // With the collider off, the item no longer takes physics or raycast hits, so the same
            // drop cannot be picked twice this way.
            attachedCollider.enabled = false;
        }
        else
        {
            DDebug.LogError("No collider in dropped item - potential null - " + name, LogTags.PICK_UP);
        }

        AudioSource dropItemAudioSource = gameObject.GetComponent<AudioSource>();
        if (dropItemAudioSource != null && dropItemAudioSource.clip != null)
        {
            dropItemAudioSource.Play();
        }

        //if is dropped item from enemy then call powerup wait finished
        if (enemyOwner != null)
        {
            enemyOwner.PowerupWaitFinished();
        }

        HideHologram();
    }

    /// <summary>
    /// Clearing the reference lets Resources.UnloadUnusedAssets, a global asynchronous unload, free
    /// the coin prefab.
    /// </summary>
    void OnDestroy()
    {
        //Destroy coinPrefab for not rise leak memory warning
        if (coinPrefab != null)
        {
            coinPrefab = null;
            Resources.UnloadUnusedAssets();
        }
    }
}
