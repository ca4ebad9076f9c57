/*
 * The score lives in a static field, so one score is shared by the whole program.
 */
using UnityEngine;

public class ScoreManagement : MonoBehaviour 
{
	static int score;

	public static int Score
	{
		get
		{
			return score;
		}

		set
		{
			score = value;
		}
	}

	public static void AddScore(int amount)
	{
		score += amount;
	}
}
