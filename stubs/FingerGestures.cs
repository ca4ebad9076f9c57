// Stands in for the FingerGestures plug-in: one finger's presses, moves and releases, which the host gives as
// screen points, become the plug-in's events (down, move, drag move, stationary, up, drag end, tap).
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerMoveEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);
	public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos, int tapCount);
	public delegate void FingerStationaryEventHandler(int fingerIndex, Vector2 fingerPos, float elapsedTime);
	public delegate void FingerDragMoveEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 delta);
	public delegate void FingerDragEndEventHandler(int fingerIndex, Vector2 fingerPos);

	public static event FingerDownEventHandler OnFingerDown;
	public static event FingerMoveEventHandler OnFingerMove;
	public static event FingerUpEventHandler OnFingerUp;
	public static event FingerTapEventHandler OnFingerTap;
	public static event FingerStationaryEventHandler OnFingerStationary;
	public static event FingerDragMoveEventHandler OnFingerDragMove;
	public static event FingerDragEndEventHandler OnFingerDragEnd;

	const float dragThreshold = 5;
	const float tapMaxDuration = 0.5f;

	static bool pressed;
	static bool dragging;
	static bool moved;
	static Vector2 pressPos;
	static Vector2 lastPos;
	static float pressTime;

	public static void Press(Vector2 pos)
	{
		pressed = true;
		dragging = false;
		moved = true;
		pressPos = pos;
		lastPos = pos;
		pressTime = Time.realtimeSinceStartup;
		if(OnFingerDown != null)
		{
			OnFingerDown(0, pos);
		}
	}

	public static void Move(Vector2 pos)
	{
		if(!pressed)
		{
			return;
		}
		moved = true;
		if(OnFingerMove != null)
		{
			OnFingerMove(0, pos);
		}
		if(Vector3.Distance(pos, pressPos) > dragThreshold)
		{
			dragging = true;
		}
		if(dragging && OnFingerDragMove != null)
		{
			OnFingerDragMove(0, pos, new Vector2(pos.x - lastPos.x, pos.y - lastPos.y));
		}
		lastPos = pos;
	}

	public static void Release(Vector2 pos)
	{
		if(!pressed)
		{
			return;
		}
		pressed = false;
		float timeHeldDown = Time.realtimeSinceStartup - pressTime;
		if(OnFingerUp != null)
		{
			OnFingerUp(0, pos, timeHeldDown);
		}
		if(dragging && OnFingerDragEnd != null)
		{
			OnFingerDragEnd(0, pos);
		}
		else if(!dragging && timeHeldDown < tapMaxDuration && OnFingerTap != null)
		{
			OnFingerTap(0, pos, 1);
		}
	}

	void Update()
	{
		if(pressed && !moved && OnFingerStationary != null)
		{
			OnFingerStationary(0, lastPos, Time.realtimeSinceStartup - pressTime);
		}
		moved = false;
	}
}
