/*
 * Plays tutorial boards for each mode by tweening each board down into view, holding it, and
 * tweening it back up, and records completion in PlayerPrefs so each mode's tutorial plays once.
 * Awake stores the static instance, starts ShowTutorial unless the Tutorial key is yes, and starts
 * ShowMessage once the non-hit tutorial has been seen. Ads are stopped, or the banner destroyed,
 * before boards appear, and the gameplay ad is set afterwards only when an internet connection is
 * available. The Tutorial key becomes yes only when all three mode keys are yes.
 */
using UnityEngine;
using System.Collections;

public class TutorialScript : MonoBehaviour 
{
	public GameObject[] tutorialboards;
	static TutorialScript instance;

	/// <summary>
	/// This flag is false from the start of ShowMessage until its board has been sent back up.
	/// </summary>
	public static bool messageShowed = false;


	void Awake()
	{
		instance = this;
		if(!PlayerPrefs.GetString("Tutorial").Equals("yes"))
		{
			StartCoroutine("ShowTutorial");
		}

		if(PlayerPrefs.GetString("ClassicNonHitTut").Equals("yes"))
		{
			// ShowMessage is static, but it is started through this component, so it runs on this
			// object and stops if the object is disabled or destroyed.
			StartCoroutine(ShowMessage());
		}
	}

	public static IEnumerator ShowMessage()
	{
		// In any other mode the coroutine ends immediately and does nothing.
		if(GameAI.gameMode == GameAI.GamePlayModes.ClassicNonHITMode)
		{
			AdMobAndroid.destroyBanner();

			messageShowed = false;
			yield return new WaitForSeconds(1.5f);
			// The x position comes from board 1, not board 2, and y 145.7968 is the shown position
			// while 327 is the hidden one.
			TweenPosition.Begin(instance.tutorialboards[2],0.9f, new Vector3(instance.tutorialboards[1].transform.position.x, 145.7968f,0));
			yield return new WaitForSeconds(6);
			TweenPosition.Begin(instance.tutorialboards[2],0.9f,new Vector3(instance.tutorialboards[1].transform.position.x,327,0));
			messageShowed = true;
			if(AddIntegeration.internetConnectionAvailable)
			{
				AddIntegeration.SetAddForGamePlay();
			}
		}
	}

	/// <summary>
	/// Each branch checks its own key, so only unseen tutorials play. Every hold of 6 seconds
	/// includes the 0.9 second tween, and a 0.5 second gap separates boards. For example, the
	/// hit-mode sequence takes 1.5 + 6 + 0.5 + 6 = 14 seconds before its key is saved, and the
	/// challenge sequence takes 19 seconds.
	/// </summary>
	IEnumerator ShowTutorial()
	{
		if(GameAI.gameMode == GameAI.GamePlayModes.ClassicHITMode)
		{
			if(!PlayerPrefs.GetString("ClassicTut").Equals("yes"))
			{
				AddIntegeration.StopAdvertise();
				// WaitForSeconds counts scaled time, so the sequence stalls while Time.timeScale
				// is 0.
				yield return new WaitForSeconds(1.5f);
				TweenPosition.Begin(tutorialboards[0],0.9f, new Vector3(tutorialboards[0].transform.position.x, 145.7968f,0));
				yield return new WaitForSeconds(6);
				TweenPosition.Begin(tutorialboards[0],0.9f,new Vector3(tutorialboards[0].transform.position.x,327,0));
				yield return new WaitForSeconds(0.5f);
				TweenPosition.Begin(tutorialboards[1],0.9f, new Vector3(tutorialboards[1].transform.position.x, 145.7968f,0));
				yield return new WaitForSeconds(6);
				TweenPosition.Begin(tutorialboards[1],0.9f,new Vector3(tutorialboards[1].transform.position.x,327,0));

				// The key is saved as the last board starts rising, not after it finishes.
				PlayerPrefs.SetString("ClassicTut","yes");
				if(AddIntegeration.internetConnectionAvailable)
				{
					AddIntegeration.SetAddForGamePlay();
				}
			}
		}

		if(GameAI.gameMode == GameAI.GamePlayModes.ClassicNonHITMode)
		{
			if(!PlayerPrefs.GetString("ClassicNonHitTut").Equals("yes"))
			{
				AddIntegeration.StopAdvertise();
				TweenPosition.Begin(tutorialboards[0],0.9f, new Vector3(tutorialboards[0].transform.position.x, 145.7968f,0));
				yield return new WaitForSeconds(6);
				TweenPosition.Begin(tutorialboards[0],0.9f,new Vector3(tutorialboards[0].transform.position.x,327,0));
				yield return new WaitForSeconds(0.5f);
				// The non-hit mode shows board 0 and then board 2, taking the x position for board
				// 2 from board 1.
				TweenPosition.Begin(tutorialboards[2],0.9f, new Vector3(tutorialboards[1].transform.position.x, 145.7968f,0));
				yield return new WaitForSeconds(6);
				TweenPosition.Begin(tutorialboards[2],0.9f,new Vector3(tutorialboards[1].transform.position.x,327,0));

				PlayerPrefs.SetString("ClassicNonHitTut","yes");
				if(AddIntegeration.internetConnectionAvailable)
				{
					AddIntegeration.SetAddForGamePlay();
				}
			}
		}


		// Challenge mode shows three boards in turn: boards 0, 1 and 3.
		if(GameAI.gameMode == GameAI.GamePlayModes.ChallengeMode)
		{
			if(!PlayerPrefs.GetString("ChallengeTut").Equals("yes"))
			{
				AddIntegeration.StopAdvertise();
				TweenPosition.Begin(tutorialboards[0],0.9f, new Vector3(tutorialboards[0].transform.position.x, 145.7968f,0));
				yield return new WaitForSeconds(6);
				TweenPosition.Begin(tutorialboards[0],0.9f,new Vector3(tutorialboards[0].transform.position.x,327,0));
				yield return new WaitForSeconds(0.5f);
				TweenPosition.Begin(tutorialboards[1],0.9f, new Vector3(tutorialboards[1].transform.position.x, 145.7968f,0));
				yield return new WaitForSeconds(6);
				TweenPosition.Begin(tutorialboards[1],0.9f,new Vector3(tutorialboards[1].transform.position.x,327,0));
				yield return new WaitForSeconds(0.5f);
				TweenPosition.Begin(tutorialboards[3],0.9f, new Vector3(tutorialboards[3].transform.position.x, 145.7968f,0));
				yield return new WaitForSeconds(6);
				TweenPosition.Begin(tutorialboards[3],0.9f,new Vector3(tutorialboards[3].transform.position.x,327,0));

				PlayerPrefs.SetString("ChallengeTut","yes");
				if(AddIntegeration.internetConnectionAvailable)
				{
					AddIntegeration.SetAddForGamePlay();
				}
			}
		}

		// This check runs after whichever branch ran, so the combined flag turns on in the session
		// that finishes the last of the three mode tutorials.
		if(PlayerPrefs.GetString("ClassicTut").Equals("yes") && PlayerPrefs.GetString("ClassicNonHitTut").Equals("yes") && PlayerPrefs.GetString("ChallengeTut").Equals("yes"))
		{
			PlayerPrefs.SetString("Tutorial","yes");
		}
	}
}
