/// <summary>
/// Camera control modes; None and Detect are aliases of NotSet, all value 0.
/// </summary>
public enum CameraBehavior
{
	NotSet,
	None = NotSet,
	Detect = NotSet,
    RequirementsNotMet,
    EditorMouse,
    AndroidCompass,
    AndroidGyro,
    AndroidGyroCompass,
	IOSGyro
}
