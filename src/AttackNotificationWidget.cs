/*
 * Draws an on-screen indicator that points toward a target while the target is out of the camera's
 * view. Each frame, Update counts down an optional timeout and reports a destroyed target. It then
 * tests a small box around the target against the camera frustum. Inside the frustum it hides its
 * children and raises onVisibleAction; outside it shows them, moves the UIFloatAnchor to the
 * screen edge in the target's direction and rotates the children to point there. SetCamera and
 * Target must be set before Start.
 */
using System;
using UnityEngine;
 
[RequireComponent(typeof(UIFloatAnchor))]
public class AttackNotificationWidget : MonoBehaviour
{
    [HideInInspector]
    private Camera _camera;
    private GameObject _target;
    private Collider _targetCollider;
    private UIFloatAnchor _floatAnchor;
    private bool _visible;
 
    public Action<AttackNotificationWidget> onVisibleAction;
    public Action<AttackNotificationWidget> onTargetDestroy;
    public Action<AttackNotificationWidget> onTimeout;

    /// <summary>
    /// A negative value disables the timeout; otherwise it counts down each frame, and onTimeout,
    /// which must then be assigned, fires once it reaches zero.
    /// </summary>
    public float timeToDisappear = -1;
    [HideInInspector]
    public Vector3 centerOffset = new Vector3(0, 0, 0);
 
    public GameObject Target
    {
        get { return _target; }
        set { _target = value; }
    }
 
    public void SetCamera(Camera cam)
    {
        _camera = cam;
    }
 
    private void Start()
    {
	    if (_camera == null)
        {
            DDebug.LogError("Camera was not set.");
        }
 
        if (_target == null)
        {
            DDebug.LogError("Target was not set.");
        }
 
        _targetCollider = _target.GetComponent<Collider>();
        _floatAnchor = GetComponent<UIFloatAnchor>();
 
        if (_targetCollider == null)
        {
            DDebug.LogError("Missing collider in target object '" + _target.name + "'.");
        }
    }
 
    private void Update()
    {
        if (timeToDisappear >= 0)
        {
            timeToDisappear -= Time.deltaTime;
            
            if (timeToDisappear <= 0)
            {
                onTimeout(this);
                return;
            }
        }
        
        // A destroyed target compares equal to null here, so onTargetDestroy, which must be
        // assigned, is raised instead of positioning the indicator.
        if (_target == null)
        {
            onTargetDestroy(this);
            return;
        }

        Transform camTrans = _camera.transform;
        Transform targetTransform = _target.transform;
        Vector3 center = targetTransform.position + targetTransform.TransformDirection(centerOffset);

        // Check if target is visible.
        Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(_camera);
        // Only a 0.1-unit box at the offset center is tested, so the target counts as on screen as
        // soon as that point enters the view.
        Bounds bounds = new Bounds(center, new Vector3(0.1f,0.1f,0.1f));
        
        if (GeometryUtility.TestPlanesAABB(frustumPlanes, bounds))
        {
            SetVisible(false);
            if (onVisibleAction != null) {
                onVisibleAction(this);
            }
            
            return;
        }
 
        SetVisible(true);
        
        // Calculate correct anchor.
        Vector3 dir = camTrans.InverseTransformDirection(center - camTrans.position);
        dir.x /= Screen.width;
        dir.y /= Screen.height;
 
        Vector2 anchor;
        anchor = new Vector2();
 
        float absx = Mathf.Abs(dir.x);
        float absy = Mathf.Abs(dir.y);
        // Scaling by the larger component pushes the point onto the edge of a unit square; e.g.
        // dir (0.2, 0.1) gives factor 5, so the anchor is ((1+1)/2, (0.5+1)/2) = (1, 0.75), on the
        // right edge above center.
        float normalize = absx > absy ? 1f / absx : 1f / absy;
 
        anchor.x = (dir.x * normalize + 1) * 0.5f;
        anchor.y = (dir.y * normalize + 1) * 0.5f;
        _floatAnchor.anchor = anchor;

        // The angle of the anchor from the screen center, negated for a Z rotation; for anchor (1,
        // 0.75) it is -atan2(0.5, 0.25), about -63.4 degrees.
        float theta = -Mathf.Atan2(anchor.x - 0.5f, anchor.y - 0.5f) * Mathf.Rad2Deg;
            
        foreach (Transform t in this.transform) {
            t.eulerAngles = new Vector3(0, 0, theta);
        }
    }
 
    public void Show()
    {
        // Setting the flag to true first makes SetVisible(false) see a change, so the children are
        // deactivated until Update decides.
        _visible = true;
        SetVisible(false);
    }

    public void Hide()
    {
        Destroy(this.gameObject);
    }

    private void SetVisible(bool visible)
    {
        // Children are toggled only when the value changes, so repeated calls with the same value
        // do nothing.
        if (_visible != visible)
        {
            _visible = visible;
            foreach (Transform t in transform) {
                t.gameObject.SetActive(visible);
            }
        }
    }
}
