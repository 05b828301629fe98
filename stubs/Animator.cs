// Stand-in for the Unity engine API (UnityEngine.Animator): parameters by name or hash, a current state name, bones made on demand; no clips.
// Two plain rules stand in for the missing controller's clips and transitions: root motion (deltaPosition) is the
// character's forward x the "Forward" parameter x RunSpeed x speed x the frame's time, deltaRotation is identity;
// a state that Play starts goes back to "Grounded" after ClipLength seconds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum AnimatorUpdateMode { Normal, AnimatePhysics }
public enum AvatarIKGoal { LeftFoot, RightFoot, RightHand }
public enum HumanBodyBones { LeftFoot, RightFoot, Spine, Head, LeftHand, RightHand }

public struct AnimatorStateInfo
{
	internal string m_name;
	public float normalizedTime;
	public bool IsName(string name) => name == m_name || name.EndsWith("." + m_name);
}

public struct AnimatorClipInfo { }

public class Animator : Behaviour
{
	readonly Dictionary<int, float> m_params = new();
	const float RunSpeed = 5, ClipLength = 1;
	[NonSerialized] string m_state = "Grounded";
	[NonSerialized] float m_played;

	public float speed = 1;
	public bool applyRootMotion;
	public AnimatorUpdateMode updateMode;
	public int layerCount => 2;
	public Vector3 deltaPosition => transform.forward * (GetFloat("Forward") * RunSpeed * speed * Time.deltaTime);
	public Quaternion deltaRotation => Quaternion.identity;

	// FNV-1a: a stable hash of the name.
	public static int StringToHash(string name)
	{
		uint h = 2166136261;
		foreach (char c in name) h = (h ^ c) * 16777619;
		return (int)h;
	}

	public void SetFloat(string name, float value) => m_params[StringToHash(name)] = value;
	public void SetFloat(int id, float value) => m_params[id] = value;
	public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);
	public float GetFloat(string name) => GetFloat(StringToHash(name));
	public float GetFloat(int id) => m_params.TryGetValue(id, out var v) ? v : 0;
	public void SetBool(string name, bool value) => SetFloat(name, value ? 1 : 0);
	public void SetBool(int id, bool value) => SetFloat(id, value ? 1 : 0);
	public bool GetBool(string name) => GetFloat(name) != 0;
	public void SetTrigger(int id) => SetBool(id, true);
	public void ResetTrigger(int id) => SetBool(id, false);

	public void Play(string stateName) { m_state = stateName; m_played = Time.time; }
	string State => Time.time - m_played < ClipLength ? m_state : "Grounded";
	public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_name = layerIndex == 0 ? State : "New State" };
	public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];

	// A descendant named after the bone, or a new child of that name.
	public Transform GetBoneTransform(HumanBodyBones humanBoneId)
	{
		string n = humanBoneId.ToString();
		var b = GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == n);
		if (b is null) { b = new GameObject(n, gameObject.inScene).transform; b.SetParent(transform, false); }
		return b;
	}

	public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
	public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
}
