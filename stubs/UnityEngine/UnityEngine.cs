// A plain stand-in for the Unity engine, not the engine itself: only the members that the game's
// scripts, the example and the tests call. There is no renderer or speaker, so what would be seen or
// heard is written as a line. EngineLoop is the stand-in's own: the host calls it to run Start() and
// the coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		/// <summary>
		/// Takes the object out of the hierarchy at once: the parent setter takes it from its parent
		/// and from the roots.
		/// </summary>
		public static void Destroy(GameObject obj)
		{
			obj.transform.parent = null;
		}

		/// <summary>
		/// Makes a new root object with a new component of each type the original has.
		/// </summary>
		public static GameObject Instantiate(GameObject original)
		{
			GameObject copy = new GameObject(original.name + "(Clone)");
			foreach (Component component in original.components)
			{
				copy.AddComponent(component.GetType());
			}

			return copy;
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			roots.Add(this);
		}

		/// <summary>
		/// Walks a "/Root/Child" path through the hierarchy; null when a step is absent.
		/// </summary>
		public static GameObject Find(string path)
		{
			string[] steps = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
			GameObject found = roots.FirstOrDefault(root => root.name == steps[0]);
			foreach (string step in steps.Skip(1))
			{
				found = found?.transform.children.Select(child => child.gameObject).FirstOrDefault(child => child.name == step);
			}

			return found;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				EngineLoop.unstarted.Add(behaviour);
			}

			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				parentTransform?.children.Remove(this);
				GameObject.roots.Remove(gameObject);
				parentTransform = value;
				value?.children.Add(this);
			}
		}
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine)
		{
			EngineLoop.coroutines.Add((EngineLoop.clock, routine));
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public override string ToString()
		{
			return string.Format("({0}, {1}, {2})", x, y, z);
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public AudioClip clip;

		public void Play()
		{
			Debug.Log("sound: " + (clip == null ? "no clip" : clip.name));
		}
	}

	public class ParticleSystem : Component
	{
		public void Play()
		{
			Debug.Log("particles at " + transform.position);
		}
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	/// <summary>
	/// The engine's loop: calls Start() on each MonoBehaviour not yet started, then runs the kept
	/// coroutines in time order, the clock jumping through each WaitForSeconds, until none is left.
	/// </summary>
	public static class EngineLoop
	{
		internal static List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
		internal static List<(float due, IEnumerator routine)> coroutines = new List<(float, IEnumerator)>();
		internal static float clock;

		public static void Run()
		{
			while (true)
			{
				while (unstarted.Count > 0)
				{
					MonoBehaviour behaviour = unstarted[0];
					unstarted.RemoveAt(0);
					behaviour.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
				}

				if (coroutines.Count == 0)
				{
					return;
				}

				(float due, IEnumerator routine) next = coroutines.OrderBy(entry => entry.due).First();
				coroutines.Remove(next);
				clock = next.due;
				if (next.routine.MoveNext())
				{
					float wait = next.routine.Current is WaitForSeconds delay ? delay.seconds : 0;
					coroutines.Add((clock + wait, next.routine));
				}
			}
		}
	}
}
