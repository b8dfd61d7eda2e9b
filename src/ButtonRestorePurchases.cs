/*
 * Restores purchases on click: it shows a localized in-progress popup, subscribes to the purchase
 * controller's restore success and failure events, then starts the restore. Whichever outcome
 * arrives fills the info panel with matching localized text, hides the in-progress popup and
 * unsubscribes, so the handlers stay registered only while a restore is pending. The popup
 * references are looked up by scene object names each time the component is enabled.
 */
using UnityEngine;

public class ButtonRestorePurchases : MonoBehaviour
{
    public SimpleMonit operationInProgressNotification;
    public ConfirmMonit infoPanel;

    void OnEnable()
    {
        // Both popup roots must exist and be active when this enables, because GameObject.Find
        // returns only active objects and the chained calls would otherwise throw before any null
        // check below is reached.
        operationInProgressNotification = GameObject.Find("OperationInProgressPopup").transform.Find("Operation In Progress").gameObject.GetComponent<SimpleMonit>();
        infoPanel = GameObject.Find("InfoPanelPopup").transform.Find("InfoPanel").gameObject.GetComponent<ConfirmMonit>();
    }

    // Ensure that events are properly unregistered even if the button is disposed of without a click, e.g. when the main menu is reset.
    void OnDestroy()
    {
        UnregisterEvents();
    }

    // Handle click events
    void OnClick()
    {      
        ShowOperationInProgressNotification();
        // Handlers are registered before the restore starts, so an outcome raised during the call
        // is still caught.
        RegisterEvents();
        PMPurchaseController.Instance.RestorePurchases();
    }
    
    private void RegisterEvents()
    {
        EvtBase<EvtDelegate>.Register("PMPurchaseController.RESTORE_SUCCESS", new EvtDelegate(DisplayRestoreFinished));
        EvtBase<EvtDelegate<string>>.Register("PMPurchaseController.RESTORE_FAILED", new EvtDelegate<string>(DisplayRestoreFailed));
    }
    
    private void UnregisterEvents()
    {
        // The new delegate instances compare equal in C# to the registered ones, because both wrap
        // the same method on this object.
        EvtBase<EvtDelegate>.Unregister("PMPurchaseController.RESTORE_SUCCESS", new EvtDelegate(DisplayRestoreFinished));
        EvtBase<EvtDelegate<string>>.Unregister("PMPurchaseController.RESTORE_FAILED", new EvtDelegate<string>(DisplayRestoreFailed));
    }
    
    private void ShowOperationInProgressNotification()
    {
        if(operationInProgressNotification != null)
        {
            operationInProgressNotification.SetTitle(Localization.Get("operationInProgressHeader", true));
            operationInProgressNotification.SetMessage(Localization.Get("operationInProgressDescription", true));
            operationInProgressNotification.Show();
            Debug.Log("show inf seven pos");
        }
    }

    private void HideOperationInprogressNotification()
    {
        if (operationInProgressNotification != null)
        {
            operationInProgressNotification.Hide();
        }
    }
    
    private void HideInfoPanel()
    {
        if(infoPanel != null)
        {
            infoPanel.Hide();
        }
    }
 
    private void DisplayRestoreFinished()
    {
        if(infoPanel != null)
        {
            infoPanel.SetTitle(Localization.Get("PopupRestoreHeader", true));
            infoPanel.SetMessage(Localization.Get("PopupRestoreDsc", true));
            infoPanel.Show();
        }       
        HideOperationInprogressNotification();
        // Unregistering here makes each subscription last for one restore; the next click
        // registers again.
        UnregisterEvents();
    }
 
    /// <summary>
    /// The error text is not shown; the panel uses a fixed localized failure message instead.
    /// </summary>
    private void DisplayRestoreFailed(string error)
    {
        if(infoPanel != null)
        {
            infoPanel.SetTitle(Localization.Get("PopupProblemHeader", true));
            infoPanel.SetMessage(Localization.Get("PopupRestoreFailedDsc", true));
            infoPanel.Show();
        }
        HideOperationInprogressNotification();
        UnregisterEvents();
    }
}
