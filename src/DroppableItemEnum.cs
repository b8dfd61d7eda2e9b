/*
 * Items that can drop, grouped as weapons, boosts and collectibles; explicit values do not follow
 * declaration order, e.g. minigun is 13.
 */
using UnityEngine;

public enum DroppableItemEnum
{
	AK_47 = 0,
	M16 = 1,
	SPAS_12 = 2,
	M249 = 3,
	MK11 = 4,
	HK_MP5 = 5,
	minigun = 13,

	bullet_time = 6,
	medikit = 7,
	awesome_ammo = 9,	
	die_hard = 10,
	mega_clip = 11,
	coin_vacuum = 20,
	mystery_box = 21,
	clip = 18,
	score_booster = 19,

	star = 12,
	letter = 14,
	coin = 16,
	medal = 17,
	coin_bag = 22,
	kevlar = 15
}
