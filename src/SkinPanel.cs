/*
 * Shows the skins for the weapon selected in the gear panel as a swipeable list of slot objects
 * loaded from Resources, next to a copy of that weapon's graphic. Start and later OnEnable calls
 * rebuild the slots through UpdateCurrentItem, which then steps the navigator to the equipped
 * skin. The navigator's onSwitchEnd callback runs UpdateCurrentSkin, which sets the copied
 * graphic's sprite to the skin in view. The swipe handlers move the navigator only while
 * swipeIsAllowed is set. Show and Hide turn the gear panel's own SwipeDetect off and back on
 * around this panel.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityHelpers;

[RequireComponent(typeof(UIPanel))]
[RequireComponent(typeof(SwitchNavigatorFree))]
public class SkinPanel : MonoBehaviour
{
    public GearCategory gearPanel;

    public AudioClip swipeSound;

    public GameObject weaponPanel;

    public GameObject unlockButton;

    public UIText labelFireRate;

    public UIText labelComponents;

    public UIText labelStatName;

    public PurchasePopup purchasePopup;

    /// <summary>
    /// Used to build Resources paths, which take forward slashes.
    /// </summary>
    public static char sep = Path.AltDirectorySeparatorChar;

    /// <summary>
    /// A skin's uniqueKey is appended to this to name its slot prefab.
    /// </summary>
    public static string pathToSkins = "Prefabs" + sep + "GUI" + sep + "skins" + sep;

    private CurrencyIcon unlockButtonCurrencyIcon;

    private UIText unlockButtonPriceLabel;

    private SwitchNavigatorFree navigator;

    private Transform skinsParent;

    /// <summary>
    /// Lets OnEnable skip the first activation, which Unity runs before Start has found the
    /// references.
    /// </summary>
    private bool isStarted;

    private bool swipeIsAllowed;

    /// <summary>
    /// Pending delayed call that re-allows swiping; kept so OnDisable can abort it.
    /// </summary>
    private Sequence scheduledAllowed;

    private WeaponSkin[] skins;

    private WeaponItem previousWeapon;

    private GameObject graphicItem;

    /// <summary>
    /// Raised by one on each successful up switch and lowered by one on each successful down
    /// switch.
    /// </summary>
    private int currentPage;

    void Start()
    {
        skinsParent = gameObject.FindGameObjectWithNameInChilds("skins").transform;
        navigator = GetComponent<SwitchNavigatorFree>();
        navigator.Init();
        // After each animated switch ends, the weapon graphic is changed to the skin now in view.
        navigator.onSwitchEnd = () =>
        {
            UpdateCurrentSkin();
        };
        navigator.onSwitchImmediatelly = () =>
        { };
        unlockButtonCurrencyIcon = unlockButton.FindGameObjectWithNameInChilds("icon").GetComponent<CurrencyIcon>();
        unlockButtonPriceLabel = unlockButton.FindGameObjectWithNameInChilds("label").GetComponent<UIText>();
        // The unlock button starts hidden; UnlockButtonActive fades it in and out.
        unlockButton.SetActive(false);

        isStarted = true;
        // On first start swiping is allowed at once; the 0.3 s lockout applies only to later
        // enables.
        swipeIsAllowed = true;

        UpdateCurrentItem();
    }

    void OnEnable()
    {
        if (isStarted)
        {
            swipeIsAllowed = false;
            // Swipes are ignored for 0.3 s after the panel is re-enabled.
            scheduledAllowed = Delayed.Call(
                0.3f,
                () =>
                {
                    swipeIsAllowed = true;
                    scheduledAllowed = null;
                }
            );

            UpdateCurrentItem();
        }
    }

    void OnDisable()
    {
        swipeIsAllowed = false;
        // Aborting keeps a call left from an earlier enable from re-allowing swipes sooner than
        // 0.3 s after the next enable.
        if (scheduledAllowed != null)
        {
            scheduledAllowed.Abort();
            scheduledAllowed = null;
        }
    }

    public void Show()
    {
        UIPanel panel = GetComponent<UIPanel>();
        // The panel fades from transparent to opaque over 1 s with an exponential ease-out.
        panel.alpha = 0f;
        new EaseExponentialOut(new FadeUIPanelTo(1f, 1f))
            .Start(gameObject);
        gearPanel.GetComponent<SwipeDetect>().enabled = false;
    }

    public void Hide()
    {
        // Hiding is immediate, with no fade.
        gameObject.SetActive(false);

        gearPanel.GetComponent<SwipeDetect>().enabled = true;
    }

    private void UpdateCurrentItem()
    {
        // The current gear item is expected to be a WeaponItem.
        WeaponItem weapon = gearPanel.CurrentItem() as WeaponItem;
        previousWeapon = weapon;

        skins = weapon.availableSkins;

        // Old slot graphics are destroyed and one slot per skin is built from pathToSkins before
        // StretchItems places them, so slots for the previous weapon do not pile up.
        if (navigator.itemsGraphics != null)
        {
            foreach (GameObject p in navigator.itemsGraphics)
            {
                Destroy(p);
            }
            navigator.itemsGraphics = null;
        }

        navigator.itemsGraphics = new List<GameObject>();
        foreach (WeaponSkin skin in skins)
        {
            // Each slot prefab is loaded by the skin's uniqueKey and given a back-reference to
            // this panel; slots are added in the same order as skins.
            GameObject slot = NGUITools.AddChild(skinsParent.gameObject, Resources.Load(pathToSkins + skin.uniqueKey) as GameObject);
            slot.GetComponent<SkinSlot>().skinPanelReference = this;
            navigator.itemsGraphics.Add(slot);
        }

        // Runs after every slot is added so the layout covers the whole new list.
        navigator.StretchItems();

        GameObject tempGraphic = gearPanel.CurrentItemGraphic;
        if (tempGraphic != null)
        {
            // Clears weaponPanel, then puts in a fresh copy of the gear panel's current graphic.
            foreach (Transform item in weaponPanel.transform)
            {
                Destroy(item.gameObject);
            }

            if (graphicItem != null)
            {
                Destroy(graphicItem);
            }

            graphicItem = Instantiate(tempGraphic) as GameObject;

            // The world position and local scale come from the gear graphic; local z is then
            // zeroed so the copy lies in weaponPanel's plane.
            graphicItem.transform.parent = weaponPanel.transform;
            graphicItem.transform.localScale = tempGraphic.transform.localScale;
            graphicItem.transform.position = tempGraphic.transform.position;
            Vector3 corrected = graphicItem.transform.localPosition;
            corrected.z = 0f;
            graphicItem.transform.localPosition = corrected;
        }

        string equippedSkinKey = PersistentDataAccessors.GetEquippedSkin(weapon.itemKey);
        if (!string.IsNullOrEmpty(equippedSkinKey))
        {
            // Switches once for each skin ahead of the equipped one. For example, with skins A, B,
            // C and C equipped, it makes two switches. If no key matches, it switches once per
            // skin.
            for (int i = 0; i < weapon.availableSkins.Length; i++)
            {
                if (weapon.availableSkins[i].uniqueKey == equippedSkinKey)
                {
                    break;
                }
                else
                {
                    navigator.Switch(true, true);
                }
            }
        }
        UpdateCurrentSkin();
    }

    private void UpdateCurrentSkin()
    {
        // Does nothing while there are no slot graphics.
        if (navigator.itemsGraphics == null || navigator.itemsGraphics.Count == 0)
        {
            return;
        }

        WeaponItem weapon = gearPanel.CurrentItem() as WeaponItem;

        GameObject tempGraphic = gearPanel.CurrentItemGraphic;

        // Turns the navigator position into a slot index by subtracting one, wrapping -1 to the
        // last slot and then mirroring. With 3 slots, position 0 gives -1, then 2, then 0.
        // Position 1 gives 0, then 2. Position 2 gives 1, then 1.
        int currentSkinObjectIndex = navigator.currentItem - 1;
        if (currentSkinObjectIndex < 0)
            currentSkinObjectIndex = navigator.itemsGraphics.Count - 1;

        currentSkinObjectIndex = navigator.itemsGraphics.Count - currentSkinObjectIndex - 1;
        GameObject slot = navigator.itemsGraphics[currentSkinObjectIndex];
        SkinSlot skinSlot = slot.GetComponent<SkinSlot>();

        // Stops when the weapon has fewer skins than there are slots.
        if (currentSkinObjectIndex >= weapon.availableSkins.Length)
            return;

        WeaponSkin key = weapon.availableSkins[currentSkinObjectIndex];
        string spriteName = key.shopItemSpriteName;

        // An empty sprite name leaves the current sprite unchanged.
        if (!string.IsNullOrEmpty(spriteName) && graphicItem != null)
        {
            UISprite sprite = graphicItem.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = spriteName;
            }
        }
    }

    private void UnlockButtonActive(bool activeButton)
    {
        // Only acts when the requested state differs from the button's current active state.
        if (unlockButton.activeSelf)
        {
            if (!activeButton)
            {
                // The click delegate is removed before the 0.3 s fade-out, and the button is
                // deactivated when the fade ends.
                Destroy(unlockButton.GetComponent<UIButtonDelegate>());
                float fadeDuration = 0.3f;
                Sequence sequence = new Sequence(new EaseExponentialOut(new FadeUIPanelTo(0, fadeDuration)), new Call(() =>
                {
                    unlockButton.SetActive(false);
                }));
                sequence.Start(unlockButton);
            }
        }
        else if (activeButton)
        {
            unlockButton.SetActive(true);
            float fadeDuration = 0.3f;
            new EaseExponentialOut(new FadeUIPanelTo(1f, fadeDuration)).Start(unlockButton);
        }
    }

    public void SwipeUpDetected()
    {
        if (swipeIsAllowed)
        {
            // Moves forward with animation. The sound plays only when a switch happened and a clip
            // is set.
            bool switched = navigator.Switch(false, false);
            if (switched)
                currentPage++;
            if (switched && swipeSound)
            {
                NGUITools.PlaySound(swipeSound);
            }
        }
    }

    public void SwipeDownSilent()
    {
        if (swipeIsAllowed)
        {
            // Same as SwipeDownDetected except for passing true as the second argument, as
            // UpdateCurrentItem's stepping does.
            bool switched = navigator.Switch(true, true);
            if (switched)
                currentPage--;
            if (switched && swipeSound)
            {
                NGUITools.PlaySound(swipeSound);
            }
        }
    }

    public void SwipeDownDetected()
    {
        if (swipeIsAllowed)
        {
            bool switched = navigator.Switch(true, false);
            if (switched)
                currentPage--;
            if (switched && swipeSound)
            {
                NGUITools.PlaySound(swipeSound);
            }
        }
    }
}
