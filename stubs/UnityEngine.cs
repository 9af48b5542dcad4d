// Stand-in for the Unity engine, which can't be had here: only what src/ calls and what the host's
// part needs to build a scene and run frames. AudioSource is a stand-in for the sound device (no
// sound comes out); WWW does real HTTP through HttpClient; Application.OpenURL only logs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		// No scene is ever unloaded here, so there is nothing to keep alive.
		public static void DontDestroyOnLoad(Object target)
		{
		}
	}

	public class GameObject : Object
	{
		public Transform transform = new Transform();
		List<Component> m_Components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
		}

		public Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			m_Components.Add(component);
			if (component is MonoBehaviour)
				((MonoBehaviour)component).Awaken();
			return component;
		}

		public Component GetComponent(Type type)
		{
			return m_Components.Find(type.IsInstanceOfType);
		}

		public T[] GetComponents<T>()
		{
			return m_Components.OfType<T>().ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
	}

	public class Transform
	{
		public Vector3 position;
		public Quaternion rotation;
	}

	public class MonoBehaviour : Component
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		class Waiting
		{
			public MonoBehaviour owner;
			public string method;
			public IEnumerator routine;
			public float dueTime;
			public int frame;
		}

		static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static List<Waiting> s_Waiting = new List<Waiting>();
		static int s_Frame;
		bool m_Started;

		internal void Awaken()
		{
			s_Behaviours.Add(this);
			Call("Awake");
		}

		void Call(string method)
		{
			MethodInfo info = GetType().GetMethod(method, Any, null, Type.EmptyTypes, null);
			if (info == null)
				return;
			try
			{
				info.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}

		public void Invoke(string methodName, float time)
		{
			s_Waiting.Add(new Waiting { owner = this, method = methodName, dueTime = Time.time + time });
		}

		public void StartCoroutine(IEnumerator routine)
		{
			Step(new Waiting { owner = this, routine = routine });
		}

		// Runs the coroutine up to its next yield; it waits again unless it ended or threw.
		static void Step(Waiting waiting)
		{
			s_Waiting.Remove(waiting);
			waiting.frame = s_Frame;
			try
			{
				if (!waiting.routine.MoveNext())
					return;
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				return;
			}
			WaitForSeconds seconds = waiting.routine.Current as WaitForSeconds;
			waiting.dueTime = Time.time + (seconds == null ? 0 : seconds.m_Seconds);
			s_Waiting.Add(waiting);
		}

		/// <summary>
		/// Runs one frame: each behaviour's Start before its first Update, then Update, then the due
		/// Invoke calls, then each coroutine steps. Tells whether any Invoke or coroutine still waits.
		/// </summary>
		public static bool RunFrame()
		{
			Time.Advance();
			s_Frame++;
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (!behaviour.m_Started)
				{
					behaviour.m_Started = true;
					behaviour.Call("Start");
				}
			}
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
				behaviour.Call("Update");
			foreach (Waiting waiting in s_Waiting.ToArray())
			{
				if (waiting.routine == null && waiting.dueTime <= Time.time)
				{
					s_Waiting.Remove(waiting);
					waiting.owner.Call(waiting.method);
				}
			}
			foreach (Waiting waiting in s_Waiting.ToArray())
			{
				if (waiting.routine != null && waiting.frame < s_Frame && waiting.dueTime <= Time.time)
					Step(waiting);
			}
			return s_Waiting.Count > 0;
		}
	}

	public static class Time
	{
		static Stopwatch s_Clock = Stopwatch.StartNew();
		public static float time;
		public static float deltaTime;

		internal static void Advance()
		{
			float now = (float)s_Clock.Elapsed.TotalSeconds;
			deltaTime = now - time;
			time = now;
		}
	}

	public class WaitForSeconds
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public class WaitForFixedUpdate
	{
	}

	public class AudioClip : Object
	{
		// A blank placeholder: it holds a name and no samples.
		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool mute;
		public bool isPlaying { get; private set; }

		// Starts the clip from its beginning; with no clip there is nothing to play.
		public void Play()
		{
			isPlaying = clip != null;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void Pause()
		{
			isPlaying = false;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}
	}

	public static class Mathf
	{
		public static float Abs(float f)
		{
			return Math.Abs(f);
		}
	}

	public static class Application
	{
		// Stands in for the player opening a browser.
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	public class WWW : IDisposable
	{
		static HttpClient s_Client = new HttpClient();
		CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_Done;
		string m_Text;
		string m_Error;

		public WWW(string url) : this(url, null)
		{
		}

		// With a form the fields are POSTed urlencoded, else the url is fetched with GET.
		public WWW(string url, WWWForm form)
		{
			Fetch(url, form);
		}

		async void Fetch(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = form == null ? await s_Client.GetAsync(url, m_Cancel.Token)
					: await s_Client.PostAsync(url, new FormUrlEncodedContent(form.m_Fields), m_Cancel.Token);
				m_Text = await response.Content.ReadAsStringAsync(m_Cancel.Token);
				if (!response.IsSuccessStatusCode)
					m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
			m_Done = true;
		}

		public bool isDone { get { return m_Done; } }
		public string text { get { return m_Text; } }
		public string error { get { return m_Error; } }

		// Aborts a request that is still under way.
		public void Dispose()
		{
			m_Cancel.Cancel();
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public override bool Equals(object other) { return other is Vector2 && this == (Vector2)other; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode(); }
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
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}
}
