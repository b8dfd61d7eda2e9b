/*
 * Shows daily challenge energy as a row of icons plus a refill countdown, and polls
 * DailyChallengeController every frame. Start clones the full, empty and caution template icons
 * until each container holds one per max energy unit. UpdateEnergyLabel redraws the icons only
 * when the energy value changes and animates the slot that was just spent. UpdateTimer writes the
 * wait as mm:ss into energyCounter, which is the only element shown once energy reaches zero. The
 * buy button and OnClick open the buy popup.
 */
using Galnovia.AnimEngine;
using UnityEngine;
using UnityHelpers;

public class EnergyPanel : MonoBehaviour {
    public UIText energyLabel;
    public UIText energyCounter;

    public GameObject energyFull;
    public GameObject energyEmpty;
    public GameObject energyCaution;
    public GameObject buyEnergyButton;

    private Transform fullContainer;
    private Transform emptyContainer;
    private Transform cautionContainer;

    /// <summary>
    /// Horizontal step between cloned icons; at -50 each copy sits 50 units further left than the
    /// one before.
    /// </summary>
    public float xOffset = -50f;

    private bool started = false;

    /// <summary>
    /// Last wait value written to the counter, so the text is rebuilt only when the value changes.
    /// </summary>
    private long previousSeconds = -1;
    private int previousEnergy = -1;
    private bool forceUpdate = false;

    #region Lifecycle Methods
    void Start() {
        if (buyEnergyButton) {
            var buyEnergyButtonComponent = buyEnergyButton.SafeComponent<UIButtonDelegate>();

            buyEnergyButtonComponent.onClickHandler = () => {
                NotEnoughEnergyPopup.Instance.ShowBuyPopup();
            };
        }

        if (energyFull && energyEmpty) {
            fullContainer = energyFull.transform.parent;
            emptyContainer = energyEmpty.transform.parent;
            cautionContainer = energyCaution.transform.parent;

            Vector3 fullEnergyOffset = energyFull.transform.localPosition;

            // Starts at 1 because the template itself fills the first slot; with max 5, four
            // clones go to x-50, x-100, x-150 and x-200 from the template. Icons of the three
            // kinds share each position and overlap.
            for (int i = 1; i < DailyChallengeController.GetMaxEnergy(); i++) {
                GameObject fullInstance =
                    NGUITools.AddChild(fullContainer.gameObject, energyFull);

                GameObject emptyInstance =
                    NGUITools.AddChild(emptyContainer.gameObject, energyEmpty);

                GameObject cautionInstance =
                    NGUITools.AddChild(cautionContainer.gameObject, energyCaution);

                fullEnergyOffset.x += xOffset;

                fullInstance.transform.localPosition = fullEnergyOffset;
                emptyInstance.transform.localPosition = fullEnergyOffset;
                cautionInstance.transform.localPosition = fullEnergyOffset;
            }
        }

        started = true;
    }

    void OnEnable() {
        // int.MinValue never equals a real energy value, so the next frame redraws. It also can't
        // count as a drop, since nothing is lower, so re-enabling plays no spend animation.
        previousEnergy = int.MinValue;
    }

    void Update() {
        // The controller is ticked before it is read, so the timer and icons use this frame's
        // values.
        DailyChallengeController.Update();

        UpdateTimer();
        UpdateEnergyLabel();
    }
    #endregion

    #region Energy Methods
    private void UpdateEnergyLabel() {
        if (energyLabel != null) {
            energyLabel.text = DailyChallengeController.GetCurrentEnergy() + " / " + DailyChallengeController.GetMaxEnergy();
        }

        if (energyFull && energyEmpty) {
            int currentEnergy = DailyChallengeController.GetCurrentEnergy();
            int maxEnergy = DailyChallengeController.GetMaxEnergy();

            // A lower value than last drawn means energy was spent, which triggers the spend
            // animation below.
            bool active = currentEnergy < previousEnergy;
            
            if (currentEnergy == previousEnergy && !forceUpdate)
                return;

            forceUpdate = false;
            previousEnergy = currentEnergy;

            if (currentEnergy > 0) {
                energyCounter.gameObject.SetActive(false);
                fullContainer.gameObject.SetActive(true);
                cautionContainer.gameObject.SetActive(true);
                emptyContainer.gameObject.SetActive(true);

                for (int i = 0; i < maxEnergy; i++) {
                    // Filled slots are the last currentEnergy children; with max 5 and energy 2,
                    // children 3 and 4 are filled and 0 to 2 are empty. Above 3 energy, filled
                    // slots use full sprites, otherwise caution sprites.
                    if (maxEnergy - i <= currentEnergy) {
                        if (currentEnergy > 3) {
                            fullContainer.GetChild(i).gameObject.SetActive(true);
                            var s = fullContainer.GetChild(i).gameObject.SafeComponent<UISpriteBlink>();
                            s.SetAnimationParams(fullContainer.GetChild(i).gameObject);
                            s.OnFinished = null;
                            s.Play();
                            cautionContainer.GetChild(i).gameObject.SetActive(false);
                            emptyContainer.GetChild(i).gameObject.SetActive(false);
                        } else {
                            cautionContainer.GetChild(i).gameObject.SetActive(true);
                            var s = cautionContainer.GetChild(i).gameObject.SafeComponent<UISpriteBlink>();
                            s.SetAnimationParams(cautionContainer.GetChild(i).gameObject);
                            s.OnFinished = null;
                            s.Play();
                            fullContainer.GetChild(i).gameObject.SetActive(false);
                            emptyContainer.GetChild(i).gameObject.SetActive(false);
                        }
                    } else {
                        fullContainer.GetChild(i).gameObject.SetActive(false);
                        cautionContainer.GetChild(i).gameObject.SetActive(false);
                        emptyContainer.GetChild(i).gameObject.SetActive(true);
                    }
                }

                if (active) {
                    // This is the child just left of the filled run, the slot emptied by the last
                    // spend; with max 5 and energy 2 it is child 2. Only this one slot is animated
                    // even if more energy was lost at once.
                    int zeroBasedEnergy = maxEnergy - currentEnergy - 1;

                    float t = .2f;

                    // Picks the sprite set by the energy after the spend, so going from 4 to 3
                    // animates a caution icon.
                    if (currentEnergy > 3) {
                        var fc = fullContainer.GetChild(zeroBasedEnergy).gameObject.SafeComponent<UISpriteFade>();
                        fc.SetAnimationParams(t / 2f, fullContainer.GetChild(zeroBasedEnergy).gameObject);
                        fc.Play();

                        // The emptied slot is shown again while the fade (0.1 s) and impact (0.2
                        // s) play, and OnFinished then swaps it to the empty icon and resets its
                        // colour.
                        fullContainer.GetChild(zeroBasedEnergy).gameObject.SetActive(true);

                        var p = fullContainer.GetChild(zeroBasedEnergy).gameObject.SafeComponent<UIImpactAnim>();
                        p.SetAnimationParams(5f, t, fullContainer.GetChild(zeroBasedEnergy).gameObject);
                        p.OnFinished = () => {
                            fullContainer.GetChild(zeroBasedEnergy).gameObject.SetActive(false);
                            cautionContainer.GetChild(zeroBasedEnergy).gameObject.SetActive(false);
                            emptyContainer.GetChild(zeroBasedEnergy).gameObject.SetActive(true);
                            fc.ResetColor();
                        };
                        p.Play();
                    } else {
                        var cc = cautionContainer.GetChild(zeroBasedEnergy).gameObject.SafeComponent<UISpriteFade>();

                        cc.SetAnimationParams(t / 2f, cautionContainer.GetChild(zeroBasedEnergy).gameObject);
                        cautionContainer.GetChild(zeroBasedEnergy).gameObject.SetActive(true);
                        cc.Play();

                        var p = cautionContainer.GetChild(zeroBasedEnergy).gameObject.SafeComponent<UIImpactAnim>();

                        p.SetAnimationParams(5f, t, cautionContainer.GetChild(zeroBasedEnergy).gameObject);
                        p.OnFinished = () => {
                            fullContainer.GetChild(zeroBasedEnergy).gameObject.SetActive(false);
                            cautionContainer.GetChild(zeroBasedEnergy).gameObject.SetActive(false);
                            emptyContainer.GetChild(zeroBasedEnergy).gameObject.SetActive(true);
                            cc.ResetColor();
                        };

                        p.Play();
                    }
                }
            } else {
                // At zero energy every icon container is hidden and only the countdown is shown.
                fullContainer.gameObject.SetActive(false);
                emptyContainer.gameObject.SetActive(false);
                cautionContainer.gameObject.SetActive(false);
                energyCounter.gameObject.SetActive(true);
            }

            if (buyEnergyButton != null) {
                // The buy button is hidden only when energy is full.
                if (currentEnergy == maxEnergy)
                    buyEnergyButton.SetActive(false);
                else
                    buyEnergyButton.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Treats the wait as seconds and shows minutes and seconds only; 125 shows "02:05", and 3725
    /// also shows "02:05" because whole hours are dropped.
    /// </summary>
    private void UpdateTimer() {
        long towait = DailyChallengeController.GetTimeUntilNextEnergy();
        // With no wait left the counter reads "00:00" and previousSeconds keeps its old value.
        if (towait <= 0) {
            if (energyCounter != null) {
                energyCounter.text = "00:00";
            }

            return;
        }

        if (towait != previousSeconds) {
            previousSeconds = towait;

            long ticks = towait;

            if (ticks < 0)
                ticks = 0;

            long seconds = towait % 60;
            long minutes = (towait / 60) % 60;

            if (energyCounter != null) {
                energyCounter.text = minutes.ToString("D2") + ":" + seconds.ToString("D2");
            }
        }
    }
    #endregion

    private void OnClick() {
        // The buy popup opens only when energy is below max.
        if (DailyChallengeController.GetCurrentEnergy() < DailyChallengeController.GetMaxEnergy()) {
            NotEnoughEnergyPopup.Instance.ShowBuyPopup();
        }
    }

    private void ShowCounter() {
        energyCounter.gameObject.SetActive(true);
    }

    private void HideCounter() {
        energyCounter.gameObject.SetActive(false);
    }
}
