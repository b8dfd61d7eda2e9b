/*
 * Holds the main-menu objects the tutorial refers to. On Start it registers itself in
 * TutorialManager's static slot before calling InitMachine, so the slot is already set when the
 * machine starts. OnDestroy clears the slot again.
 */
using UnityEngine;
using UnityHelpers;

public class MainMenuTutorialReferences : MonoBehaviour
{
	public GameObject startMissionRecommended;
	public GameObject backToMap;
	
	public GameObject upgradeDeliveryAccuracyButton;
	
	public GameObject upgradeAccuracy;
	public GameObject upgradeRight;
	
	public GameObject buttonMissionPlay;
	public GameObject buttonPlay;
	public GameObject buttonPlayPreArsenal;
	public GameObject survivalLabel;
	
	public GameObject buttonRefillForEagles;
	
	public GameObject arsenalBack;
	
	public GameObject buttonConfirm;
	
	public GameObject buyButton;
	
	private void Start()
	{
		TutorialManager.MainMenuTutorialReferences = this;
		MonoSingleton<TutorialManager>.instance.InitMachine();
	}
	
	private void OnDestroy()
	{
		TutorialManager.MainMenuTutorialReferences = null;
	}
}
