/*
 * Registers every UINode that has a view under this object and switches which views are active.
 * Init links the tree, Start shows the default view, and later navigation goes through ShowNode.
 * ShowNode hides the old node chain, shows the new one up through its ancestors, updates
 * registered button selection and dispatches name-keyed events. Only the first ShowNode in a frame
 * takes effect, because Update clears the lock. A history stack feeds GoBack, and a shared
 * dictionary passes data between screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityHelpers;

public class UIMap : MonoSingleton<UIMap> {
    public object defaultCustomData;
    public string defaultDefaultView = string.Empty;
    public string defaultTmpParent = string.Empty;
    public const string UIMAP_SHOW_NODE_EVENT = "UIMapShowNode";
    public const string UIMAP_SHOW_NODE_AFTER_INTRO_EVENT = "UIMapShowNodeAfterIntro";
    /// <summary>
    /// Static, so the first view can be chosen before this map starts; Start consumes it and resets
    /// it to defaultDefaultView.
    /// </summary>
    public static string defaultView = string.Empty;
    public static List<GameObject> hiddingObjects = new List<GameObject>();
    public static Dictionary<object, object> sharedData => instance._sharedData;
    public string CurrentView => current != null ? current.name : "unknown";
    private UINode current;
    private Stack<UINode> history;
    private Dictionary<GameObject, UINode> nodes = new Dictionary<GameObject, UINode>();
    private Dictionary<string, UINode> nodesByName = new Dictionary<string, UINode>();
    private Dictionary<string, UIMapButton> buttons = new Dictionary<string, UIMapButton>();
    private Dictionary<object, object> _sharedData = new Dictionary<object, object>();
    /// <summary>
    /// Set by ShowNode and cleared in Update, so any further ShowNode calls in the same frame
    /// return without doing anything.
    /// </summary>
    private bool locked;
    public static void SetSharedData(object key, object value) {
        var data = sharedData;
        if(data.ContainsKey(key)) {
            data[key] = value;
        } else {
            data.Add(key, value);
        }
    }
    public static object GetSharedData(object key) {
        object value = null;
        sharedData.TryGetValue(key, out value);
        return value;
    }
    /// <summary>
    /// Removes the entry, so popping the same key again yields null.
    /// </summary>
    public static object PopSharedData(object key) {
        object value = null;
        if(sharedData.TryGetValue(key, out value)) {
            sharedData.Remove(key);
        }
        return value;
    }
    private void Update() {
        locked = false;
    }
    public static bool NodeExists(string nodeName) {
        UINode node;
        instance.nodesByName.TryGetValue(nodeName, out node);
        if(node != null) {
            return node.view != null;
        }
        return false;
    }
    /// <summary>
    /// Null when the name is unknown, the node has no receiver, or the receiver is not a T.
    /// </summary>
    public static T GetReceiver<T>(string nodeName) where T : MonoBehaviour {
        UINode node;
        instance.nodesByName.TryGetValue(nodeName, out node);
        if(node != null) {
            if(node.receiver != null) {
                T returnValue = node.receiver as T;
                return returnValue;
            }
            return null;
        }
        return null;
    }
    /// <summary>
    /// addToHistory is false so the view being left is not pushed back; an empty stack falls back
    /// to the node named harborIn.
    /// </summary>
    public static void GoBack() {
        if(instance.history.Count > 0) {
            var node = instance.history.Pop();
            instance.ShowNode(node, null, false, null, false, false);
        } else {
            instance.ShowObject("harborIn");
        }
    }
    /// <summary>
    /// nodes is keyed by UINode.view, so GameObject arguments must be registered views or the
    /// lookup throws KeyNotFoundException.
    /// </summary>
    public static void Show(GameObject obj, GameObject parent) {
        instance.ShowObject(obj, parent);
    }
    public static void Show(GameObject obj, string parent) {
        instance.ShowObject(obj, parent);
    }
    public static void Show(GameObject obj) {
        instance.ShowObject(obj, string.Empty);
    }
    public static void Show(string name, string parent = null) {
        instance.ShowObject(name, parent, false);
    }
    public static void Show(UIMapScreens name, string parent = null) {
        instance.ShowObject(name.ToString(), parent, false);
    }
    public static void Show(UIMapScreens name, bool tmpHideParent) {
        instance.ShowObject(name.ToString(), null, false, null, tmpHideParent);
    }
    public static void RegisterButton(UIMapButton button) {
        instance.RegisterMapButton(button);
    }
    public void ShowObject(string nodeName, bool immediate = false) {
        ShowObject(nodeName, string.Empty, immediate, null);
    }
    /// <summary>
    /// The log only adds context; an unknown nodeName still throws KeyNotFoundException on the
    /// lookup below. A null or empty parent means no temporary parent.
    /// </summary>
    public void ShowObject(string nodeName, string parent, bool immediate = false, object customData = null, bool tmpHideParent = false) {
        if(!nodesByName.ContainsKey(nodeName)) {
            DDebug.LogError("UIMap Error KeyNotFoundException: currView: "+CurrentView+" curr scene: "+SceneManager.GetActiveScene().name+" node name: " + nodeName+" nodesByName.Count: " +nodesByName.Count, LogTags.UI);
        } 
        ShowNode(nodesByName[nodeName], string.IsNullOrEmpty(parent) ? null : nodesByName[parent], immediate, customData, tmpHideParent);
    }
    public void ShowObject(GameObject obj, GameObject parent) {
        ShowNode(nodes[obj], parent == null ? null : nodes[parent]);
    }
    public void ShowObject(GameObject obj, string parent) {
        ShowNode(nodes[obj], string.IsNullOrEmpty(parent) ? null : nodesByName[parent]);
    }
    /// <summary>
    /// Marks every node on the old chain (current up through popParent) hidden, then marks the new
    /// chain (showNode up through getParent) with its computed visibility, overriding nodes the two
    /// chains share. parent becomes showNode's temporary parent until the next show.
    /// </summary>
    public void ShowNode
        (
            UINode showNode, UINode parent, 
            bool immediate = false, object customData = null, bool tmpHideParent = false,
            bool addToHistory = true) {
        if(locked) {
            return;
        }

        locked = true;

        // Maps each node to its desired active state; it shadows the stack field, hence
        // this.history below.
        var history = new Dictionary<UINode, bool>();
        var hier = new Dictionary<string, UINode>();
        bool show = true;
        var node = current;

        if (current != null && addToHistory && current.trackHistory) {
            this.history.Push(current);
        }

        // popParent clears each tmpParent it follows, dropping the previous show's temporary link.
        while(node) { // remove popparents
            history.Add(node, false);
            node = node.popParent;
        }

        showNode.tmpParent = parent;
        node = showNode;
        while(node) {
            if(history.ContainsKey(node)) {
                history[node] = show;
            } else {
                history.Add(node, show);
            }

            // Each node decides its parent's visibility: shown if the node has a temporary parent,
            // hidden if it is showNode and tmpHideParent is set, otherwise hidden only by
            // hideParent. This does not accumulate: for A above B (hideParent) above C, showing C
            // leaves C and B on and A off, and A's own parent would depend only on A.hideParent.
            if(node.tmpParent) {
                show = true;
            } else if(showNode == node && tmpHideParent) {
                show = false;
            } else {
                show = !node.hideParent;
            }

            // Add throws if two nodes on the chain share a name.
            if(!string.IsNullOrEmpty(node.name)) {
                hier.Add(node.name, node);
            }
            node = node.getParent;            
        }

        current = showNode;            

        MonoBehaviour scriptReceiver = showNode.receiver;
        // Data reaches the receiver only through a public SetCustomData method found by
        // reflection.
        if(customData != null && scriptReceiver) {         
            MethodInfo method = scriptReceiver.GetType().GetMethod("SetCustomData");
            if(method != null) {
                method.Invoke(showNode.receiver, new System.Object[] { customData });
            }
        }

        // Collects the views about to turn on before anything changes, so each outgoing
        // UIGenericInOut's Hide gets the full list.
        var outList = new List<GameObject>();

        foreach(var kv in history) {            
            var n = kv.Key;
            var v = n.view;
            var s = kv.Value;
            if(v.activeSelf != s) {
                if((s)) {
                    outList.Add(v);
                }
            }
        }

        foreach(var kv in history) {            
            var n = kv.Key;
            var v = n.view;
            var s = kv.Value;
            if(v.activeSelf != s) {
                // Outgoing views that have a UIGenericInOut leave through Hide instead of
                // SetActive(false).
                var gio = v.GetComponent<UIGenericInOut>();
                if(!s && gio != null) {
                    gio.Hide(outList);
                } else {
                    v.SetActive(s);
                }
            }

            var key = n.name;
            // Fires for every visible named node on the new chain, whether it was already active
            // or not.
            if(s && !string.IsNullOrEmpty(key)) {                
                Evt<bool>.Dispatch(key, immediate);
            }
        }

        foreach(var kv in history) {            
            var key = kv.Key.name;
            if(buttons.ContainsKey(key)) {
                // Nodes on the new chain keep their buttons selected even when hideParent hides
                // them; nodes that are only on the old chain are deselected.
                buttons[key].selected = hier.ContainsKey(key) ? true : kv.Value;
            }
        }
        Evt<string>.Dispatch(UIMAP_SHOW_NODE_EVENT, showNode.name);
        // The after-intro event waits for the fade-in of showNode's view, or else of its
        // registered parent's view; with neither, it fires at once.
        var gio2 = showNode.view.GetComponent<UIGenericInOut>();
        if(gio2 != null) {
            gio2.OnFadeInFinish = onViewToShowIntroFinished;
        } else {
            gio2 = showNode.parent != null ? showNode.parent.view.GetComponent<UIGenericInOut>() : null;
            if(gio2 != null) {
                gio2.OnFadeInFinish = onViewToShowIntroFinished;
            } else {
                onViewToShowIntroFinished(null);
            }
        }
    }

    /// <summary>
    /// Detaches itself so it fires once, and reports whichever node is current at that moment,
    /// which may be newer than the show that armed it.
    /// </summary>
    void onViewToShowIntroFinished(UIGenericInOut input) {

        if(input != null) {
            input.OnFadeInFinish = null;
        }

        if (current != null) {
            Evt<string>.Dispatch(UIMAP_SHOW_NODE_AFTER_INTRO_EVENT, current.name);
        }
    }

    public void RegisterMapButton(UIMapButton button) {        
        // The first button registered for a viewName wins; later ones with the same name get no
        // selection updates.
        if(!buttons.ContainsKey(button.viewName)) {
            buttons.Add(button.viewName, button);
        }
    }
    // Use this for initialization
    public override void Init() {
        Link(transform);
        Evt<UIMap>.Dispatch("Awake", this);
    }

    void Start() {        
        history = new Stack<UINode>();
        if(string.IsNullOrEmpty(defaultView) && !string.IsNullOrEmpty(defaultDefaultView)) {
            defaultView = defaultDefaultView;
        }
        if(!string.IsNullOrEmpty(defaultView)) {
            ShowObject(defaultView, defaultTmpParent, true, defaultCustomData);
            defaultView = defaultDefaultView;
        }
    }
    /// <summary>
    /// Each child's UINode gets this transform's UINode as parent, or null if it has none, so a
    /// plain transform in between breaks the link. Children register before their parent.
    /// </summary>
    void Link(Transform tr) {
        var node = tr.GetComponent<UINode>();
        foreach(Transform child in tr) {
            var childNode = child.GetComponent<UINode>();
            if(childNode) {
                childNode.parent = node;
            }
            Link(child);
        }
        // Only nodes with a view register; a duplicate view is logged and then Add throws, as does
        // a duplicate node name.
        if(node && node.view) {
            if(nodes.ContainsKey(node.view)) {
                DDebug.LogError("Duplicate key " + node.view, LogTags.UI);
            }
            nodes.Add(node.view, node);
            nodesByName.Add(node.name, node);

            var mons = node.view.GetComponents<MonoBehaviour>();
            foreach(var mon in mons) {
                // Hands the node to every MonoBehaviour on the view under the member name uinode.
                mon.SetValue("uinode", node);
            }
            // Toggling on and then off lets Unity run Awake and OnEnable on the view's components
            // while leaving the view inactive.
            if(node.forceInit) {
                node.view.SetActive(true);
                node.view.SetActive(false);
            }

        }

    }

    public override void OnDestroy() {
        base.OnDestroy();
    }
}
