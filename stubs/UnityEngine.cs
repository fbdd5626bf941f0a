// Stand-in for UnityEngine, the API of the Unity engine, which hosts the game and is not rebuilt here.
// It renders nothing: it keeps a scene of GameObjects, runs their life cycle (Awake, Start, Update,
// coroutines, animators) and plays frames through Engine.Play, which is not part of Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Holoville.HOTween;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		// Clones a GameObject with its children and components; public fields are copied, and those
		// that point at parts of the original point at the clone's own parts.
		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be cloned in this stub. Unity also takes a Component, clones
			// its whole object and returns the matching component.
			GameObject source = (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = source.Clone(map, null);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component)
				{
					foreach (FieldInfo field in pair.Key.GetType().GetFields())
					{
						field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
					}
				}
			}
			clone.transform.position = source.transform.position;
			clone.SetActive(source.activeSelf);
			return clone;
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object obj = value as Object;
			if (obj != null && map.ContainsKey(obj))
			{
				return map[obj];
			}
			Object[] array = value as Object[];
			if (array == null)
			{
				return value;
			}
			Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
			for (int i = 0; i < array.Length; i++)
			{
				copy.SetValue(Remap(array[i], map), i);
			}
			return copy;
		}

		public static void Destroy(Object obj)
		{
			// The object leaves the scene at once, and a Component argument fails the cast.
			// Unity's Destroy also takes components and delays destruction until after the current
			// frame's updates.
			GameObject gameObject = (GameObject)obj;
			gameObject.transform.parent = null;
			gameObject.Remove();
		}

		// Only objects that are active in the scene are found, as in Unity
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return GameObject.scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		private bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			scene.Add(this);
		}

		public Transform transform { get; private set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SetActive(bool value)
		{
			active = value;
			if (activeInHierarchy)
			{
				Awaken();
			}
		}

		// Awake runs once for each component, when its object is first active in the hierarchy
		private void Awaken()
		{
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
			{
				behaviour.AwakeOnce();
			}
			foreach (Transform child in transform.children.ToList())
			{
				if (child.gameObject.active)
				{
					child.gameObject.Awaken();
				}
			}
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			if (activeInHierarchy)
			{
				Awaken();
			}
			return component;
		}

		// The clone stays inactive until Instantiate has copied the fields
		internal GameObject Clone(Dictionary<Object, Object> map, Transform parent)
		{
			GameObject clone = new GameObject(name);
			clone.active = parent != null && active;
			clone.transform.parent = parent;
			map[this] = clone;
			map[transform] = clone.transform;
			foreach (Component component in components.Where(c => !(c is Transform)))
			{
				Component copy = (Component)Activator.CreateInstance(component.GetType());
				copy.gameObject = clone;
				clone.components.Add(copy);
				map[component] = copy;
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.Clone(map, clone.transform);
			}
			return clone;
		}

		internal void Remove()
		{
			scene.Remove(this);
			foreach (Transform child in transform.children)
			{
				child.gameObject.Remove();
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		internal virtual void Tick(float deltaTime)
		{
		}
	}

	public class MonoBehaviour : Component
	{
		private bool awoken;
		private bool started;
		private MethodInfo update;
		private List<Coroutine> coroutines = new List<Coroutine>();

		public void StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { routine = routine };
			if (coroutine.Step(0))
			{
				coroutines.Add(coroutine);
			}
		}

		internal void AwakeOnce()
		{
			if (!awoken)
			{
				awoken = true;
				Call(Find("Awake"));
			}
		}

		internal override void Tick(float deltaTime)
		{
			if (!started)
			{
				started = true;
				Call(Find("Start"));
				update = Find("Update");
			}
			Call(update);
			foreach (Coroutine coroutine in coroutines.ToList())
			{
				if (!coroutine.Step(deltaTime))
				{
					coroutines.Remove(coroutine);
				}
			}
		}

		// Unity calls the message of the most derived class that declares it, private or not
		private MethodInfo Find(string message)
		{
			for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (method != null)
				{
					return method;
				}
			}
			return null;
		}

		private void Call(MethodInfo method)
		{
			if (method != null)
			{
				method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}
	}

	public sealed class Coroutine
	{
		internal IEnumerator routine;
		private float wait;

		// Runs the routine on to its next yield once its wait is over; false once it has ended
		internal bool Step(float deltaTime)
		{
			wait -= deltaTime;
			if (wait > 0)
			{
				return true;
			}
			if (!routine.MoveNext())
			{
				return false;
			}
			WaitForSeconds waitForSeconds = routine.Current as WaitForSeconds;
			wait = waitForSeconds == null ? 0 : waitForSeconds.seconds;
			return true;
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		// As in Unity, a new parent keeps the world position
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null)
				{
					value.children.Add(this);
				}
				position = world;
			}
		}

		public Vector3 position
		{
			// Only the parent's position is added here. In Unity the world position also applies
			// the parents' rotation and scale.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}
	}

	public class Animator : Component
	{
		// Every state but Default plays for this long, then the animator goes back to Default
		private const float stateLength = 0.5f;
		private string state = "Default";
		private float time;

		public void SetTrigger(string name)
		{
			// A trigger here jumps straight to the state of the same name. In Unity a trigger is a
			// parameter, and the controller's transitions decide which state plays.
			state = name;
			time = 0;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { name = state, normalizedTime = time / stateLength, length = stateLength };
		}

		internal override void Tick(float deltaTime)
		{
			time += deltaTime;
			if (state != "Default" && time >= stateLength)
			{
				state = "Default";
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime;
		public float length;

		public bool IsName(string name)
		{
			return this.name == name;
		}
	}

	public class Renderer : Component
	{
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);

		public Bounds bounds
		{
			// Unity's bounds are in world space and have a center. These have no center and use
			// only this transform's local scale, not its parents'.
			get { return new Bounds { size = new Vector3(sprite.size.x * transform.localScale.x, sprite.size.y * transform.localScale.y, 0) }; }
		}
	}

	public class Sprite : Object
	{
		public Vector3 size = new Vector3(1, 1, 0);
	}

	public struct Bounds
	{
		public Vector3 size;
	}

	public class Camera : Component
	{
		public float orthographicSize = 5;
		public float aspect = 1;

		/// <summary>
		/// Unity returns the first enabled camera tagged MainCamera, or null when there is none.
		/// This stub takes the first active camera of any tag and throws when none exists.
		/// </summary>
		public static Camera main { get { return FindObjectsOfType<Camera>()[0]; } }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public void PlayOneShot(AudioClip clip)
		{
			// No sound plays: the stub writes the clip's name to the console.
			Console.WriteLine("sound: " + clip.name);
		}
	}

	// The art is not in this project: any asset loads as a blank one of that name
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object, new()
		{
			return new T { name = path };
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color(Color32 c)
		{
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}
	}

	public static class Mathf
	{
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	// Not part of Unity's API: plays frames of a fixed length as the engine's loop would, each one
	// updating the active objects' components, then the tweens.
	public static class Engine
	{
		public const float frameTime = 0.02f;

		public static void Play(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / frameTime));
			for (int frame = 0; frame < frames; frame++)
			{
				Time.deltaTime = frameTime;
				foreach (GameObject gameObject in GameObject.scene.ToList().Where(o => o.activeInHierarchy))
				{
					foreach (Component component in gameObject.components.ToList())
					{
						component.Tick(frameTime);
					}
				}
				HOTween.Update(frameTime);
			}
		}
	}
}
