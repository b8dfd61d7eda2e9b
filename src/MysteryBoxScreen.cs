/*
 * Runs a screen that opens stored mystery boxes one after another. A "showMysteryBox" event
 * carrying a callback calls Show, which stops listening, reads the stored count, builds the box
 * content once, hides another UI and pauses its MessageOnEnable components. ShowOneBox then
 * animates the box in, and StartFlying makes it sway and bob and enables taps. A tap dispatches
 * "openMysteryBox": OpenMysteryBox consumes one box, grants a random item, plays the lever, reward
 * and rays animations, and three seconds later calls Show again. Once the count reads zero, End
 * destroys the content, restores the UI, runs the callback once and listens for "showMysteryBox"
 * again.
 */
using System.Collections.Generic;
using UnityHelpers;
using UnityEngine;
using System.IO;

public class MysteryBoxScreen : MonoBehaviour
{
    public GameObject contentPrefab;
    /// <summary>
    /// Deactivated while the box content exists and reactivated by End; its MessageOnEnable
    /// components are paused in Show and resumed through onHide.
    /// </summary>
    public GameObject UIToDisable;

    /// <summary>
    /// Instance of contentPrefab parented to this screen; obj is its child named "object", and Show
    /// rebuilds content only while obj is null, so End clearing obj forces a rebuild on the next
    /// request.
    /// </summary>
    private GameObject content = null;
    private GameObject obj = null;
    private GameObject model = null;
    private GameObject rays = null;
    public MysteryBoxItem mysteryBox;
    /// <summary>
    /// Callback run once by End; Show may wrap it so that paused messages resume before the
    /// caller's callback runs.
    /// </summary>
    private System.Action onHide;
    public AudioClip openScreenSound, showItemSound;

    private UIWidget tapToOpen;
    /// <summary>
    /// Kept so OpenMysteryBox can abort the prompt animations; their onAbort handlers set these
    /// fields back to null.
    /// </summary>
    private Action tapToOpenAction1;
    private Action tapToOpenAction2;
    private UIWidget youGot;
    /// <summary>
    /// The running "you got" fade sequence, aborted before a new one starts and cleared when it
    /// finishes or is aborted.
    /// </summary>
    private Action youGotAction;

    static public char sep = Path.AltDirectorySeparatorChar;
    /// <summary>
    /// Reward prefab names are appended to this path and loaded with Resources.Load in
    /// OpenMysteryBox.
    /// </summary>
    static public string pathToRewards = "Prefabs" + sep + "itemsForMysteryBox" + sep;

    private void OnEnable()
    {
        Evt<System.Action>.Register("showMysteryBox", Show);
    }

    private void OnDisable()
    {
        // Aborting the actions on obj and model stops any intro, sway or bob animation from
        // running on a disabled screen.
        Evt<System.Action>.Unregister("showMysteryBox", Show);
        UnregisterForOpenBox();
        onHide = null;
        ActionManager.AbortTarget(obj);
        ActionManager.AbortTarget(model);
    }

    // Use this for initialization
    void Start()
    {

    }

    void RegisterForOpenBox()
    {
        // The listener is added even when content is null; only the collider and click wiring is
        // skipped.
        Evt.Register("openMysteryBox", OpenMysteryBox);
        if (content == null)
        {
            DDebug.LogWarning("MysteryBox content is null ");
            return;
        }

        // Only direct children of content that carry a Collider get enabled and wired.
        foreach (Transform t in content.transform)
        {
            Collider c = t.GetComponent<Collider>();
            if (c != null)
            {
                c.enabled = true;
                // A tap on the box sends the event this screen now waits for.
                t.gameObject.SafeComponent<UIButtonDelegate>().onClickHandler = () => Evt.Dispatch("openMysteryBox");
            }
        }
    }

    void UnregisterForOpenBox()
    {
        // With the listener removed, taps dispatch an event nothing handles until
        // RegisterForOpenBox runs again.
        Evt.Unregister("openMysteryBox", OpenMysteryBox);
        if (content == null)
        {
            DDebug.LogWarning("MysteryBox content is null ");
            return;
        }
    }

    void Show(System.Action _onHide)
    {
        onHide = _onHide;
        // Unregistered on entry so further requests are ignored while boxes are shown; End
        // registers again.
        Evt<System.Action>.Unregister("showMysteryBox", Show);
        // Each opened box comes back here through a delayed call, so the loop runs until a call
        // reads a count of zero and goes to End.
        int a = PersistentDataAccessors.AmountOfItem(mysteryBox);
        DDebug.Log("AMOUNT OF MYSTERY BOX IS " + a);

        if (a > 0 && contentPrefab != null)
        {
            AudioSource audioSource = this.gameObject.SafeComponent<AudioSource>();
            audioSource.PlayOneShot(openScreenSound);
            // obj is null only on the first pass after End; later passes reuse the existing
            // content and just restart the animation.
            if (obj == null)
            {
                content = GameObject.Instantiate(contentPrefab);
                content.transform.parent = this.transform;

                // Setting the parent keeps the world transform, so the prefab's local scale and
                // rotation are copied back to place it relative to this screen.
                content.transform.localScale = contentPrefab.transform.localScale;
                content.transform.localRotation = contentPrefab.transform.localRotation;
                content.transform.localPosition = Vector3.zero;

                // An inactive UIToDisable is left alone and no messages are paused.
                if (UIToDisable != null && UIToDisable.activeSelf)
                {
                    List<MessageOnEnable> messages = UIToDisable.GetComponentSOnSelfOrInChilds<MessageOnEnable>();

                    if (messages != null && messages.Count > 0)
                    {
                        // Without a callback, onHide only resumes the messages; otherwise it
                        // resumes them and then calls the original, captured in orgOnHide.
                        if (onHide == null)
                        {
                            onHide = () =>
                            {
                                foreach (MessageOnEnable message in messages)
                                {
                                    message.Resume();
                                }
                            };
                        }
                        else
                        {
                            System.Action orgOnHide = _onHide;
                            onHide = () =>
                            {
                                foreach (MessageOnEnable message in messages)
                                {
                                    message.Resume();
                                }
                                orgOnHide();
                            };
                        }

                        // Paused after the callback is built, so each paused message is resumed
                        // when End runs onHide.
                        foreach (MessageOnEnable message in messages)
                        {
                            message.Pause();
                        }
                    }

                    UIToDisable.SetActive(false);
                }
                obj = content.FindGameObjectWithNameInChilds("object");

                // The rays stay hidden until a box is opened.
                rays = this.gameObject.FindGameObjectWithNameInChilds("rays");
                rays.SetActive(false);
            }
            ShowOneBox();
        }
        else
        {
            End();
        }
    }

    void ShowOneBox()
    {
        // Shared by the spin, the growth and obj's rotation so all three end together, after which
        // StartFlying runs.
        float t = 1.4f;
        if (obj != null)
        {
            GameObject youGot = gameObject.FindGameObjectWithNameInChilds("you got");
            // Both labels start invisible; the prompt fades in below.
            youGot.GetComponent<UIWidget>().alpha = 0;

            GameObject tapToOpenGO = gameObject.FindGameObjectWithNameInChilds("tap to open");
            tapToOpen = tapToOpenGO.GetComponent<UIWidget>();
            tapToOpen.alpha = 0;

            NGUIHelpers.RefreshPanelForGameObject(content);

            tapToOpenAction1 = new FadeUIPanelTo(1, 2.0f);
            // Aborting resets the prompt to fully transparent at once instead of leaving it half
            // faded.
            tapToOpenAction1.onAbort = () =>
            {
                tapToOpenAction1 = null;
                tapToOpen.alpha = 0;
                NGUIHelpers.RefreshPanelForGameObject(tapToOpenGO);
            };
            tapToOpenAction1.Start(tapToOpenGO);

            GameObject go = tapToOpenGO.FindGameObjectWithNameInChilds("label - outline");
            // Blinks the outline label: 0.5 s out, 0.5 s in, a one-second cycle repeated until
            // OpenMysteryBox aborts it.
            FadeUIWidgetTo action = new FadeUIWidgetTo(0.0f, 0.5f);
            FadeUIWidgetTo action2 = new FadeUIWidgetTo(1.0f, 0.5f);
            Sequence sequence = new Sequence(action, action2);
            RepeatForever repeat = new RepeatForever(sequence);
            tapToOpenAction2 = repeat;
            tapToOpenAction2.onAbort = () =>
            {
                tapToOpenAction2 = null;
                tapToOpen.alpha = 0;
                NGUIHelpers.RefreshPanelForGameObject(tapToOpen.gameObject);
            };
            tapToOpenAction2.Start(go);


            model = obj.FindGameObjectWithNameInChilds("model");
            
            // The model's rotation is reset to identity before each spin, so its authored rotation
            // is read only while the field still holds identity.
            if (originalRotation == Quaternion.identity)
            {
                originalRotation = model.transform.localRotation;
            }

            // Puts the lever bone back to the rest pose saved on the first opening.
            if (originalBoneRotationSaved)
            {
                GameObject leverBone = model.FindGameObjectWithNameInChilds("Bone002");
                leverBone.transform.localRotation = originalBoneRotation;
            }

            // The model starts unrotated at unit scale and eases to originalRotation and scale 300
            // over 1.4 s.
            model.transform.localRotation = Quaternion.identity;
            model.transform.localScale = Vector3.one;

            ActionInterval spinIn = new RotateQuaternionSpherically(originalRotation, t, true);
            ActionInterval rotate = new EaseExponentialOut(spinIn);

            ActionInterval growIn = new ScaleTo(Vector3.one * 300, t);
            ActionInterval scale = new EaseExponentialOut(growIn);

            rotate.Start(model);
            scale.Start(model);

            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.identity;

            // obj turns -1080 degrees about Y (three full turns) with exponential ease-out, then
            // the Call starts StartFlying.
            ActionInterval r = new RotateBy(-Vector3.up * 360 * 3, t);
            ActionInterval re = new EaseExponentialOut(r);

            ActionInstant c = new Call(StartFlying);

            Sequence seq = new Sequence(re, c);
            seq.Start(obj);
        }
    }

    Quaternion originalBoneRotation = Quaternion.identity;
    Quaternion originalRotation = Quaternion.identity;
    /// <summary>
    /// Set on the first opening that finds the lever bone, so originalBoneRotation keeps that first
    /// rest pose.
    /// </summary>
    bool originalBoneRotationSaved = false;

    void StartFlying()
    {
        // Taps are accepted only once the intro has finished.
        RegisterForOpenBox();

        // Saved so HideBox can put the model back after the bobbing and the drop move it.
        modelOrgPos = model.transform.localPosition;

        float speed = 0.9f;
        // Each step rotates 5 degrees in 0.9 s: +5, +5, -5, -5 swings from 0 to 10 degrees and
        // back, a 3.6 s cycle.
        ActionInterval r = new EaseSine01Concave(new RotateBy(Vector3.up * 5, speed));
        ActionInterval r2 = new EaseSine01Convex(new RotateBy(Vector3.up * 5, speed));
        ActionInterval r3 = new EaseSine01Concave(new RotateBy(-Vector3.up * 5, speed));
        ActionInterval r4 = new EaseSine01Convex(new RotateBy(-Vector3.up * 5, speed));
        Sequence seq = new Sequence(r, r2, r3, r4);
        RepeatForever rep = new RepeatForever(seq);
        rep.Start(model);

        speed = 0.337934f;
        float distance = 6;

        // Runs alongside the sway on the same model: up 6 twice and down 6 twice, about 0.34 s
        // each, so it rises 12 units and returns in about 1.35 s.
        ActionInterval m1 = new EaseSine01Concave(new MoveLocalBy(Vector3.up * distance, speed));
        ActionInterval m2 = new EaseSine01Convex(new MoveLocalBy(Vector3.up * distance, speed));
        ActionInterval m3 = new EaseSine01Concave(new MoveLocalBy(-Vector3.up * distance, speed));
        ActionInterval m4 = new EaseSine01Convex(new MoveLocalBy(-Vector3.up * distance, speed));
        seq = new Sequence(m1, m2, m3, m4);
        rep = new RepeatForever(seq);
        rep.Start(model);
    }

    void HideBox()
    {
        AudioSource audioSource = this.gameObject.SafeComponent<AudioSource>();
        audioSource.PlayOneShot(showItemSound);

        // Aborting first stops the intro, sway and bob so they cannot fight the hide animation.
        ActionManager.AbortTarget(obj);
        ActionManager.AbortTarget(model);

        float t = 0.5f;
        // obj shrinks to zero here; ShowOneBox sets its scale back to one on the next pass.
        ActionInterval s = new ScaleTo(Vector3.zero, t);
        ActionInterval s2 = new EaseExponentialOut(s);
        Sequence seq = new Sequence(s2);
        seq.Start(obj);

        ActionInterval m = new MoveLocalBy(Vector3.down * 900, t);
        ActionInterval m2 = new EaseExponentialOut(m);
        // After dropping 900 units the model snaps back to modelOrgPos, dropping any bobbing
        // offset.
        seq = new Sequence(m2, new Call(() => { model.transform.localPosition = modelOrgPos; }));
        seq.Start(model);
    }

    void End()
    {
        // Clearing the references makes the next Show rebuild the content through the obj null
        // check.
        Destroy(content);
        obj = null;
        model = null;
        rays = null;
        tapToOpen = null;

        if (UIToDisable != null)
        {
            UIToDisable.SetActive(true);
        }

        if (onHide != null)
        {
            onHide();
        }

        onHide = null;

        // Unloads assets left unreferenced once the content is destroyed.
        Resources.UnloadUnusedAssets();

        // Registered last, after the callback has run.
        Evt<System.Action>.Register("showMysteryBox", Show);
    }

    /// <summary>
    /// Instance of the reward prefab, destroyed by the delayed call three seconds after opening.
    /// </summary>
    GameObject reward;
    Vector3 modelOrgPos = Vector3.zero;
    private void OpenMysteryBox()
    {
        // Stopping the listener first means a second tap during the animation cannot consume
        // another box.
        UnregisterForOpenBox();
        GameObject go = gameObject.FindGameObjectWithNameInChilds("tap to open");
        tapToOpen = go.GetComponent<UIWidget>();
        tapToOpen.alpha = 0;

        if (tapToOpenAction1 != null)
        {
            tapToOpenAction1.Abort();
        }

        if (tapToOpenAction2 != null)
        {
            tapToOpenAction2.Abort();
        }

        // If consuming fails, the box is only hidden: no reward, and no later Show call.
        if (PersistentDataAccessors.ConsumeItem(mysteryBox))
        {
            Evt.Dispatch("mysteryBoxOpen");
            int amount = 0;
            // The amount comes back through the out parameter; a null item skips granting and the
            // reward model, but the lever and rays still play.
            GearItem objReceived = mysteryBox.RandomObject(out amount);

            if (objReceived != null)
            {
                PersistentDataAccessors.AddItemFree(objReceived, amount);
                Evt<GearItem, int>.Dispatch("geItemFromMysteryBox", objReceived, amount);
                // This local obj shadows the field, so the box itself is referred to as this.obj
                // below.
                GameObject obj = Resources.Load(pathToRewards + objReceived.mysteryBoxItemName, typeof(GameObject)) as GameObject;

                if (obj != null)
                {
                    reward = GameObject.Instantiate(obj);
                    reward.transform.parent = this.transform;

                    reward.transform.localScale = obj.transform.localScale;
                    reward.transform.localRotation = obj.transform.localRotation;
                    // The reward takes the box's world position, then its local height is set to
                    // zero.
                    reward.transform.position = this.obj.transform.position;

                    Vector3 locPos = reward.transform.localPosition;
                    locPos.y = 0;
                    reward.transform.localPosition = locPos;
                }
            }

            // Without the lever bone there is a shorter path: hide the box, then after 3 s remove
            // the reward and call Show again.
            GameObject leverBone = model.FindGameObjectWithNameInChilds("Bone002");
            
            if (leverBone == null)
            {
                HideBox();
                Delayed.Call(3.0f, () =>
                {
                    if (reward != null)
                    {
                        Destroy(reward);
                        reward = null;
                    }
                    Show(onHide);
                }, null);
            }
            else
            {
                if (!originalBoneRotationSaved)
                {
                    originalBoneRotationSaved = true;
                    originalBoneRotation = leverBone.transform.localRotation;
                }

                // The lever swings to +40 and then +80 degrees about local X, 0.2 s each; HideBox
                // starts at 0.22 s, just after the first swing.
                ActionInterval leverSwing40 = new EaseSine01Concave(new RotateLocalTo(originalBoneRotation.eulerAngles + Vector3.right * 40, 0.2f));
                ActionInterval leverSwing80 = new EaseSine01Convex(new RotateLocalTo(originalBoneRotation.eulerAngles + Vector3.right * 80, 0.2f));
                Sequence leverAction01 = new Sequence(leverSwing40, leverSwing80);
                leverAction01.Start(leverBone);
                Delayed.Call(0.22f, () => { HideBox(); }, this.obj);

                // Rewards without a UIPanel triple in scale, move to local z -300 and make one
                // turn over 2 s; panel rewards grow from zero to unit scale over 1 s.
                if(reward != null && reward.GetComponent<UIPanel>() == null)
                {
                    ActionInterval action1 = new ScaleBy(Vector3.one * 3, 0.4f);
                    action1.Start(reward);

                    Vector3 pos = reward.transform.localPosition;
                    pos.z = -300.0f;
                    ActionInterval action2 = new MoveLocalTo(pos, 0.4f);
                    action2.Start(reward);


                    ActionInterval action3 = new EaseExponentialOut(new RotateBy(Vector3.up * 360 * 1, 2.0f));
                    action3.Start(reward);
                }
                else if (reward != null)
                {
                    reward.transform.localScale = Vector3.zero;
                    ActionInterval action01 = new ScaleTo(Vector3.one, 1.0f);
                    ActionInterval action02 = new EaseExponentialOut(action01);
                    action02.Start(reward);
                }



                // The rays fade from 0 to 0.3 alpha in 0.3 s while turning 90 degrees over 3 s.
                rays.SetActive(true);
                UIWidget rawWidget = rays.GetComponent<UIWidget>();
                rawWidget.alpha = 0;
                ActionInterval fade = new FadeUIPanelTo(0.3f, 0.3f);
                fade.Start(rays);

                ActionInterval rotate = new RotateBy(Vector3.forward * 90, 3.0f);
                rotate.Start(rays);

                // After 3 s the rays and reward go away, and Show either starts the next box or
                // ends the screen.
                Delayed.Call(3.0f, () =>
                {
                    rays.SetActive(false);
                    if (reward != null)
                    {
                        Destroy(reward);
                        reward = null;
                    }
                    Show(onHide);
                }, null);


                if (objReceived != null && amount > 0)
                {
                    GameObject el = gameObject.FindGameObjectWithNameInChilds("you got");
                    // The item is added through its string form; for example, amount 5 gives "you
                    // got 5 # " followed by that string.
                    el.GetComponent<UIText>().text = "you got " + amount + " # " + objReceived;
                    youGot = el.GetComponent<UIWidget>();
                    youGot.alpha = 0;

                    if (youGotAction != null)
                    {
                        youGotAction.Abort();
                    }

                    // Fades in over 0.2 s, holds 1.6 s and fades out over 0.2 s, finishing at 2.0
                    // s, before the 3 s restart.
                    ActionInterval show = new FadeUIPanelTo(1, 0.2f);
                    DelayTime delay = new DelayTime(1.6f);

                    ActionInterval hide = new FadeUIPanelTo(0, 0.2f);
                    Sequence seq = new Sequence(show, delay, hide, new Call(() => { youGotAction = null; }));

                    seq.onAbort = () =>
                    {
                        youGotAction = null;
                    };

                    youGotAction = seq;
                    youGotAction.Start(el);
                }
            }
        }
        else
        {
            HideBox();
        }
    }
}
