/*
 * Node data for UIMap: UIMap's linking pass sets parent, and tmpParent is set for a single show.
 */
using UnityEngine;

public class UINode : MonoBehaviour {
    public GameObject view;
    public MonoBehaviour receiver;
    public bool hideParent;
    public bool forceInit;
    public bool trackHistory;
    [System.NonSerialized]
    public UINode parent;
    [System.NonSerialized]
    public UINode tmpParent;
    
    public UINode getParent { get {
            return tmpParent != null ? tmpParent : parent;
    } }
    
    /// <summary>
    /// Reading this clears tmpParent, which getParent does not.
    /// </summary>
    public UINode popParent { get {
            if(tmpParent) {
                var node = tmpParent;
                tmpParent = null;
                return node;
            }
            return parent;
    } }
}
