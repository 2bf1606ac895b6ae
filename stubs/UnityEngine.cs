// Stand-in for the Unity engine, which no registry serves here: a plain replacement with only
// the members the project calls, so its scripts build and run outside the editor. Engine.Frame is
// its own addition and does the engine's frame loop.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastID;

		int id = ++lastID;

		public int GetInstanceID()
		{
			return this.id;
		}
	}

	public class GameObject : Object
	{
		public Transform transform { get; private set; }
		public bool activeSelf { get; private set; }

		List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.activeSelf = true;
			this.transform = this.AddComponent<Transform>();
		}

		/// <summary>
		/// As in Unity, activating an object calls OnEnable of its behaviours and deactivating it
		/// calls OnDisable.
		/// </summary>
		public void SetActive(bool value)
		{
			if(this.activeSelf != value)
			{
				this.activeSelf = value;

				foreach(Component c in this.components.ToArray())
				{
					Engine.Call(c, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			this.components.Add(c);

			if(c is MonoBehaviour)
			{
				Engine.Behaviours.Add(c as MonoBehaviour);

				if(this.activeSelf)
				{
					Engine.Call(c, "OnEnable");
				}
			}

			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach(Component c in this.components)
			{
				if(c is T)
				{
					return c as T;
				}
			}

			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return this.gameObject.transform; }
		}

		public T GetComponent<T>() where T : Component
		{
			return this.gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;
	}

	public class MonoBehaviour : Component
	{
		/// <summary>
		/// Runs the routine at once up to its first yield; Engine.Frame resumes it.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Routine r = new Engine.Routine { Owner = this, Body = routine };
			Engine.Routines.Add(r);

			Engine.Step(r);
		}

		public void Invoke(string methodName, float time)
		{
			this.StartCoroutine(this.invokeLater(methodName, time));
		}

		IEnumerator invokeLater(string methodName, float time)
		{
			yield return new WaitForSeconds(time);

			Engine.Call(this, methodName);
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
	}

	public struct Quaternion
	{
		public static Quaternion identity = new Quaternion();
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		public static float Range(float min, float max)
		{
			return min + (float)random.NextDouble() * (max - min);
		}

		public static int Range(int min, int max)
		{
			return random.Next(min, max);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.WriteLine(message);
		}
	}

	public class WaitForSeconds
	{
		public float Seconds;

		public WaitForSeconds(float seconds)
		{
			this.Seconds = seconds;
		}
	}

	public class WaitForEndOfFrame
	{
	}

	/// <summary>
	/// The engine's frame loop: FixedUpdate then Update of every behaviour on an active object,
	/// then the coroutines (and so the Invoke calls) that are due, then those waiting for the end
	/// of the frame. Coroutines of an inactive object are stopped, as in Unity.
	/// </summary>
	public static class Engine
	{
		internal class Routine
		{
			public MonoBehaviour Owner;
			public IEnumerator Body;
			public int Frame;
			public float ResumeAt;
			public bool EndOfFrame;
		}

		internal static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static List<Routine> Routines = new List<Routine>();

		static int frameCount;

		public static void Frame(float deltaTime)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;

			foreach(string message in new[] { "FixedUpdate", "Update" })
			{
				foreach(MonoBehaviour b in Behaviours.ToArray())
				{
					if(b.gameObject.activeSelf)
					{
						Call(b, message);
					}
				}
			}

			foreach(Routine r in Routines.ToArray())
			{
				if(!r.Owner.gameObject.activeSelf)
				{
					Routines.Remove(r);
				}
				else if(!r.EndOfFrame && frameCount > r.Frame && Time.time >= r.ResumeAt)
				{
					Step(r);
				}
			}

			foreach(Routine r in Routines.ToArray())
			{
				if(r.EndOfFrame)
				{
					Step(r);
				}
			}
		}

		internal static void Step(Routine r)
		{
			if(!r.Body.MoveNext())
			{
				Routines.Remove(r);
				return;
			}

			WaitForSeconds wait = r.Body.Current as WaitForSeconds;

			r.Frame = frameCount;
			r.ResumeAt = Time.time + (wait != null ? wait.Seconds : 0);
			r.EndOfFrame = (r.Body.Current is WaitForEndOfFrame);
		}

		/// <summary>
		/// Calls a message such as Update by name, private ones too, when the component has it.
		/// </summary>
		internal static void Call(Component target, string message)
		{
			MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

			if(method != null)
			{
				method.Invoke(target, null);
			}
		}
	}
}
