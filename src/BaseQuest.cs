/*
 * Ends a quest once. The first Completed call reports the result to GTAQuestSystem and destroys
 * the quest object; later calls do nothing.
 */
using UnityEngine;

public class BaseQuest : MonoBehaviour
{
    private bool _completed;

    public void Completed(bool success)
    {
        if (_completed)
            return;
        _completed = true;
        GTAQuestSystem.inst.QuestCompletedInter(success, true);
        Destroy(gameObject);
    }
}
