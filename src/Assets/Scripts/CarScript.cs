/*
 * Moves a pooled car along z toward a fixed end point, lets a tap on the car toggle it between
 * moving and stopped, and freezes time when a train touches it. OnSpawned picks a texture, a
 * random speed and a direction from the spawn z, and subscribes to taps. Update moves the car and
 * despawns it on arrival, and OnDespawned decrements the AI car count and unsubscribes. Other
 * scripts change the speed through CarMoveSpeed.
 */
using UnityEngine;

public class CarScript : MonoBehaviour 
{
	public Texture[] carTextures;

	public float carMoveSpeed = 4;
	
	bool moveCar = true;
	
	Renderer carRenderer;

	GameAI gameAIScript;

	Ray ray;
	RaycastHit rayHit;

	Vector3 moveDirection;
	bool moveDown;

	void Awake()
	{
		gameAIScript = GameObject.Find("AIManager").GetComponent<GameAI>();
		carRenderer = transform.FindChild("Car1").GetComponent<MeshRenderer>();
	}
	
	void OnSpawned()
	{
		// The integer Random.Range excludes its maximum, so the index is 0 to 3 and carTextures
		// needs at least four entries.
		carRenderer.material.mainTexture = carTextures[Random.Range(0,4)];
		FingerGestures.OnFingerTap += FingerGestures_OnFingerTap;
		carMoveSpeed = Random.Range(2.5f,6.5f);
		moveCar = true;
		
		// A spawn z between -5 and 10 matches neither branch and keeps the previous moveDirection.
		if(transform.position.z > 10)
		{
			moveDirection = new Vector3(transform.position.x,transform.position.y,-7.099077f);
			transform.eulerAngles = new Vector3(0,180,0);
			moveDown = true;
		}	
		
		else if(transform.position.z < -5)
		{
			moveDirection = new Vector3(transform.position.x,transform.position.y,19);
			moveDown = false;
		}
	}
	
	void FingerGestures_OnFingerTap (int fingerIndex, Vector2 fingerPos, int tapCount)
	{
		ray = Camera.main.ScreenPointToRay(fingerPos);
		if(Physics.Raycast(ray,out rayHit))
		{
			if(rayHit.transform.gameObject.Equals(gameObject))
			{
				moveCar = !moveCar;
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.tag.Equals("Train") || other.tag.Equals("BulletTrain"))
		{
			Time.timeScale = 0;
			if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Handheld.Vibrate();
			}
		}
	}
	
	void Update()
	{
		if(SpeedManager.GameOver)
		{
			moveCar = false;
		}

		if(moveCar)
			transform.position = Vector3.MoveTowards(transform.position,moveDirection,carMoveSpeed * Time.deltaTime);
		
		// MoveTowards lands exactly on the target, so exact equality is reached on arrival; a car
		// stopped by a tap never despawns.
		if(transform.position == moveDirection)
		{
			PoolManager.Pools["MyPools"].Despawn(transform);
		}
	}

	public float CarMoveSpeed
	{
		get
		{
			return carMoveSpeed;
		}

		set
		{
			carMoveSpeed = value;
		}
	}

	void OnDespawned()
	{
		gameAIScript.CarCount--;
		FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap;
	}
	
	void OnDestroy()
	{
		FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap;
	}

	public bool MoveDown
	{
		get
		{
			return moveDown;
		}

		set
		{
			moveDown = value;
		}
	}
}
