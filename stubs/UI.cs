// Stand-in for the Unity engine API (UnityEngine.UI, UnityEngine.Events): UI components hold their values, nothing is drawn; events call their listeners.
using System;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		UnityAction m_calls;
		public void AddListener(UnityAction call) => m_calls += call;
		public void RemoveListener(UnityAction call) => m_calls -= call;
		/// <summary>
		/// Only listeners added by AddListener run; Unity also runs persistent ones set in the
		/// Inspector.
		/// </summary>
		public void Invoke() => m_calls?.Invoke();
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		UnityAction<T0> m_calls;
		public void AddListener(UnityAction<T0> call) => m_calls += call;
		public void RemoveListener(UnityAction<T0> call) => m_calls -= call;
		public void Invoke(T0 arg0) => m_calls?.Invoke(arg0);
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : Behaviour { }

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	[RequireComponent(typeof(RectTransform))]
	public class Button : Behaviour
	{
		public UnityEvent onClick = new();
	}
}
