/*
 * Reports success or failure to the first BaseQuest found, or does nothing when there is none.
 */
using UnityEngine;

public class CompleteBaseQuest : MonoBehaviour 
{
	public void Complete(bool success )
	{
		BaseQuest quest = GameObject.FindObjectOfType<BaseQuest>();
		if( quest != null )
		{
			quest.Completed( success );
		}
	}
}
