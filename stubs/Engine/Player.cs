// Engine stand-in (Unity is not here): scripts' lifecycle, coroutines, time, and the player's statics.
// Application.RunFrame is the host's part: one frame of simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public class MonoBehaviour : Component
	{
		bool mEnabled = true;
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				bool disabling = mEnabled && !value;
				mEnabled = value;
				if (disabling)
					Send("OnDisable");
			}
		}

		// Runs the routine to its first yield now; the frame loop resumes it.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(routine);
			if (!routine.MoveNext())
				coroutine.done = true;
			else
				coroutines.Add(coroutine);
			return coroutine;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.done = true;
		}

		// Unity's messages: found by name, private ones too, and skipped where the script has none.
		internal void Send(string methodName, params object[] args)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
				method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
		}

		internal override void OnDestroyed()
		{
			base.OnDestroyed();
			Send("OnDestroy");
		}
	}

	public sealed class Coroutine
	{
		readonly IEnumerator routine;
		internal bool done;

		internal Coroutine(IEnumerator routine)
		{
			this.routine = routine;
		}

		// Moves on once what it yielded is over: null waits a frame. False when it has finished.
		internal bool Resume()
		{
			if (!done && IsOver(routine.Current) && !routine.MoveNext())
				done = true;
			return !done;
		}

		static bool IsOver(object wait)
		{
			WaitForSeconds seconds = wait as WaitForSeconds;
			if (seconds != null)
				return Time.unscaledTime >= seconds.until;
			WWW www = wait as WWW;
			if (www != null)
				return www.isDone;
			return true;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float until;

		public WaitForSeconds(float seconds)
		{
			until = Time.unscaledTime + seconds;
		}
	}

	// Simulated seconds: only Application.RunFrame moves them on.
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
	}

	public static class Application
	{
		// As on a device; the host may set them.
		public static bool isEditor = false;
		public static bool isPlaying = true;
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "persistentData");

		// One frame: time moves on, then each active script gets Start (once), FixedUpdate and Update, then its coroutines resume.
		public static void RunFrame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.unscaledTime += deltaTime;
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component component in go.components)
				{
					if (component is MonoBehaviour)
						behaviours.Add((MonoBehaviour)component);
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour.enabled && !behaviour.started && !behaviour.destroyed)
				{
					behaviour.started = true;
					behaviour.Send("Start");
				}
			}
			foreach (string message in new string[] { "FixedUpdate", "Update" })
			{
				foreach (MonoBehaviour behaviour in behaviours)
				{
					if (behaviour.enabled && behaviour.started && !behaviour.destroyed)
						behaviour.Send(message);
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				foreach (Coroutine coroutine in behaviour.coroutines.ToArray())
				{
					if (!coroutine.Resume())
						behaviour.coroutines.Remove(coroutine);
				}
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	// Kept for the process's life: Save has nothing more to write.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> prefs = new Dictionary<string, string>();

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return prefs.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			prefs[key] = value;
		}

		public static bool HasKey(string key)
		{
			return prefs.ContainsKey(key);
		}

		public static void Save()
		{
		}
	}

	public static class SystemInfo
	{
		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static string deviceModel
		{
			get { return Environment.MachineName; }
		}
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	public class SerializeField : Attribute
	{
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}
}
