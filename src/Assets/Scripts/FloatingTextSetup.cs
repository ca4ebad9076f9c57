/*
 * Shows a floating score label and applies its score change. Awake stores the static instance and
 * collects every HUDSpawn-tagged object before hiding them, because tag lookup no longer finds
 * inactive objects. LaunchFloatingText activates the first object whose name matches, plays the
 * left or right animation, and adds 20 for a miss or subtracts 10 for a hit.
 */
using UnityEngine;

public class FloatingTextSetup : MonoBehaviour 
{
	GameObject[] hudSpawns;
	static FloatingTextSetup instance;

	void Awake()
	{
		instance = this;
		hudSpawns = GameObject.FindGameObjectsWithTag("HUDSpawn");
		foreach(GameObject spawn in hudSpawns)
		{
			spawn.SetActive(false);
		}
	}

	//For Miss = True , For HIT = False
	public static void LaunchFloatingText(string targetHUDText,bool rightHUD,bool miss)
	{
		// Needs Awake to have run first, or instance is null.
		foreach(GameObject child in instance.hudSpawns)
		{	
			if(child.name.Equals(targetHUDText))
			{
				child.SetActive(true);
				if(!rightHUD)
				{
					child.animation.Play("ScoreText");
				}
				else if(rightHUD)
				{
					child.animation.Play("ScoreTextRight");
				}

				if(miss)
				{
					child.GetComponent<UILabel>().text = "+20";
					child.GetComponent<UILabel>().color = Color.yellow;
					ScoreManagement.AddScore(20);
				}

				else if(!miss)
				{
					child.GetComponent<UILabel>().text = "-10";
					child.GetComponent<UILabel>().color = Color.red;
					ScoreManagement.AddScore(-10);
				}
				break;
			}
		}
	}

}
