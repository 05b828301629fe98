/*
 * On a successful quest completion, saves a PlayerPrefs flag that enables the pills trader and
 * asks the pills controller to recheck it.
 */
using UnityEngine;

public class PillsActivator : MonoBehaviour
{
    void Start()
    {
        GTAQuestSystem.OnQuestCompleted += GTAQuestSystem_OnQuestCompleted;
    }

    private void GTAQuestSystem_OnQuestCompleted(bool success)
    {
        if (success)
        {
            PlayerPrefs.SetInt("PillsTraiderEnabled", 1);
            PillsController.Instance.CheckPillsTraider();
        }
    }

    void OnDestroy()
    {
        GTAQuestSystem.OnQuestCompleted -= GTAQuestSystem_OnQuestCompleted;
    }
}
