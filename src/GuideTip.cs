/*
 * Shows a guide's localized text, then on the close button's first click either a pointer sprite
 * placed under the guide object or nothing. GuideManager calls showGuideText with a close
 * callback. Shooting stays blocked from showGuideText until Hide. The close button's handlers are
 * rebuilt on each call, so only the latest guide's handlers fire.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GuideTip : MonoBehaviour
{
    public UILabel m_textLabel;
    public UISprite m_tipSp;
    public UISprite m_block;
    public UIButtonDelegate closeTipBtn;

    private bool tipSpActive = false;

    public delegate void CloseTipDelegate();

	// Use this for initialization
	void Start ()
    {
        // Unity runs Start only while the object is active, so it must begin active for this
        // registration and the self-hide below to happen.
        Evt<string, GameObject, bool, CloseTipDelegate>.Register("GuideTipEvent", showGuideText);
        gameObject.SetActive(false);
	}
	
    void OnDestroy()
    {
        Evt<string, GameObject, bool, CloseTipDelegate>.Unregister("GuideTipEvent", showGuideText);
    }

    /// <summary>
    /// Text mode turns on the label and close button and turns off the pointer sprite.
    /// </summary>
    void setText(string key)
    {
        m_textLabel.gameObject.SetActive(true);    
        closeTipBtn.gameObject.SetActive(true);       
        m_tipSp.gameObject.SetActive(false);
        tipSpActive = false;

        if (m_textLabel != null)
        {
            m_textLabel.text = Localization.Get(key);
        }
    }

    void SetTipSp(string key, GameObject obj)
    {
        // GUIDE_KEY7, 8 and 9 keep a close button whose handler dismisses whichever of the three
        // is current. Every other key hides the button, leaving dismissal to game code such as
        // GuideSwapWeapon.OnClick or guideComplute.
        if (key == GuideManager.instance.GUIDE_KEY7 || key == GuideManager.instance.GUIDE_KEY8 || key == GuideManager.instance.GUIDE_KEY9)
        {
            closeTipBtn.gameObject.SetActive(true);
            closeTipBtn.onClickHandler = null;
            closeTipBtn.onClickHandler += delegate()
            {
                if (GuideManager.instance.getCurGuideKey() == GuideManager.instance.GUIDE_KEY7)
                {
                    Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY7);
                }
                else if (GuideManager.instance.getCurGuideKey() == GuideManager.instance.GUIDE_KEY8)
                {
                    Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY8);
                }
                else if (GuideManager.instance.getCurGuideKey() == GuideManager.instance.GUIDE_KEY9)
                {
                    Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY9);
                }
            };
        }
        else
        {
            closeTipBtn.gameObject.SetActive(false);  
        }

        m_textLabel.gameObject.SetActive(false);         
        m_tipSp.gameObject.SetActive(true);      
        tipSpActive = true;

        if (obj != null)
        {
            // Parented under the guide object, the sprite follows it and disappears when disGuide
            // switches that object off.
            m_tipSp.gameObject.transform.parent = obj.transform;
            obj.SetActive(true);
        }

        if (key == GuideManager.instance.GUIDE_KEY2)
        {
            // The sprite is reused across guides, so its scale is set on every call: mirrored on x
            // for GUIDE_KEY2, normal otherwise.
            m_tipSp.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            m_tipSp.transform.localScale = new Vector3(1, 1, 1);
        }

        // These keys get no pointer sprite, so after the text closes the tip stays up without
        // label or sprite until disGuide calls Hide.
        if (key == GuideManager.instance.GUIDE_KEY1
            || key == GuideManager.instance.GUIDE_KEY3
            || key == GuideManager.instance.GUIDE_KEY5
            || key == GuideManager.instance.GUIDE_KEY6)
        {
            m_tipSp.gameObject.SetActive(false);    
            tipSpActive = false;
        }
        else
        {
            m_tipSp.gameObject.transform.localPosition = new Vector3(20, -20, 0);

            if (key == GuideManager.instance.GUIDE_KEY7 || key == GuideManager.instance.GUIDE_KEY8 || key == GuideManager.instance.GUIDE_KEY9)
            {
                m_tipSp.gameObject.transform.localPosition = new Vector3(59, -34, 0);
            }

            m_tipSp.gameObject.SetActive(true);    
            
            if (key == GuideManager.instance.GUIDE_KEY11)
            {
                // A z scale of 0 flattens the sprite; the next call resets the scale above.
                m_tipSp.gameObject.transform.localScale = new Vector3(3f, 3f, 0);
            }                   
        }
    }

    public void showGuideText(string key, GameObject obj, bool showTipSp = true, CloseTipDelegate oncloseTip = null)
    {
        // With a pointer sprite, the first click does not call Hide, so shooting stays off until
        // disGuide hides the tip.
        Evt.Dispatch("DisableShooting");

        gameObject.SetActive(true);
        setText(key);
        
        // Clearing drops the previous guide's handlers. The new order is sprite-or-hide, then the
        // caller's callback, then the dismissal for GUIDE_KEY0_1 or GUIDE_KEY5.
        closeTipBtn.onClickHandler = null;
        if (showTipSp)
        {
            closeTipBtn.onClickHandler += delegate() { SetTipSp(key, obj); };
        }
        else
        {
            closeTipBtn.onClickHandler += delegate() { Hide(); };
        }

        if (oncloseTip != null)
        {
            closeTipBtn.onClickHandler += delegate() { oncloseTip(); };
        }

        // Closing the text is what dismisses these two guides. The current key is read now, which
        // works because showGuide sets it before calling.
        if (GuideManager.instance.getCurGuideKey() == GuideManager.instance.GUIDE_KEY0_1)
        {
            closeTipBtn.onClickHandler += delegate() {  Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY0_1); };
        }

        if (GuideManager.instance.getCurGuideKey() == GuideManager.instance.GUIDE_KEY5)
        {
            closeTipBtn.onClickHandler += delegate() {  Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY5); };
        }
    }

    public void Hide()
    {
        Evt.Dispatch("EnableShooting");
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the block sprite up by 40; undo it with releasDepth.
    /// </summary>
    public void AddDepth()
    {
        if (m_block != null)
        {
            m_block.depth += 40;
            Debug.Log("AddDepth.....");
        }
    }
    public void releasDepth()
    {
        if (m_block != null)
        {
            m_block.depth -= 40;
            Debug.Log("releasDepth.....");
        }
    }
}
