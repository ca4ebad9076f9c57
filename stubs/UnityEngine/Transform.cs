// Stands in for Unity's engine (UnityEngine): the transform hierarchy, without scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// SetParent and the parent setter keep child lists and world pose in step; unlike Unity,
	/// eulerAngles can only be set and localRotation is not public.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;

		public Vector3 position
		{
			get
			{
				return parentTransform == null ? localPosition : parentTransform.rotation * localPosition + parentTransform.position;
			}
			set
			{
				localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
			}
		}

		public Quaternion rotation
		{
			get
			{
				return parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
			}
			set
			{
				localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
			}
		}

		public Vector3 eulerAngles
		{
			set
			{
				rotation = Quaternion.Euler(value.x, value.y, value.z);
			}
		}

		public Transform parent
		{
			get
			{
				return parentTransform;
			}
			set
			{
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				SetParent(value);
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		internal void SetParent(Transform value)
		{
			if(parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = value;
			if(value != null)
			{
				value.children.Add(this);
			}
		}

		public int childCount
		{
			get
			{
				return children.Count;
			}
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform Find(string path)
		{
			Transform found = this;
			foreach(string part in path.Split('/'))
			{
				found = found.children.Find(child => child.name == part);
				if(found == null)
				{
					return null;
				}
			}
			return found;
		}

		public Transform FindChild(string path)
		{
			return Find(path);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			return Quaternion.Inverse(rotation) * (point - position);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}
}
