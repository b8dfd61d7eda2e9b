/*
 * Asset that holds the list of challenge mission sets.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AllChallengeMissions : ScriptableObject {

	[SerializeField] public List<ChallengeMissionSet> missionSets = new List<ChallengeMissionSet>();
}
