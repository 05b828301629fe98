/*
 * Keeps one static registry of quest lists keyed by a prefix string, so quest code can fetch a
 * list or a random quest from it without holding a scene reference. Each QuestList registers
 * itself in Start, so lookups made before then return null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestList : MonoBehaviour
{
	public const string PrefStringMain = "mainQuestes_";
	public const string PrefStringSub1 = "subQuestesGroup1_";

	[SerializeField]
	private BaseQuest[] _questes;

	[SerializeField]
	private string _prefix = PrefStringSub1;

	/// <summary>
	/// Static, so entries outlive scene changes and can point to destroyed components until another
	/// list registers under the same prefix.
	/// </summary>
	private static Dictionary<string, QuestList> _allQuestListes = new Dictionary<string,QuestList>();

	public BaseQuest[] Questes
	{
		get
		{
			return _questes;
		}
	}

	private void Start()
	{
		// Removing first means the list that started most recently replaces any earlier one with
		// the same prefix, so the Add below always runs.
		_allQuestListes.Remove(_prefix);
		if (!_allQuestListes.ContainsKey(_prefix))
			_allQuestListes.Add(_prefix, this);
	}

    public static BaseQuest GetRandomQuest(string prefix = PrefStringSub1)
    {
        QuestList questList = null;
        if (_allQuestListes.TryGetValue(prefix, out questList))
        {
			// Picks uniformly from the whole array, because Random.Range with int arguments
			// excludes the upper bound; an empty array would make the index 0 invalid.
			return questList.Questes[UnityEngine.Random.Range(0, questList.Questes.Length)];
		}
        return null;
    }

	public static QuestList GetQuestList(string prefix = PrefStringSub1)
	{
		QuestList questList = null;
		if (_allQuestListes.TryGetValue(prefix, out questList))
		{
			return questList;
		}
		return null;
	}

	public void QuestCompleted(bool result)
	{
		GTAQuestSystem.inst.QuestCompletedInter (result, false);
	}

}
