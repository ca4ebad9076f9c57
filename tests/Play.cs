// Drives the game through the start's scenes as a player and the host do: frames, touches and button messages.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests share static state and one scene, so parallel runs are off; time moves in fixed 1/30
/// second frames, about 30 per waited second.
/// </summary>
static class Play
{
	public const float FrameTime = 1 / 30f;

	static Play()
	{
		// Scenes must be registered before the first Load; the static constructor runs before any
		// member is used.
		Scenes.Register();
	}

	public static void Menu()
	{
		Load("MainScene");
	}

	public static GameAI Game(GameAI.GamePlayModes mode, GameAI.ThemeMode theme = GameAI.ThemeMode.JungleMode)
	{
		// Mode and theme are static and must be set before the scene loads.
		GameAI.gameMode = mode;
		GameAI.themeMode = theme;
		Load("GameScene");
		return GameObject.Find("AIManager").GetComponent<GameAI>();
	}

	static void Load(string level)
	{
		// Clears what an earlier test may leave: a held finger, a changed time scale and the quit
		// flag.
		FingerGestures.Release(new Vector2(0, 0));
		Time.timeScale = 1;
		Host.QuitCalled = false;
		Host.Load(level);
	}

	public static void Wait(float seconds)
	{
		for(float waited = 0; waited < seconds; waited += FrameTime)
		{
			Host.Frame(FrameTime);
		}
	}

	public static bool Until(Func<bool> condition, float seconds)
	{
		// The condition is checked before each frame and once more on return, so a lambda
		// assigning a captured variable leaves the latest match there.
		for(float waited = 0; waited < seconds && !condition(); waited += FrameTime)
		{
			Host.Frame(FrameTime);
		}
		return condition();
	}

	public static void Send(string target, string message)
	{
		// One frame passes so the message's effects show.
		GameObject.Find(target).SendMessage(message);
		Host.Frame(FrameTime);
	}

	public static List<T> Spawned<T>() where T : Component
	{
		List<T> found = new List<T>();
		// Every item of the "MyPools" pool is checked; those without the component are skipped.
		foreach(Transform spawned in PoolManager.Pools["MyPools"])
		{
			if(spawned.GetComponent<T>())
			{
				found.Add(spawned.GetComponent<T>());
			}
		}
		return found;
	}

	// The first train that runs, once it has left its signal.
	public static TrainMovement MovingTrain()
	{
		TrainMovement moving = null;
		// Null if no train runs within 20 seconds.
		Until(() => (moving = Spawned<TrainMovement>().Find(train => train.MoveTrain)) != null, 20);
		return moving;
	}

	// No other train's head is near, so a touch on this one meets it alone.
	public static bool Alone(TrainMovement train)
	{
		return Spawned<TrainMovement>().TrueForAll(other => other == train || Vector3.Distance(Head(other).position, Head(train).position) > 2);
	}

	public static Transform Head(TrainMovement train)
	{
		return train.transform.Find("1Head");
	}

	public static Vector2 Screen(Transform target)
	{
		Vector3 point = Camera.main.WorldToScreenPoint(target.position);
		return new Vector2(point.x, point.y);
	}

	public static void Tap(Transform target)
	{
		// Press and release in one frame make a tap.
		FingerGestures.Press(Screen(target));
		FingerGestures.Release(Screen(target));
		Host.Frame(FrameTime);
	}

	// Presses at a point and moves the finger over the others, a frame each.
	public static void Drag(Vector2 from, params Vector2[] path)
	{
		FingerGestures.Press(from);
		Host.Frame(FrameTime);
		foreach(Vector2 point in path)
		{
			FingerGestures.Move(point);
			Host.Frame(FrameTime);
		}
	}

	public static void Release(Vector2 at)
	{
		FingerGestures.Release(at);
		Host.Frame(FrameTime);
	}
}
