/*
 * Exposes the latest awoken instance, its mission-accept panel and panel state.
 */
using UnityEngine;

public class GTAUIManager : MonoBehaviour
{
    public static GTAUIManager Instance;

    public UIManageblePanel _missionAcceptWindow;
    public UIPanelState UIType;

    void Awake()
    {
        Instance = this;
    }
}
