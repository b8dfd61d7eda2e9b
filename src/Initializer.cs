/*
 * Awake calls ProvideInstance for the GetTimeStamp and TutorialManager singletons and gives
 * TutorialManager this object's tutorial mission and set. It then destroys its own GameObject, so
 * the setup runs only once.
 */
using UnityEngine;
using UnityHelpers;

public class Initializer : MonoBehaviour
{
    public ClipItem clip;
    public ChallengeMission tutorialMission;
    public ChallengeMissionSet tutorialSet;

    void Awake()
	{
		MonoSingleton<GetTimeStamp>.ProvideInstance();

		MonoSingleton<TutorialManager>.ProvideInstance();
        MonoSingleton<TutorialManager>.instance.tutorialMission = tutorialMission;
        MonoSingleton<TutorialManager>.instance.tutorialSet = tutorialSet;

	    Destroy(gameObject);
	}
}
