/*
 * Shows or hides the zoom button sprite depending on whether the current weapon supports aim mode,
 * and toggles zoom mode on click. Visibility is recomputed once the player's weapon exists,
 * through a coroutine started on enable, and again on every PlayerWeapon.WeaponSwitch event. A
 * change starts a FadeUISpriteTo toward opacity 1 or 0 and aborts any fade still running. Clicks
 * are ignored while a one-second delay runs, and while camera shooting is disabled unless the
 * current guide key is GUIDE_KEY0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

public class SwitchZoomButton : MonoBehaviour
{
    public UISprite sprite;

    const float ANIMATION_SCALE = 0.02f;
    const float REPEAT_RATE = 0.01f;

    private CameraController _cameraController;
    private PlayerManager _playerManager;

    private Coroutine _determineZoomingCoroutine;
    private UnityHelpers.Action _alphaAnim;

    private bool _clickDelay = false;
    /// <summary>
    /// _opacity holds the last target that was applied and starts at 1, so the first call fades out
    /// only when aim mode is unavailable.
    /// </summary>
    private float _targetOpacity = 0;
    private float _opacity = 1;

    void Start()
    {
        EvtBase<EvtDelegate<string>>.Register("PlayerWeapon.WeaponSwitch", OnWeaponSwitch);

        _playerManager = MonoSingleton<PlayerManager>.instance;
        _cameraController = _playerManager.CameraControllerOwner.GetComponent<CameraController>();
    }

    void OnDestroy()
    {
        if (_alphaAnim != null) _alphaAnim.Abort();

        EvtBase<EvtDelegate<string>>.Unregister("PlayerWeapon.WeaponSwitch", OnWeaponSwitch);
    }

    public void OnEnable()
    {
        _determineZoomingCoroutine = StartCoroutine(DetermineZooming());
    }

    public void OnDisable()
    {
        if (_determineZoomingCoroutine != null)
            StopCoroutine(_determineZoomingCoroutine);
    }

    IEnumerator DetermineZooming()
    {
        // OnEnable runs before Start has assigned _playerManager, so the coroutine waits one frame
        // at a time until the manager and its weapon exist.
        while (_playerManager == null || _playerManager.playerWeapon == null)
        {
            yield return new WaitForEndOfFrame();
        }

        SetButtonAlpha(0.0f);
    }

    bool isAimModeAvailable()
    {
        if (_playerManager.playerWeapon == null) return false;

        return _playerManager.playerWeapon.CurrentWeapon.aimModeAvailable;
    }

    private void OnWeaponSwitch(string weaponKey)
    {
        SetButtonAlpha(0.3f);
    }

    void SetButtonAlpha(float duration)
    {
        _targetOpacity = isAimModeAvailable() ? 1 : 0;
        // An unchanged aim availability starts no new fade, which keeps a running fade from being
        // restarted.
        if (Mathf.Approximately(_opacity, _targetOpacity)) 
        {
            return;
        }

        _opacity = _targetOpacity;

        if (_alphaAnim != null) _alphaAnim.Abort();

        // Every fade lasts 0.3 seconds and runs on the sprite's object.
        _alphaAnim = new FadeUISpriteTo(_targetOpacity, 0.3f);

        _alphaAnim.Start(sprite.gameObject);
    }

    void OnClick()
    {
        if (isAimModeAvailable())
        {
            if (_clickDelay) return;
            if (!_cameraController.playerShootingEnabled
            && GuideManager.instance.getCurGuideKey() != GuideManager.instance.GUIDE_KEY0) return;

            _playerManager.playerWeapon.SetZoomMode(!_playerManager.playerWeapon.IsInZoomMode);

            // prevent additional clicking for 1 second
            _clickDelay = true;
            // The flag is cleared by a delayed callback, so a click within one second of a toggle
            // is dropped.
            Delayed.Call(1.0f, () =>
            {
                _clickDelay = false;
            });

            // When this object's name equals GUIDE_KEY0, the click is reported to the guide system
            // under that name.
            if (gameObject.name == GuideManager.instance.GUIDE_KEY0)
            {
                Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, gameObject.name);
            }
        }
    }
}
