// Stand-in for the Unity engine API (UnityEngine): Camera, AudioSource, AudioClip, ParticleSystem, Sprite, Canvas; they hold values, nothing is drawn or played.
using System;
using System.Linq;

namespace UnityEngine;

public enum PrimitiveType { Cube }

public class Camera : Behaviour
{
	public float fieldOfView = 60;
	public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

	// Pinhole projection along the camera's forward onto a Screen.width x Screen.height screen; z is the depth.
	public Vector3 WorldToScreenPoint(Vector3 position)
	{
		var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
		float f = Screen.height * 0.5f / MathF.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
		return new(Screen.width * 0.5f + p.x * f / p.z, Screen.height * 0.5f + p.y * f / p.z, p.z);
	}
}

public class AudioClip : Object { }

public class AudioSource : Behaviour
{
	public AudioClip clip;
	public float volume = 1, pitch = 1, spatialBlend, minDistance = 1, maxDistance = 500;
	public bool isPlaying { get; private set; }
	public void Play() => isPlaying = true;
}

public class ParticleSystem : Component
{
	public MainModule main => new();

	public struct MainModule
	{
		public float duration => 1;
	}
}

public class Sprite : Object { }

[RequireComponent(typeof(RectTransform))]
public class Canvas : Behaviour
{
	public int sortingOrder;
}
