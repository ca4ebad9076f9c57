// Stands in for the ObjectLabel script: keeps its GUITexture label at its target's place on the screen
// (viewport coordinates, as a GUITexture's position is).
using UnityEngine;

public class ObjectLabel : MonoBehaviour
{
	public Transform target;

	void Update()
	{
		if(target && Camera.main)
		{
			Vector3 screen = Camera.main.WorldToScreenPoint(target.position);
			transform.position = new Vector3(screen.x / Camera.screenWidth, screen.y / Camera.screenHeight, 0);
		}
	}
}
