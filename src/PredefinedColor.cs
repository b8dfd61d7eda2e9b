/*
 * Gives each of the UI's named colours a fixed RGBA value: GetColor switches on the enum and
 * returns an opaque Color32 for each listed case, converted to Color on return.
 */
using UnityEngine;

/// <summary>
/// The UI's named colours.
/// </summary>
public static class PredefinedColor
{
	public enum COLOR
	{
		GREEN,
		GREEN_TEXT,
		YELLOW,
		ORANGE,
		RED,
		STEP_INACTIVE,
		MISSION_BAR_FRGD,
		MISSION_BUTTON_LABEL,
		MISSION_BUTTON_TEXT,
		WHITE_GLOW_COLOR
	}

	public static Color GetColor(COLOR color)
	{
		switch (color)
		{
			case COLOR.GREEN:
				// Color32 channels run from 0 to 255 and become Color's 0 to 1, so 110 turns into
				// about 0.43 and 255 into 1.
				return new Color32(110, 200, 40, 255);
			case COLOR.GREEN_TEXT:
				return new Color32(150, 230, 80, 255);
			case COLOR.YELLOW:
				return new Color32(255, 210, 0, 255);
			case COLOR.ORANGE:
				return new Color32(255, 140, 0, 255);
			case COLOR.RED:
				return new Color32(220, 40, 30, 255);
			case COLOR.STEP_INACTIVE:
				return new Color32(90, 90, 90, 255);
			case COLOR.MISSION_BAR_FRGD:
				return new Color32(30, 30, 30, 255);
			case COLOR.MISSION_BUTTON_LABEL:
				return new Color32(70, 70, 70, 255);
			case COLOR.MISSION_BUTTON_TEXT:
				return new Color32(160, 160, 160, 255);
			// WHITE_GLOW_COLOR has no case of its own, so it returns opaque white, as does any
			// value cast outside the enum.
			default:
				return Color.white;
		}
	}
}
