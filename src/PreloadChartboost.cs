/*
 * Has no behavior: it only declares string constants, one static string and a gamestart flag that
 * defaults to true.
 */
using UnityEngine;

public class PreloadChartboost : MonoBehaviour
{
	public const string ON_START = "na_starcie";

	public const string AFTER_RUN = "po_grze";

	public static string HOME_SCREEN_EVENT = "homeScreenEvent";

	public bool gamestart = true;
}
