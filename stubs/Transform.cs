// Stand-in for the Unity engine API (UnityEngine.Transform, RectTransform): parent/child hierarchy with local and world position, rotation and scale.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Transform : Component
{
	internal Vector3 lp, ls = Vector3.one;
	internal Quaternion lr = Quaternion.identity;
	internal Transform m_parent;
	internal readonly List<Transform> kids = new();

	public Vector3 localPosition { get => lp; set => lp = value; }
	public Quaternion localRotation { get => lr; set => lr = Quaternion.Norm(value); }
	public Vector3 localScale { get => ls; set => ls = value; }
	public Vector3 position
	{
		get => m_parent is null ? lp : m_parent.TransformPoint(lp);
		set => lp = m_parent is null ? value : m_parent.InverseTransformPoint(value);
	}
	public Quaternion rotation
	{
		get => m_parent is null ? lr : m_parent.rotation * lr;
		set => lr = Quaternion.Norm(m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * Quaternion.Norm(value));
	}
	public Vector3 eulerAngles => rotation.eulerAngles;
	public Vector3 lossyScale => m_parent is null ? ls : Vector3.Scale(m_parent.lossyScale, ls);
	public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
	public Vector3 right => rotation * Vector3.right;
	public Vector3 up => rotation * Vector3.up;

	public Transform parent => m_parent;
	public Transform root => m_parent is null ? this : m_parent.root;
	public int childCount => kids.Count;
	/// <summary>
	/// Out-of-range indices throw the list's ArgumentOutOfRangeException, not Unity's own
	/// exception.
	/// </summary>
	public Transform GetChild(int index) => kids[index];
	/// <summary>
	/// Without a parent this does nothing, while Unity moves a root object last in the scene's root
	/// order.
	/// </summary>
	public void SetAsLastSibling() { if (m_parent is not null) { m_parent.kids.Remove(this); m_parent.kids.Add(this); } }

	public void SetParent(Transform p, bool worldPositionStays = true)
	{
		Vector3 wp = position, ws = lossyScale;
		Quaternion wr = rotation;
		m_parent?.kids.Remove(this);
		m_parent = p;
		p?.kids.Add(this);
		if (!worldPositionStays) return;
		position = wp;
		rotation = wr;
		ls = p is null ? ws : Div(ws, p.lossyScale);
	}

	public Transform Find(string n)
	{
		var t = this;
		foreach (var s in n.Split('/'))
			if ((t = t.kids.FirstOrDefault(k => k.name == s)) is null) return null;
		return t;
	}

	public Vector3 TransformPoint(Vector3 p)
	{
		var v = lp + lr * Vector3.Scale(ls, p);
		return m_parent is null ? v : m_parent.TransformPoint(v);
	}
	public Vector3 InverseTransformPoint(Vector3 p)
	{
		if (m_parent is not null) p = m_parent.InverseTransformPoint(p);
		return Div(Quaternion.Inverse(lr) * (p - lp), ls);
	}
	public Vector3 TransformDirection(Vector3 d) => rotation * d;
	public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
	static Vector3 Div(Vector3 a, Vector3 b) => new(a.x / b.x, a.y / b.y, a.z / b.z);

	public void LookAt(Vector3 worldPosition)
	{
		var d = worldPosition - position;
		if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
	}
	public void Rotate(float x, float y, float z) => localRotation = lr * Quaternion.Euler(x, y, z);
	public void RotateAround(Vector3 point, Vector3 axis, float angle)
	{
		var q = Quaternion.AngleAxis(angle, axis);
		position = point + q * (position - point);
		rotation = q * rotation;
	}

	internal void CopyLocal(Transform s) { lp = s.lp; lr = s.lr; ls = s.ls; }
}

public class RectTransform : Transform
{
	/// <summary>
	/// Anchors and pivot are ignored: this reads and writes local x and y, unlike Unity, which
	/// measures from the anchors.
	/// </summary>
	public Vector2 anchoredPosition { get => lp; set => lp = new(value.x, value.y, lp.z); }
}
