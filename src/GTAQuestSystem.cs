/*
 * Holds the most recently awoken instance and relays a quest's result to any OnQuestCompleted
 * subscribers.
 */
using System;
using UnityEngine;

public class GTAQuestSystem : MonoBehaviour
{
    public static GTAQuestSystem inst;

    public static event Action<bool> OnQuestCompleted;

    void Awake()
    {
        inst = this;
    }

    public void QuestCompletedInter(bool result, bool fromQuest)
    {
        if (OnQuestCompleted != null)
            OnQuestCompleted(result);
    }
}
