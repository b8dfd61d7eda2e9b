/*
 * Fires the WaveCompleted and NextWave animator triggers when the events of the same names are
 * dispatched, and deactivates itself outside survival missions. Trigger names are hashed once, in
 * Start.
 */
using UnityEngine;

public class SurvivalUiAnimations : MonoBehaviour 
{
    private Animator animator;
    private int waveCompletedAnimHash;
    private int nextWaveAnimHash;

	void Start () 
    {
        animator = GetComponent<Animator>();
        waveCompletedAnimHash = Animator.StringToHash("WaveCompleted");
        nextWaveAnimHash = Animator.StringToHash("NextWave");

        if (ChallengeBalance.instance.currentMission.missionType != MissionType.Survival)
        {
            gameObject.SetActive(false);
        }

        // The handlers are registered whatever the mission check decided, and they are removed
        // only in OnDestroy, not on disable.
        EvtBase<EvtDelegate>.Register("WaveCompleted", OnSurvivalWaveFinished);
        EvtBase<EvtDelegate>.Register("NextWave", OnSurvivalNextWave);
	}

    void OnDestroy()
    {
        EvtBase<EvtDelegate>.Unregister("WaveCompleted", OnSurvivalWaveFinished);
        EvtBase<EvtDelegate>.Unregister("NextWave", OnSurvivalNextWave);
    }	

    void OnSurvivalWaveFinished()
    {
        animator.SetTrigger(waveCompletedAnimHash);
    }

    void OnSurvivalNextWave()
    {
        animator.SetTrigger(nextWaveAnimHash);
    }
	
}
