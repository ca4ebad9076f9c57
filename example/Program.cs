// The start: plays the host's part that Unity plays for the game. It loads MainScene, then reads commands from
// standard input, one a line, and runs a frame of 1/30 s after each; Debug.Log lines are printed as they come.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// One frame's length: Main runs one frame after every input line, and wait runs frames of this
	/// same size.
	/// </summary>
	const float frameTime = 1 / 30f;

	public static void Main()
	{
		Scenes.Register();
		Host.Load("MainScene");
		string line;
		// The loop ends at the end of input, or once the game has called Application.Quit, which
		// sets Host.QuitCalled.
		while(!Host.QuitCalled && (line = Console.ReadLine()) != null)
		{
			try
			{
				// A failed command is reported and skipped, but the frame below still runs, so a
				// bad or blank line still moves the game on by 1/30 s.
				Run(line);
			}
			catch(FormatException)
			{
				Console.WriteLine("bad number: " + line);
			}
			catch(IndexOutOfRangeException)
			{
				Console.WriteLine("missing a value: " + line);
			}
			Host.Frame(frameTime);
		}
		if(Host.QuitCalled)
		{
			Console.WriteLine("the game quit");
		}
	}

	static void Run(string line)
	{
		// Spaces and tabs both separate words, and empty entries are dropped. So "  tap\t100 200"
		// gives tap, 100 and 200, while a blank line gives no words and an empty command.
		string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words[0] : "";
		if(command == "down")
		{
			FingerGestures.Press(Point(words));
		}
		else if(command == "move")
		{
			FingerGestures.Move(Point(words));
		}
		else if(command == "up")
		{
			FingerGestures.Release(Point(words));
		}
		else if(command == "tap")
		{
			// The press and the release both happen before the next frame runs.
			FingerGestures.Press(Point(words));
			FingerGestures.Release(Point(words));
		}
		else if(command == "wait")
		{
			// Runs whole frames until less than half a frame is left, so the wait rounds to the
			// nearest frame. For example, wait 0.1 runs three frames (0.1, 0.067 and 0.033 left),
			// plus the one Main adds after the line.
			for(float left = Number(words[1]); left > frameTime / 2 && !Host.QuitCalled; left -= frameTime)
			{
				Host.Frame(frameTime);
			}
		}
		else if(command == "key" && words.Length == 2 && words[1] == "escape")
		{
			Host.HoldKey(KeyCode.Escape);
		}
		else if(command == "send" && words.Length >= 3)
		{
			// Every word between the command and the last one forms the name, so "send Main Camera
			// X" looks for "Main Camera" and sends X to it.
			string name = string.Join(" ", words, 1, words.Length - 2);
			// GameObject.Find skips inactive objects, so a hidden object is reported as missing.
			GameObject target = GameObject.Find(name);
			if(target)
			{
				target.SendMessage(words[words.Length - 1]);
			}
			else
			{
				Console.WriteLine("no active object named " + name);
			}
		}
		else if(command == "state")
		{
			PrintState();
		}
		else if(command != "")
		{
			Console.WriteLine("unknown command: " + line);
		}
	}

	static float Number(string word)
	{
		// Invariant culture makes "0.5" parse the same whatever the machine's locale. A word that
		// is not a number throws FormatException, which Main catches.
		return float.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	static Vector2 Point(string[] words)
	{
		// A missing x or y throws IndexOutOfRangeException, which Main catches.
		return new Vector2(Number(words[1]), Number(words[2]));
	}

	static string Screen(Transform target)
	{
		Vector3 point = Camera.main.WorldToScreenPoint(target.position);
		// Rounded to whole pixels, in invariant culture, for the state printout.
		return string.Format(CultureInfo.InvariantCulture, "({0:0}, {1:0})", point.x, point.y);
	}

	static void PrintState()
	{
		StringBuilder state = new StringBuilder();
		state.AppendFormat(CultureInfo.InvariantCulture, "level {0}\ntime scale {1}\n", Application.loadedLevelName, Time.timeScale);
		state.AppendFormat("mode {0}, theme {1}\nscore {2}\nhigh score {3}\ngame over {4}\n", GameAI.gameMode, GameAI.themeMode, ScoreManagement.Score, PlayerPrefs.GetInt("HighScore"), SpeedManager.GameOver);
		GameObject aiManager = GameObject.Find("AIManager");
		if(aiManager)
		{
			state.AppendFormat("music {0}{1}\n", aiManager.audio.clip.name, aiManager.audio.isPlaying ? ", playing" : "");
		}
		SpawnPool pool;
		// The "&& pool" test is Unity's null check on the object, so a pool whose object is gone
		// prints nothing.
		if(PoolManager.Pools.TryGetValue("MyPools", out pool) && pool)
		{
			foreach(Transform spawned in pool)
			{
				TrainMovement train = spawned.GetComponent<TrainMovement>();
				CarScript car = spawned.GetComponent<CarScript>();
				// A spawned item counts as a train when it has TrainMovement, otherwise as a car
				// when it has CarScript, and anything else is skipped. A train shows as moving
				// only with MoveTrain set and a speed above 0.
				if(train)
				{
					state.AppendFormat(CultureInfo.InvariantCulture, "train {0} at {1} on {2}, target {3}, {4}\n", train.tag, Screen(train.transform.Find("1Head")), train.CurrentTrack.name, train.TargetNumber, train.MoveTrain && train.TrainSpeed > 0 ? "moving" : "stopped");
				}
				else if(car)
				{
					state.AppendFormat(CultureInfo.InvariantCulture, "car at {0}, speed {1:0.0}\n", Screen(car.transform), car.CarMoveSpeed);
				}
			}
		}
		Console.Write(state);
	}
}
