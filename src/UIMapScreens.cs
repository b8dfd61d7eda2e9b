/*
 * Identifiers of map UI screens and tabs, from mission selection through shops to result screens.
 */
using UnityEngine;

public enum UIMapScreens
{
    missionsSetSelection,
    missionBriefing,
	assaultRifleTab,
	eaglesShop,
	eagles,
    coins,
    packs,
    resultScreenSuccess,
    resultScreenFail,
    mainScreen,
    survivalBriefing,
    upgradeBackToMap,
    upgradeBackToOverview,
    overview,
    harborIn
}
