/// <summary>
/// This file contains enums used to turn off/on various systems
/// via inspector checkboxes - they are then programatically
/// deactivated. If not first, they can be deactivated manually in
/// the editor (which is not recommended)
/// </summary>

public enum ActiveBuild
{
    /// <summary>
    /// All is 0, the value an unset ActiveBuild field holds.
    /// </summary>
    All,
    OnlyInEditor,
    OnlyInGame,
}

public enum ActivePlatform
{
    All,
    Android,
    iOS,
    PC
}
