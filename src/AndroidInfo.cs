/*
 * Bridges Unity to a Java-side helper object on Android. Each public member gets that object by
 * calling the static getInstance of the Java class named in m_packageName, then invokes one named
 * Java method on it. Awake keeps a single instance alive across scene loads, and
 * GameEventCollection reaches it through the static instance field. Purchase passes this
 * GameObject's name and the method name PayCallBack, so the Java side can report back to
 * PayCallBack, which forwards the result to PurchaseAndroid.
 */
using UnityEngine;

public class AndroidInfo : MonoBehaviour
{
    private static  string m_packageName = "com.csharp.message.MUtils";
    private static  string m_getObjFunname = "getInstance";

    private static  string m_fun_showMoreGame = "showMoreGameBtn";
    private static  string m_fun_onClickMoreGame = "moreGameMsg";
    private static  string m_fun_onClickQuitGame = "quitMsg";
    private static  string m_fun_showAbout = "showAboutBtn";

    private static string m_fun_eventCollection_level = "setLevelState";
    private static string m_fun_eventCollection_custom = "sendEvent";
    private static string m_fun_pay = "pay";

    public static bool showAdFlag
    {
        get
        {
            return false;
        }
    }

    public static AndroidInfo instance;
    void Awake()
    {
        if (instance != null)
        {
    		// A second copy moves the surviving instance under its own parent before it destroys
    		// itself, so the first object stays alive but changes place in the hierarchy.
    		instance.gameObject.transform.parent = gameObject.transform.parent;
            GameObject.Destroy(this.gameObject);
            return;
        }
        GameObject.DontDestroyOnLoad(gameObject);
        instance = this;
    }

    /// <summary>
    /// Builds a new AndroidJavaClass and calls getInstance on every access; nothing is cached
    /// between calls.
    /// </summary>
    private AndroidJavaObject AndroidIns
    {
        get {
            AndroidJavaClass mainClass = new AndroidJavaClass( m_packageName );
            AndroidJavaObject juActivity = mainClass.CallStatic<AndroidJavaObject>( m_getObjFunname );
            return juActivity;
        }
    }

    public bool Show_MoreGameBtn
    {
        get {
            
            bool on = AndroidIns.Call<bool>(m_fun_showMoreGame);
            return on;
        }
    }

    public bool Show_AboutBtn
    {
        get {
            
            bool on = AndroidIns.Call<bool>(m_fun_showAbout);
            return on;
        }
    }

    public void OnClick_MoreGame()
    {
        AndroidIns.Call(m_fun_onClickMoreGame);
    }

    public void OnClick_QuitGame()
    {
        AndroidIns.Call(m_fun_onClickQuitGame);
    }

    public void EventCollection_Level(string eventKey, int state)
    {
        AndroidIns.Call(m_fun_eventCollection_level, new object[]{eventKey, state});
    }

    public void EventCollection_Custom(int index, string eventname = "", string eventParam = "")
    {
        AndroidIns.Call(m_fun_eventCollection_custom, new object[]{index, eventname, eventParam});
    }

    public void Purchase(string itemName)
    {
        // The arguments are, in order, the receiver object's name, the callback method's name and
        // the item name.
        AndroidIns.Call(m_fun_pay, new object[]{gameObject.name, "PayCallBack", itemName});
    }

    public void PayCallBack(string end)
    {
        PurchaseAndroid.getInstance().payCallBack(end);
    }

    public void RestorePurchase(string itemName)
    {
    }

    public void WatchAd(string adPoint)
    {
    }

    public void AdvertCallBack(string end)
    {
        PurchaseAndroid.getInstance().adCallBack(end);
    }
}
