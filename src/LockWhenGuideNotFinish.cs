/*
 * Keeps a menu element locked, with its lock icon shown and its collider off, while the stored
 * guide progress for guideType is below guideKey. If the element is locked when enabled, it
 * listens for guide events. When the step equal to guideKey starts or finishes, it refreshes the
 * lock and, unless colliderWhenGuide is set, keeps the collider off during that step. Example:
 * guideKey 3 with progress 2 is locked; progress 3 unlocks it.
 */
using UnityEngine;
using UnityHelpers;

public class LockWhenGuideNotFinish : MonoBehaviour {

	public GameObject lockIcon;
    public BoxCollider boxCollider;

	public MenuGuideManager.GuideType_Mainmenu guideType;
	public int guideKey;
    public bool colliderWhenGuide;

    // Use this for initialization
	void Start () {

        // Replaces any inspector value with the first BoxCollider on this object or its children.
        boxCollider = gameObject.GetComponentOnSelfOrInChilds<BoxCollider>();
        SetLock();
	}
	
	void OnEnable () {

        if (IsLock())
        {
            Evt.Register(MenuGuideManager.SHOW_GUIDE, this.ShowGuide);
            Evt.Register(MenuGuideManager.FINISH_GUIDE, this.FinishGuide);
        }
	}

    void OnDisable()
    {
        Evt.Unregister(MenuGuideManager.SHOW_GUIDE, this.ShowGuide);
        Evt.Unregister(MenuGuideManager.FINISH_GUIDE, this.FinishGuide);
    }

	bool IsLock()
	{
		return MenuGuideManager.GetGuidekey(guideType) < guideKey;
	}

    void SetLock()
    {
        if (lockIcon != null)
        {
            lockIcon.SetActive(IsLock());
        }

        boxCollider.enabled = !IsLock();
    }

    void ShowGuide()
    {
        if (MenuGuideManager.GetGuidekey(guideType) == guideKey)
        {
            SetLock();

            if (!colliderWhenGuide)
            {
                boxCollider.enabled = false;
            }
        }
    }

    void FinishGuide()
    {
        if (MenuGuideManager.GetGuidekey(guideType) == guideKey)
        {
            if (!colliderWhenGuide)
            {
                boxCollider.enabled = true;
            }
            SetLock();
        }
    }
}
