// Stand-in for the LeanTween asset-store package: moveX, scale, setDelay and cancel, tweened linearly by the engine loop's frames.
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
	internal Transform target;
	internal bool moveX;
	internal Vector3 from, to;
	internal float time, delay, passed;
	internal bool started;

	public LTDescr setDelay(float delay)
	{
		this.delay = delay;
		return this;
	}

	// Advances by dt; true when finished (or the target is gone).
	internal bool Tick(float dt)
	{
		if (!target) return true;
		if (delay > 0) { delay -= dt; return false; }
		if (!started) { started = true; from = moveX ? (Vector3)((RectTransform)target).anchoredPosition : target.localScale; }
		passed += dt;
		float k = time <= 0 ? 1 : Mathf.Clamp01(passed / time);
		var v = Vector3.Lerp(from, to, k);
		if (moveX) { var rt = (RectTransform)target; rt.anchoredPosition = new(v.x, rt.anchoredPosition.y); }
		else target.localScale = v;
		return k >= 1;
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> s_tweens = new();

	public static LTDescr moveX(RectTransform rectTrans, float to, float time) => Add(new LTDescr { target = rectTrans, moveX = true, to = new(to, 0, 0), time = time });
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) => Add(new LTDescr { target = gameObject.transform, to = to, time = time });

	public static void cancel(GameObject gameObject) => s_tweens.RemoveAll(d => d.target && d.target.gameObject == gameObject);

	static LTDescr Add(LTDescr d)
	{
		s_tweens.Add(d);
		return d;
	}

	internal static void Tick(float dt)
	{
		foreach (var d in s_tweens.ToArray()) if (d.Tick(dt)) s_tweens.Remove(d);
	}

	internal static void Clear() => s_tweens.Clear();
}
