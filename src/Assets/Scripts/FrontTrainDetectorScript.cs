/*
 * Stops this train when its detector trigger touches another train's tail while both trains move
 * the same way and both allow back collisions, in classic HIT or challenge mode, then restarts it
 * a little slower once that tail leaves. Awake caches the train, its own tail and its direct
 * children so the train's own colliders are never treated as another train. OnTriggerEnter saves
 * the speed and sets trainSpeedReduced; OnTriggerExit starts ResumeTrain only while that flag is
 * set, and OnEnable clears it.
 */
using UnityEngine;
using System.Collections;

public class FrontTrainDetectorScript : MonoBehaviour 
{
	TrainMovement train;
	bool movingLeft;
	bool trainSpeedReduced;
	float trainOldSpeed;
	GameObject myTail;
	GameObject[] blocks;
	bool allowCollision;
	int numberofChilds;



	void Awake()
	{
		// The detector sits two levels below the train object, so the TrainMovement is read from
		// its grandparent.
		train = transform.parent.transform.parent.gameObject.GetComponent<TrainMovement>();
		numberofChilds = train.transform.childCount;
		blocks = new GameObject[numberofChilds];
		movingLeft = train.MovingLeft;
		trainOldSpeed = train.TrainSpeed;
		// myTail is only found for trains tagged Train or BulletTrain; otherwise it stays null and
		// no tail is excluded by the checks below.
		if(transform.parent.transform.parent.tag.Equals("Train") || transform.parent.transform.parent.tag.Equals("BulletTrain"))
		{
			myTail = transform.parent.transform.parent.transform.FindChild("Tail").gameObject;
		}

		int i = 0;
		// Each direct child of the train is stored so a trigger from this train's own blocks can
		// be ignored.
		foreach(Transform child in train.transform)
		{
			blocks[i++] = child.gameObject;
		}
	}

	void OnEnable()
	{
		trainSpeedReduced = false;
	}

	void OnTriggerEnter(Collider other)
	{
		if(GameAI.gameMode == GameAI.GamePlayModes.ClassicHITMode || GameAI.gameMode == GameAI.GamePlayModes.ChallengeMode)
		{
			if(other.tag.Equals("Train") || other.tag.Equals("BulletTrain"))
			{
				if(other.name.Equals("Tail") && !other.gameObject.Equals(myTail))
				{
					// allowCollision ends true only when the other collider matches none of this
					// train's blocks; a match sets it false and stops the loop.
					foreach(GameObject block in blocks)
					{
						if(!other.gameObject.Equals(block))
						{
							allowCollision = true;
						}
						else
						{
							allowCollision = false;
							break;
						}
					}

					if(allowCollision)
					{
						movingLeft = train.MovingLeft;

						// This check covers both trains moving left and the next covers both
						// moving right; the saved speed is what ResumeTrain restores from.
						if(movingLeft && other.transform.parent.GetComponent<TrainMovement>().MovingLeft && train.AllowBackCollision && other.transform.parent.GetComponent<TrainMovement>().AllowBackCollision)
						{
							trainOldSpeed = train.TrainSpeed;
							trainSpeedReduced = true;
							train.TrainSpeed = 0;
							train.PauseTrain();
						}
						if(!movingLeft && !other.transform.parent.GetComponent<TrainMovement>().MovingLeft && train.AllowBackCollision && other.transform.parent.GetComponent<TrainMovement>().AllowBackCollision)
						{
							trainOldSpeed = train.TrainSpeed;
							trainSpeedReduced = true;
							train.TrainSpeed = 0;
							train.PauseTrain();
						}
					}
				}
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(trainSpeedReduced)
		{
			if(other.tag.Equals("Train") || other.tag.Equals("BulletTrain"))
			{
				if(other.name.Equals("Tail") && !other.gameObject.Equals(myTail))
				{
					StartCoroutine(ResumeTrain());
				}
			}
		}
	}

	IEnumerator ResumeTrain()
	{
		yield return new WaitForSeconds(Random.Range(0.1f,0.9f));
		// For example, a saved speed of 5 resumes at between 4.2 and 4.9 after a random wait of
		// 0.1 to 0.9 seconds.
		train.TrainSpeed = trainOldSpeed - Random.Range(0.1f,0.8f);
		train.PauseTrain();
		trainSpeedReduced = false;
	}
}
