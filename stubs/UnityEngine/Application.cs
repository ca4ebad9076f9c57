// Stands in for Unity's engine (UnityEngine): application, time, input, saved settings and the log, for a headless host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		LinuxPlayer, Android, IPhonePlayer
	}

	public static class Application
	{
		public static bool runInBackground;

		public static RuntimePlatform platform
		{
			get
			{
				// Always LinuxPlayer in this stub; Unity reports the platform the game actually
				// runs on.
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static string loadedLevelName
		{
			get
			{
				return Host.level;
			}
		}

		public static void LoadLevel(string name)
		{
			Host.pendingLevel = name;
		}

		public static void Quit()
		{
			Host.QuitCalled = true;
		}
	}

	public static class Handheld
	{
		public static void Vibrate()
		{
		}
	}

	public enum KeyCode
	{
		Escape
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key)
		{
			return Host.keys.Contains(key);
		}
	}

	public static class Time
	{
		internal static float time;
		internal static float realtimeSinceStartup;
		internal static float unscaledDeltaTime;

		public static float deltaTime;
		public static float timeScale = 1;
		public static float timeSinceLevelLoad;
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory for this run, unlike Unity, which saves them between runs.
		/// </summary>
		static Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key)
		{
			return values.ContainsKey(key) ? (int)values[key] : 0;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}

		public static string GetString(string key)
		{
			return values.ContainsKey(key) ? (string)values[key] : "";
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
		}

		public static void DeleteAll()
		{
			values.Clear();
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}
}
