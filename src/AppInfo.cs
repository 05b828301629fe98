using UnityEngine;

public class AppInfo : MonoBehaviour
{
    public static AppInfo Instance;

    // A paused game stands still: game time stops.
    public bool Pause
    {
        get
        {
            return Time.timeScale == 0f;
        }
        set
        {
            Time.timeScale = value ? 0f : 1f;
        }
    }

    void Awake()
    {
        Instance = this;
    }
}
