/// <summary>
/// Four priority names, numbered zero (TOOL) through three (GUI).
/// </summary>
public enum TouchPriority
{
    TOOL,
    CAMERA,
    CAMERA_ROTATION,
    GUI
}
