// Stand-in for the Unity engine (namespace UnityEngine): only the members that this project calls.
// No renderer, physics or sound: values are stored and read back; vector and rotation math is System.Numerics'.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsPlayer, Android }

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

	public static class Application { public static RuntimePlatform platform; }

	/// <summary>
	/// Fixed at 1/60 s here; Unity measures each frame.
	/// </summary>
	public static class Time { public static float deltaTime = 1f / 60; }

	public static class Input
	{
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		/// <summary>
		/// An unset axis gives 0 here; Unity throws for an axis not in its input settings.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }
	}

	public static class Mathf
	{
		public static float Sign(float f) { return f >= 0 ? 1 : -1; }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Clamp(float v, float min, float max) { return Math.Clamp(v, min, max); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static implicit operator N.Vector3(Vector3 v) { return new N.Vector3(v.x, v.y, v.z); }
		public static implicit operator Vector3(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return N.Vector3.Add(a, b); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return N.Vector3.Subtract(a, b); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return N.Vector3.Lerp(a, b, Math.Clamp(t, 0, 1)); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion
	{
		public N.Quaternion q;
		public static readonly Quaternion identity = new Quaternion { q = N.Quaternion.Identity };
		const float Rad = (float)Math.PI / 180;
		public static Quaternion Euler(float x, float y, float z) { return new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(y * Rad, x * Rad, z * Rad) }; }
		public static Quaternion LookRotation(Vector3 forward, Vector3 up) { return new Quaternion { q = N.Quaternion.CreateFromRotationMatrix(N.Matrix4x4.CreateWorld(N.Vector3.Zero, -(N.Vector3)forward, up)) }; }
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return new Quaternion { q = N.Quaternion.Lerp(a.q, b.q, Math.Clamp(t, 0, 1)) }; }
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return new Quaternion { q = N.Quaternion.Slerp(a.q, b.q, Math.Clamp(t, 0, 1)) }; }
		public static Vector3 operator *(Quaternion r, Vector3 v) { return N.Vector3.Transform(v, r.q); }
	}

	public class Object
	{
		public string name;
		/// <summary>
		/// Removes the component at once and accepts only components; Unity defers destruction to
		/// the end of the frame and also destroys GameObjects.
		/// </summary>
		public static void Destroy(Object o) { Component c = (Component)o; c.gameObject.components.Remove(c); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Copies only the root's components, shallowly; Unity also clones the children.
			GameObject prefab = (GameObject)original, copy = new GameObject(prefab.name + "(Clone)") { tag = prefab.tag };
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (Component c in prefab.components) copy.Add((Component)c.MemberwiseClone());
			return copy;
		}
	}

	public class GameObject : Object
	{
		public static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public bool activeSelf = true;
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			scene.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public void SetActive(bool value) { activeSelf = value; }

		internal T Add<T>(T c) where T : Component
		{
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour) (c as MonoBehaviour).Call("Awake");
			return c;
		}

		public T AddComponent<T>() where T : Component, new() { return Add(new T()); }
		public T GetComponent<T>() { return GetComponents<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() where T : class
		{
			T found = GetComponent<T>();
			foreach (Transform child in transform)
				if (found == null) found = child.gameObject.GetComponentInChildren<T>();
			return found;
		}

		public void SendMessage(string name, object value = null)
		{
			foreach (MonoBehaviour b in GetComponents<MonoBehaviour>()) b.Call(name, value);
		}

		/// <summary>
		/// Inactive objects count here and an unknown tag gives null; Unity finds only active
		/// objects and throws for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return scene.Find(g => g.tag == tag); }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component, IEnumerable
	{
		List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity, localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return parentTransform; }
			// Only links the transforms: positions stay world values, so children do not follow a
			// moving parent as they do in Unity.
			set { parentTransform = value; value.children.Add(this); }
		}

		public IEnumerator GetEnumerator() { return children.GetEnumerator(); }
		public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }
		public Vector3 TransformPoint(float x, float y, float z) { return position + rotation * new Vector3(x, y, z); }
		public void LookAt(Transform target, Vector3 worldUp) { rotation = Quaternion.LookRotation(target.position - position, worldUp); }
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour
	{
		// The host's way in: calls the script's message by name, as the engine does.
		public void Call(string message, object value = null)
		{
			MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
		}
	}

	public class Camera : Behaviour { }
	public class Collider : Component { }

	public class WheelCollider : Collider { public float rpm, motorTorque, brakeTorque, steerAngle; }

	public class Rigidbody : Component
	{
		public Vector3 centerOfMass;
		public RigidbodyConstraints constraints;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop, isPlaying;
		/// <summary>
		/// Only sets the flag, which stays true until Stop; in Unity a non-looping clip stops by
		/// itself.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public float startDelay;
		public bool loop, isPlaying;
		public void Play() { isPlaying = true; }
	}
}
