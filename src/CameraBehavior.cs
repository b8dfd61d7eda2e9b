public enum CameraBehavior
{
	/// <summary>
	/// NotSet is 0, so an unassigned CameraBehavior reads as NotSet.
	/// </summary>
	NotSet,
	None = NotSet, Detect = NotSet, // older names of NotSet that callers still use
    RequirementsNotMet,
    EditorMouse,
    AndroidCompass,
    AndroidGyro,
    AndroidGyroCompass,
	IOSGyro
}
