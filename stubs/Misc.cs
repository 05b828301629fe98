// Stand-in for the Unity engine API (UnityEngine): Camera, AudioSource, AudioClip, ParticleSystem, Sprite, Canvas; they hold values, nothing is drawn or played.
using System;
using System.Linq;

namespace UnityEngine;

public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

public class Camera : Behaviour
{
	public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
	public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

	// Pinhole projection along the camera's forward onto a Screen.width x Screen.height screen; z is the depth.
	public Vector3 WorldToScreenPoint(Vector3 position)
	{
		var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
		float f = Screen.height * 0.5f / MathF.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
		return new(Screen.width * 0.5f + p.x * f / p.z, Screen.height * 0.5f + p.y * f / p.z, p.z);
	}
}

public class AudioClip : Object
{
	public float length;
}

public class AudioSource : Behaviour
{
	public AudioClip clip;
	public float volume = 1, pitch = 1, spatialBlend, minDistance = 1, maxDistance = 500;
	public bool loop;
	public bool isPlaying { get; private set; }
	public void Play() => isPlaying = true;
	public void Stop() => isPlaying = false;
	public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
}

public class ParticleSystem : Component
{
	[SerializeField] float m_Duration = 1;
	public bool isPlaying { get; private set; }
	public MainModule main => new MainModule { ps = this };
	public void Play(bool withChildren = true) => isPlaying = true;
	public void Stop(bool withChildren = true) => isPlaying = false;

	public struct MainModule
	{
		internal ParticleSystem ps;
		public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
	}
}

public class Sprite : Object { }

[RequireComponent(typeof(RectTransform))]
public class Canvas : Behaviour
{
	public int sortingOrder;
}
