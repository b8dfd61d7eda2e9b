using UnityEngine;
using UnityHelpers;

/// <summary>
/// ExecuteInEditMode runs Start and Update in the editor as well, so SetCamera and the callbacks
/// must be set before they run.
/// </summary>
[ExecuteInEditMode]
public class HitNotificationWidget : MonoBehaviour
{
    public float positionRandomRange = 10f;
    public float rotationRandomRange;
    public UIWidget alphaTarget;

    [HideInInspector]
    public Vector3 hitSourcePosition;
    [HideInInspector]
    public System.Action<GameObject> onTimeout;
    [HideInInspector]
    public System.Action<GameObject> onRemove;
    private bool _visible;
    private bool _fadeIn = false;
    private bool _fadeOut = false;

    [HideInInspector]
    private Camera _camera;

    // Specifies the duration the hit notification is visible
    public float duration = 0.3f;
    // Fade in time when hit notifaction is visible by first time
    public float fadeInDuration = 0.3f;
    // Fade out time when hit notifacation returns back to invisible
    public float fadeOutDuration = 0.3f;
    // Delay before hit notification is removed from parent node
    public float delayBeforeDestroy = 1.0f;

    // Defines an optional screen position to temporary override
    // the entry point recognized from model geometry
    public Vector3 positionOnScreen = Vector3.zero;

    public void SetCamera(Camera cam)
    {
        this._camera = cam;
    }

    /// <summary>
    /// SetCamera must be called before Start, otherwise _camera is null and reading its transform
    /// throws.
    /// </summary>
    public void Start()
    {
        // Validate specified duration
        if(duration <= 0)
        {
            DDebug.LogError("Invalid duration value. Value must be a value greater than 0.", LogTags.UI);
        }

        Transform cameraTransform = _camera.transform;
        Vector3 calcPos = hitSourcePosition - cameraTransform.position;


        // The hit direction is taken in camera space, so x is left or right and y is up or down as
        // seen on screen.
        Vector3 local3Dpos = cameraTransform.InverseTransformDirection(calcPos);

        
        Vector2 randVector = Random.insideUnitCircle * positionRandomRange;

        local3Dpos.x = local3Dpos.x/Screen.width;
        local3Dpos.y = local3Dpos.y/Screen.height;

        // Only the vertical part of the random offset is used; the horizontal offset is discarded.
        local3Dpos.y += randVector.y / Screen.height;

        local3Dpos.z = 0f;

        // With z cleared, normalizing leaves a unit 2D direction; a hit straight ahead gives zero
        // and stays zero.
        local3Dpos = local3Dpos.normalized;


        // This maps the direction from -1..1 into 0..1 viewport space, so (1,0) becomes (1,0.5).
        Vector2 v2BoltPosition = new Vector2((local3Dpos.x + 1)*1.0f/2.0f, (local3Dpos.y + 1)*1.0f/2.0f);
        gameObject.SafeComponent<UIFloatAnchor>().anchor = v2BoltPosition;

        Quaternion localRotation;
        localRotation = new Quaternion();
        localRotation.eulerAngles = new Vector3(0,0,Random.value*rotationRandomRange);
        transform.rotation = localRotation;

        SetVisible(true);
    }

    /// <summary>
    /// The states are checked in order: fade in, then fade out, then the visible countdown.
    /// onTimeout fires once when duration reaches zero.
    /// </summary>
    public void Update()
    {
        // Deal with fading in and out.

        // Fade in
        if(_fadeIn)
        {
            alphaTarget.alpha += Time.deltaTime/fadeInDuration;
            if(alphaTarget.alpha >=1.0f)
            {
                alphaTarget.alpha = 1.0f;
                _fadeIn = false;
            }
        }
        else if (_fadeOut)
        {
            if(alphaTarget.alpha > 0)
            {
                // Alpha only drops below zero by overshooting; a value of exactly zero goes
                // straight to the destroy countdown on the next frame.
                alphaTarget.alpha -= Time.deltaTime/fadeOutDuration;
                if(alphaTarget.alpha < 0)
                {
                    SetVisible(false);
                }
            }
            else
            {
                delayBeforeDestroy -= Time.deltaTime;
                if(delayBeforeDestroy <= 0)
                {
                    // onRemove must be set before this point, because it is invoked without a null
                    // check.
                    onRemove(gameObject);
                    Destroy(gameObject);
                    return;
                }
            }
        }
        else
        {
            // Visible state, decrease duration
            // Timeout triggers widget to disappear
            if(duration > 0)
            {
                duration -= Time.deltaTime;
                if(duration <= 0)
                {
                    onTimeout(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Show the hit notification bolt effect
    /// </summary>
    public void Show()
    {
        // _visible is forced to true first, so the call after it really deactivates the children
        // while alpha resets for the fade in.
        _visible = true;
        SetVisible(false);
        alphaTarget.alpha = 0.0f;
        _fadeIn = true;
    }

    /// <summary>
    /// Clearing the fade in lets the fade out begin from whatever alpha has been reached.
    /// </summary>
    public void Hide()
    {
        _fadeIn = false;
        _fadeOut = true;
    }

    ///
    /// private methods
    ///

    /// <summary>
    /// Set visibility of game object
    /// Note: Game object in Unity dont have isVisible property
    /// This method turns all direct children objects off/on
    /// </summary>
    /// <param name="visible"></param>
    void SetVisible(bool visible)
    {
        // The guard skips work when the state is unchanged; only direct children are toggled, not
        // this object.
        if(_visible != visible)
        {
            _visible = visible;
            foreach(Transform child in transform)
            {
                child.gameObject.SetActive(visible);
            }
        }
    }
}
