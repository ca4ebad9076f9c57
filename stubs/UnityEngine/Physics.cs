// Stands in for Unity's engine (UnityEngine): box colliders, centred on their object and axis-aligned in world
// space, a ray test and an orthographic camera.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Collision queries treat each collider the host lists as an axis-aligned box, and screen
	/// mapping uses a fixed 800 by 480 screen rather than the real window.
	/// </summary>
	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1, 1, 1);

		internal Vector3 min
		{
			get
			{
				return transform.position - size * 0.5f;
			}
		}

		internal Vector3 max
		{
			get
			{
				return transform.position + size * 0.5f;
			}
		}

		internal bool Overlaps(BoxCollider other)
		{
			Vector3 a = min, b = max, c = other.min, d = other.max;
			return a.x < d.x && c.x < b.x && a.y < d.y && c.y < b.y && a.z < d.z && c.z < b.z;
		}

		// Distance along the ray to where it enters the box, or -1 when it misses.
		internal float Enter(Ray ray)
		{
			float near = 0, far = float.MaxValue;
			float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] low = { min.x, min.y, min.z };
			float[] high = { max.x, max.y, max.z };
			for(int i = 0; i < 3; i++)
			{
				if(direction[i] == 0)
				{
					if(origin[i] < low[i] || origin[i] > high[i])
					{
						return -1;
					}
					continue;
				}
				float t1 = (low[i] - origin[i]) / direction[i];
				float t2 = (high[i] - origin[i]) / direction[i];
				near = System.Math.Max(near, System.Math.Min(t1, t2));
				far = System.Math.Min(far, System.Math.Max(t1, t2));
			}
			// A ray that starts inside the box hits at distance 0 here, whereas Unity's Raycast
			// skips such colliders.
			return near <= far ? near : -1;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		/// <summary>
		/// Unity normalizes the direction; this stub keeps its length.
		/// </summary>
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;

		public Transform transform
		{
			get
			{
				return collider.transform;
			}
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float nearest = float.MaxValue;
			foreach(BoxCollider box in Host.Colliders())
			{
				float distance = box.Enter(ray);
				if(distance >= 0 && distance < nearest)
				{
					nearest = distance;
					hitInfo.collider = box;
					hitInfo.point = ray.origin + ray.direction * distance;
				}
			}
			return hitInfo.collider != null;
		}
	}

	public class Camera : Component
	{
		internal const float screenWidth = 800;
		internal const float screenHeight = 480;

		public float orthographicSize = 5;

		public static Camera main
		{
			get
			{
				foreach(GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera camera = go.GetComponent<Camera>();
					if(camera)
					{
						return camera;
					}
				}
				return null;
			}
		}

		float WorldPerPixel
		{
			get
			{
				return 2 * orthographicSize / screenHeight;
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 offset = new Vector3(position.x - screenWidth / 2, position.y - screenHeight / 2, 0) * WorldPerPixel;
			return new Ray(transform.position + transform.rotation * offset, transform.rotation * new Vector3(0, 0, 1));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(local.x / WorldPerPixel + screenWidth / 2, local.y / WorldPerPixel + screenHeight / 2, local.z);
		}
	}
}
