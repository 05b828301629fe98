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
		_allQuestListes.Remove(_prefix);
		if (!_allQuestListes.ContainsKey(_prefix))
			_allQuestListes.Add(_prefix, this);
	}

    public static BaseQuest GetRandomQuest(string prefix = PrefStringSub1)
    {
        QuestList ql = null;
        if (_allQuestListes.TryGetValue(prefix, out ql))
        {
			return ql.Questes[UnityEngine.Random.Range(0, ql.Questes.Length)];
		}
        return null;
    }

	public static QuestList GetQuestList(string prefix = PrefStringSub1)
	{
		QuestList ql = null;
		if (_allQuestListes.TryGetValue(prefix, out ql))
		{
			return ql;
		}
		return null;
	}

	public void QuestCompleted(bool result)
	{
		GTAQuestSystem.inst.QuestCompletedInter (result, false);
	}

}
