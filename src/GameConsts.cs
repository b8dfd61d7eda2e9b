/*
 * Holds the string keys and integer values that the rest of the game looks up: upgrade names,
 * currency names, leaderboard IDs, achievement IDs and the numbers paired with achievements.
 * Nothing here has behavior. Every member is static, so callers read them through the class name
 * and never need an instance.
 */
using UnityEngine;

public class GameConsts
{
	/// <summary>
	/// These five are const, so their values are copied into calling code at compile time and can
	/// be used in switch case labels and attribute arguments. Changing one needs the callers to be
	/// recompiled.
	/// </summary>
	public const string UPGRADE_NAME_ACCURACY = "accuracy";
	public const string UPGRADE_NAME_DAMAGE = "damage";
	public const string UPGRADE_NAME_CLIP_CAPACITY = "clipCapacity";
	public const string UPGRADE_NAME_FIRE_RATE = "fireRate";
	public const string UPGRADE_NAME_COOLDOWN = "cooldown";
	
	/// <summary>
	/// These are static readonly, so callers read them at runtime, but they cannot appear in case
	/// labels or other spots that need a compile-time constant.
	/// </summary>
	public static readonly string UPGRADE_NAME_DROP_CHANCE = "dropChance";
	public static readonly string UPGRADE_NAME_DURATION = "duration";
	public static readonly string UPGRADE_NAME_HEALTH = "health";
	/// <summary>
	/// The value is "reload", not a form of the field name, so anything matching upgrade names as
	/// plain strings must use "reload".
	/// </summary>
	public static readonly string UPGRADE_NAME_RELOAD_TIME = "reload";
	public static readonly string UPGRADE_NAME_RESIST_HIT_COUNT = "resistHitCount";
	
	/// <summary>
	/// Each currency is referred to by these strings, so changing one changes the key that code
	/// using it looks up.
	/// </summary>
	public static readonly string SOFT_CURRENCY_NAME = "coins";
	public static readonly string HARD_CURRENCY_NAME = "eagles";

	// Leaderboards
	public static readonly string TOP_SCORES_LEADERBOARD = "YOUR_LEADERBOARD_ID_TOP_SCORES";

	/// <summary>
	/// Holds one leaderboard ID per location, in order, with three entries indexed from 0. A
	/// location number beyond three has no entry here.
	/// </summary>
	public static readonly string[] TOP_SCORES_PER_LOCATION = { "YOUR_LEADERBOARD_ID_LOCATION_1", "YOUR_LEADERBOARD_ID_LOCATION_2", "YOUR_LEADERBOARD_ID_LOCATION_3" };

	// Achievements
	public static readonly string ACHIEVEMENT_KILL_ENEMIES_1 = "YOUR_ACHIEVEMENT_ID_KILL_ENEMIES_1";
	/// <summary>
	/// Tiered achievements come as _1, _2 and _3 ID fields. Most of them pair with an
	/// ACHIVEMENT_VALUE_ field of the same base name and suffix further down. The two groups are
	/// kept apart, so adding a tier means adding to both.
	/// </summary>
	public static readonly string ACHIEVEMENT_KILL_ENEMIES_2 = "YOUR_ACHIEVEMENT_ID_KILL_ENEMIES_2";
	public static readonly string ACHIEVEMENT_KILL_ENEMIES_3 = "YOUR_ACHIEVEMENT_ID_KILL_ENEMIES_3";
	public static readonly string ACHIEVEMENT_SAVE_HOSTAGES_1 = "YOUR_ACHIEVEMENT_ID_SAVE_HOSTAGES_1";
	public static readonly string ACHIEVEMENT_SAVE_HOSTAGES_2 = "YOUR_ACHIEVEMENT_ID_SAVE_HOSTAGES_2";
	public static readonly string ACHIEVEMENT_SAVE_HOSTAGES_3 = "YOUR_ACHIEVEMENT_ID_SAVE_HOSTAGES_3";
	public static readonly string ACHIEVEMENT_KILL_HOSTAGE = "YOUR_ACHIEVEMENT_ID_KILL_HOSTAGE";
	public static readonly string ACHIEVEMENT_GET_COMBO_1 = "YOUR_ACHIEVEMENT_ID_GET_COMBO_1";
	public static readonly string ACHIEVEMENT_GET_COMBO_2 = "YOUR_ACHIEVEMENT_ID_GET_COMBO_2";
	public static readonly string ACHIEVEMENT_GET_COMBO_3 = "YOUR_ACHIEVEMENT_ID_GET_COMBO_3";
	public static readonly string ACHIEVEMENT_HEAD_SHOOT_1 = "YOUR_ACHIEVEMENT_ID_HEAD_SHOOT_1";
	public static readonly string ACHIEVEMENT_HEAD_SHOOT_2 = "YOUR_ACHIEVEMENT_ID_HEAD_SHOOT_2";
	public static readonly string ACHIEVEMENT_HEAD_SHOOT_3 = "YOUR_ACHIEVEMENT_ID_HEAD_SHOOT_3";
	public static readonly string ACHIEVEMENT_DIE_1 = "YOUR_ACHIEVEMENT_ID_DIE_1";
	public static readonly string ACHIEVEMENT_DIE_2 = "YOUR_ACHIEVEMENT_ID_DIE_2";
	public static readonly string ACHIEVEMENT_DIE_3 = "YOUR_ACHIEVEMENT_ID_DIE_3";
	public static readonly string ACHIEVEMENT_FIRST_BLOOD = "YOUR_ACHIEVEMENT_ID_FIRST_BLOOD";
	public static readonly string ACHIEVEMENT_HEALMET_SHOOT = "YOUR_ACHIEVEMENT_ID_HELMET_SHOOT";
	public static readonly string ACHIEVEMENT_KILL_ALL_BOSSES = "YOUR_ACHIEVEMENT_ID_KILL_ALL_BOSSES";
	public static readonly string ACHIEVEMENT_FINISH_ANY_WHOLE_RUN = "YOUR_ACHIEVEMENT_ID_FINISH_ANY_WHOLE_RUN";
	public static readonly string ACHIEVEMENT_FINISH_LOCATION_1 = "YOUR_ACHIEVEMENT_ID_FINISH_LOCATION_1";
	public static readonly string ACHIEVEMENT_FINISH_LOCATION_2 = "YOUR_ACHIEVEMENT_ID_FINISH_LOCATION_2";
	public static readonly string ACHIEVEMENT_FINISH_LOCATION_3 = "YOUR_ACHIEVEMENT_ID_FINISH_LOCATION_3";
	public static readonly string ACHIEVEMENT_SURVIVE_IN_SURVIVAL_MODE_1 = "YOUR_ACHIEVEMENT_ID_SURVIVE_IN_SURVIVAL_MODE_1";
	public static readonly string ACHIEVEMENT_SURVIVE_IN_SURVIVAL_MODE_2 = "YOUR_ACHIEVEMENT_ID_SURVIVE_IN_SURVIVAL_MODE_2";
	public static readonly string ACHIEVEMENT_SURVIVE_IN_SURVIVAL_MODE_3 = "YOUR_ACHIEVEMENT_ID_SURVIVE_IN_SURVIVAL_MODE_3";
	public static readonly string ACHIEVEMENT_SURVIVE_IN_INSTA_KILL_MODE_1 = "YOUR_ACHIEVEMENT_ID_SURVIVE_IN_INSTA_KILL_MODE_1";
	public static readonly string ACHIEVEMENT_SURVIVE_IN_INSTA_KILL_MODE_2 = "YOUR_ACHIEVEMENT_ID_SURVIVE_IN_INSTA_KILL_MODE_2";
	public static readonly string ACHIEVEMENT_SURVIVE_IN_INSTA_KILL_MODE_3 = "YOUR_ACHIEVEMENT_ID_SURVIVE_IN_INSTA_KILL_MODE_3";
	public static readonly string ACHIEVEMENT_USE_REVIVE_1 = "YOUR_ACHIEVEMENT_ID_USE_REVIVE_1";
	public static readonly string ACHIEVEMENT_USE_REVIVE_2 = "YOUR_ACHIEVEMENT_ID_USE_REVIVE_2";
	public static readonly string ACHIEVEMENT_USE_REVIVE_3 = "YOUR_ACHIEVEMENT_ID_USE_REVIVE_3";
	public static readonly string ACHIEVEMENT_USE_POWERUP_1 = "YOUR_ACHIEVEMENT_ID_USE_POWERUP_1";
	public static readonly string ACHIEVEMENT_USE_POWERUP_2 = "YOUR_ACHIEVEMENT_ID_USE_POWERUP_2";
	public static readonly string ACHIEVEMENT_USE_POWERUP_3 = "YOUR_ACHIEVEMENT_ID_USE_POWERUP_3";
	/// <summary>
	/// BUY_GUN through UPGRADE_WEAPON_TO_MAX have no ACHIVEMENT_VALUE_ counterpart below.
	/// </summary>
	public static readonly string ACHIEVEMENT_BUY_GUN = "YOUR_ACHIEVEMENT_ID_BUY_GUN";
	public static readonly string ACHIEVEMENT_BUY_M249 = "YOUR_ACHIEVEMENT_ID_BUY_M249";
	public static readonly string ACHIEVEMENT_UPGRADE_WEAPON = "YOUR_ACHIEVEMENT_ID_UPGRADE_WEAPON";
	public static readonly string ACHIEVEMENT_UPGRADE_WEAPON_TO_MAX = "YOUR_ACHIEVEMENT_ID_UPGRADE_WEAPON_TO_MAX";
	public static readonly string ACHIEVEMENT_USE_MEGA_CLIP = "YOUR_ACHIEVEMENT_ID_USE_MEGA_CLIP";
	public static readonly string ACHIEVEMENT_USE_DIE_HARD = "YOUR_ACHIEVEMENT_ID_USE_DIE_HARD";
	public static readonly string ACHIEVEMENT_USE_AWESOME_AMMO = "YOUR_ACHIEVEMENT_ID_USE_AWESOME_AMMO";
	public static readonly string ACHIEVEMENT_USE_MEDIKIT = "YOUR_ACHIEVEMENT_ID_USE_MEDIKIT";
	public static readonly string ACHIEVEMENT_USE_SLOW_MOTION = "YOUR_ACHIEVEMENT_ID_USE_SLOW_MOTION";
	public static readonly string ACHIEVEMENT_GET_COINS_1 = "YOUR_ACHIEVEMENT_ID_GET_COINS_1";

    // Achievement's values:
	public static readonly int ACHIVEMENT_VALUE_KILL_ENEMIES_1 = 100;
	/// <summary>
	/// Within each tier group the numbers rise from _1 to _3. For example, the kill-enemies tiers
	/// go 100, 200 and 1000, and the combo tiers go 5, 10 and 15.
	/// </summary>
	public static readonly int ACHIVEMENT_VALUE_KILL_ENEMIES_2 = 200;
	public static readonly int ACHIVEMENT_VALUE_KILL_ENEMIES_3 = 1000;
	public static readonly int ACHIVEMENT_VALUE_SAVE_HOSTAGES_1 = 10;
	public static readonly int ACHIVEMENT_VALUE_SAVE_HOSTAGES_2 = 100;
	public static readonly int ACHIVEMENT_VALUE_SAVE_HOSTAGES_3 = 500;
	public static readonly int ACHIVEMENT_VALUE_GET_COMBO_1 = 5;
	public static readonly int ACHIVEMENT_VALUE_GET_COMBO_2 = 10;
	public static readonly int ACHIVEMENT_VALUE_GET_COMBO_3 = 15;
	public static readonly int ACHIVEMENT_VALUE_HEAD_SHOOT_1 = 10;
	public static readonly int ACHIVEMENT_VALUE_HEAD_SHOOT_2 = 250;
	public static readonly int ACHIVEMENT_VALUE_HEAD_SHOOT_3 = 500;
	public static readonly int ACHIVEMENT_VALUE_DIE_1 = 10;
	public static readonly int ACHIVEMENT_VALUE_DIE_2 = 50;
	public static readonly int ACHIVEMENT_VALUE_DIE_3 = 250;
	public static readonly int ACHIVEMENT_VALUE_HELMET_SHOOT = 100;
	public static readonly int ACHIVEMENT_VALUE_SURVIVE_IN_SURVIVAL_MODE_1 = 30;
	public static readonly int ACHIVEMENT_VALUE_SURVIVE_IN_SURVIVAL_MODE_2 = 60;
	public static readonly int ACHIVEMENT_VALUE_SURVIVE_IN_SURVIVAL_MODE_3 = 180;
	/// <summary>
	/// These names leave out the SURVIVE_ that appears in their matching achievement IDs, so search
	/// for "INSTA_KILL_MODE" to find both.
	/// </summary>
	public static readonly int ACHIVEMENT_VALUE_IN_INSTA_KILL_MODE_1 = 30;
	public static readonly int ACHIVEMENT_VALUE_IN_INSTA_KILL_MODE_2 = 60;
	public static readonly int ACHIVEMENT_VALUE_IN_INSTA_KILL_MODE_3 = 180;
	public static readonly int ACHIVEMENT_VALUE_USE_REVIVE_1 = 1;
	public static readonly int ACHIVEMENT_VALUE_USE_REVIVE_2 = 10;
	public static readonly int ACHIVEMENT_VALUE_USE_REVIVE_3 = 50;
	public static readonly int ACHIVEMENT_VALUE_USE_POWERUP_1 = 1;
	public static readonly int ACHIVEMENT_VALUE_USE_POWERUP_2 = 10;
	public static readonly int ACHIVEMENT_VALUE_USE_POWERUP_3 = 50;
	public static readonly int ACHIVEMENT_VALUE_USE_MEGA_CLIP = 10;
	public static readonly int ACHIVEMENT_VALUE_USE_DIE_HARD = 10;
	public static readonly int ACHIVEMENT_VALUE_USE_AWESOME_AMMO = 10;
	public static readonly int ACHIVEMENT_VALUE_USE_MEDIKIT = 10;
	public static readonly int ACHIVEMENT_VALUE_USE_SLOW_MOTION = 10;
	/// <summary>
	/// The coin tiers grow tenfold and then a hundredfold (1000, 10000, 1000000), which all fit
	/// well within int.
	/// </summary>
	public static readonly int ACHIVEMENT_VALUE_GET_COINS_1 = 1000;
	public static readonly int ACHIVEMENT_VALUE_GET_COINS_2 = 10000;
	public static readonly int ACHIVEMENT_VALUE_GET_COINS_3 = 1000000;
}
