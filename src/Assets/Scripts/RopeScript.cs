/*
 * Lets the player drag a hanging menu element up and down with finger gestures to pick a track
 * theme. Start records the resting local position and a lower end position at a fixed y, and
 * subscribes the handlers to the static FingerGestures events, which OnDestroy removes. A finger
 * down on this object, its planet or its level panel starts the move and sets the theme from the
 * object's name. Dragging sets the target to the finger's height, and the drag direction decides
 * whether lifting the finger sends the element to the bottom or back to its start. Update
 * smooth-damps toward the target only while MainMenuHUD.allowTrackSelection is set.
 */
using UnityEngine;

public class RopeScript : MonoBehaviour 
{
	Vector3 initialPosition;
	Vector3 finalPosition;
	Ray ray;
	RaycastHit rayHit;
	public Camera nguiCamera;
	bool moveToDestination;
	public bool beginMove;

	Vector3 target;
	Vector3 finalPos;
	/// <summary>
	/// Up and drag events are ignored until OnFingerDown replaces this starting value with the
	/// pressing finger's index.
	/// </summary>
	private int currentFingerIndex = 10;
	bool moveDown;
	Vector3 currentVel = new Vector3(0,1,0);
	float smoothTime = 0.1f;

	GameObject planet;
	GameObject levelPanel;


	void Start()
	{
		initialPosition = transform.localPosition;
		// Same x and z as the start, with a fixed lower y; Update uses it as the lower clamp
		// bound.
		finalPosition = new Vector3(initialPosition.x,-536.6376f,initialPosition.z);

		FingerGestures.OnFingerDragMove += FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd += FingerGestures_OnFingerDragEnd;
		FingerGestures.OnFingerDown += FingerGestures_OnFingerDown;
		FingerGestures.OnFingerUp += FingerGestures_OnFingerUp;

		finalPos = finalPosition;

		// The first child of LevelPanel, together with the planet and this object, is what a press
		// must hit.
		levelPanel = transform.FindChild("LevelPanel").transform.GetChild(0).gameObject;


		planet = transform.FindChild("Planet").gameObject;

	}

	void FingerGestures_OnFingerUp (int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		// The element goes to whichever end the last drag direction chose.
		if(fingerIndex == currentFingerIndex)	
		{
			if(beginMove)
			{
				if(moveDown)
				{
					finalPos = finalPosition;
					target = finalPos;
				}

				else
				{
					finalPos = initialPosition;
					target = finalPos;
				}
			}
		}
	}

	void FingerGestures_OnFingerDown (int fingerIndex, Vector2 fingerPos)
	{
		// The ray is kept so OnFingerDragEnd can recast it without a finger position of its own.
		ray = nguiCamera.ScreenPointToRay(fingerPos);
		if(Physics.Raycast(ray,out rayHit))
		{
			if(rayHit.collider.gameObject.Equals(this.gameObject) || rayHit.collider.gameObject.Equals(planet) || rayHit.collider.gameObject.Equals(levelPanel))
			{
				if(MainMenuHUD.allowTrackSelection)
				{
					if(!beginMove)
					{
						currentFingerIndex = fingerIndex;
						DecideTheme();
						beginMove = true;
						// The hit point is converted into the parent's local space to match
						// transform.localPosition, which Update moves.
						target = transform.parent.transform.InverseTransformPoint(rayHit.point);
					}
					else
					{
						// A second press while already moving sends the element to the bottom.
						target = finalPosition;
					}
				}
			}
			else
			{
				// Pressing anything else stops Update from moving the element, leaving it where it
				// is.
				beginMove = false;
			}

		}
	}

	void FingerGestures_OnFingerDragEnd (int fingerIndex, Vector2 fingerPos)
	{
		if(fingerIndex == currentFingerIndex)	
		{
			// This reuses the ray from the last press or drag move, not the position where the
			// drag ended.
			if(Physics.Raycast(ray,out rayHit))
			{
				if(rayHit.collider.gameObject.Equals(this.gameObject))
				{
					if(MainMenuHUD.allowTrackSelection)
					{
						if(beginMove)
						{
							if(moveDown)
							{
								finalPos = finalPosition;
								target = finalPos;
							}

							else
							{
								finalPos = initialPosition;
								target = finalPos;
							}
						}
					}
				}
			}
			
		}
	}

	void DecideTheme()
	{
		if(transform.name.Equals("Jungle"))
		{
			GameAI.themeMode = GameAI.ThemeMode.JungleMode;
		}
		else if(transform.name.Equals("Snow"))
		{
			GameAI.themeMode = GameAI.ThemeMode.SnowMode;
		}
		
		else if(transform.name.Equals("Desert"))
		{
			GameAI.themeMode = GameAI.ThemeMode.DesertMode;
		}
	}

	void FingerGestures_OnFingerDragMove (int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if(fingerIndex == currentFingerIndex)
		{	
			ray = nguiCamera.ScreenPointToRay(fingerPos);
			if(Physics.Raycast(ray,out rayHit))
			{
				if(MainMenuHUD.allowTrackSelection)
				{
					if(beginMove)
					{
						target = transform.parent.transform.InverseTransformPoint(rayHit.point);

						// A vertical delta above 1 selects the start position and below -1 the
						// bottom one; smaller movements keep the previous choice.
						if(delta.y > 1)
						{
							finalPos = initialPosition;
							moveDown = false;
						}
						else if(delta.y < -1)
						{
							finalPos = finalPosition;
							moveDown = true;
						}
					}
				}
			}
		}
	}


	void Update()
	{
		if(MainMenuHUD.allowTrackSelection)
		{
			if(beginMove)
			{
				transform.localPosition = Vector3.SmoothDamp(transform.localPosition,new Vector3(transform.localPosition.x,target.y,transform.localPosition.z),ref currentVel,smoothTime);
				// Keeps y between the bottom and start heights even if the finger goes past either
				// end.
				transform.localPosition = new Vector3(transform.localPosition.x,Mathf.Clamp(transform.localPosition.y,finalPosition.y,initialPosition.y),transform.localPosition.z);

				// The integer casts truncate, so y values of 12.9 and 12.2 both give 12 and count
				// as back at the start, which ends the move.
				if((int)transform.localPosition.y == (int)initialPosition.y)
				{
					beginMove = false;
				}
			}
		}

	}

	/// <summary>
	/// The events are static, so the handlers are removed to stop calls into this destroyed object.
	/// </summary>
	void OnDestroy()
	{
		FingerGestures.OnFingerDragMove -= FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd -= FingerGestures_OnFingerDragEnd;
		FingerGestures.OnFingerDown -= FingerGestures_OnFingerDown;
		FingerGestures.OnFingerUp -= FingerGestures_OnFingerUp;
	}
}
