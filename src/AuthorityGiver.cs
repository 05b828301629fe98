/*
 * Raises authority by one on each successful quest completion, through a handler on the quest
 * system's static completion event.
 */
using UnityEngine;

public class AuthorityGiver : MonoBehaviour
{
    void Start()
    {
        GTAQuestSystem.OnQuestCompleted += GTAQuestSystem_OnQuestCompleted;
    }

    private void GTAQuestSystem_OnQuestCompleted(bool success)
    {
        if (success)
        {
            AuthorityController.Instance.AuthorityUp(1);
        }
    }

    void OnDestroy()
    {
        // Unsubscribing keeps the static event from calling into a destroyed component.
        GTAQuestSystem.OnQuestCompleted -= GTAQuestSystem_OnQuestCompleted;
    }
}
