/// <summary>
/// The UI panel states GTAUIManager can hold: no panel or mission accept.
/// </summary>
public enum UIPanelState
{
    none,
    missionAccept
}
