/*
 * Backs the parent car off and stops it when its Head trigger meets a closed signal barrier or
 * another car's Tail, then restarts it once the way clears. OnTriggerEnter starts BackCar, which
 * sets speed to -0.8 for 0.8 seconds and then to 0, and raises a flag naming the blocker. Update
 * polls that blocker each frame, and when the signal opens or the car ahead moves, it stops the
 * coroutines and sets a new speed.
 */
using UnityEngine;
using System.Collections;

public class CarCollisionDetection : MonoBehaviour 
{
	CarScript carScript;
	float carOldSpeed;
	bool speedReduced;
	bool speedReducedDueToCar;
	GameObject targetBarrier;
	GameObject targetCar;

	void Awake()
	{
		carScript = transform.parent.GetComponent<CarScript>();
		carOldSpeed = carScript.CarMoveSpeed;
	}

	void OnTriggerEnter(Collider other)
	{
		if(name.Equals("Head"))
		{
			if(other.tag.Equals("Barrier"))
			{
				if(!other.GetComponent<SignalPoleScript>().SignalOpened)
				{
					targetBarrier = other.gameObject;
					StartCoroutine("BackCar",speedReduced);
					speedReduced = true;
				}
			}

			if(other.tag.Equals("Car"))
			{
				if(other.name.Equals("Tail"))
				{
					if(!other.gameObject.Equals(transform.parent.transform.FindChild("Tail").gameObject))
					{
						targetCar = other.transform.parent.gameObject;
						StartCoroutine("BackCar",speedReducedDueToCar);
						speedReducedDueToCar = true;
					}
				}
			}
		}
	}

	void Update()
	{
		if(speedReduced)
		{
			if(targetBarrier.GetComponent<SignalPoleScript>().SignalOpened)
			{
				StopAllCoroutines();
				carScript.CarMoveSpeed = Random.Range(2.5f,3.5f);
				speedReduced = false;
			}
		}

		if(speedReducedDueToCar)
		{
			if(targetCar.GetComponent<CarScript>().CarMoveSpeed > 0)
			{
				StopAllCoroutines();
				carScript.CarMoveSpeed = targetCar.GetComponent<CarScript>().CarMoveSpeed - Random.Range(0.1f,0.3f);
				// For example, if the car ahead moves at 3.0 and the random offset is 0.2, the
				// result is 2.8, which is then clamped between 0.1 and the speed read in Awake.
				carScript.CarMoveSpeed = Mathf.Clamp(carScript.CarMoveSpeed,0.1f,carOldSpeed);
				speedReducedDueToCar = false;
			}
		}
	}

	IEnumerator BackCar(bool maketrue)
	{
		carScript.CarMoveSpeed = -0.8f;
		yield return new WaitForSeconds(0.8f);
		carScript.CarMoveSpeed = 0;
		maketrue = true;
	}
}
