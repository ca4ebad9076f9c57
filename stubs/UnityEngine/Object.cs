// Stands in for Unity's engine (UnityEngine): a plain headless replacement that runs the game's scripts;
// nothing is drawn or heard.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Base for headless engine objects: a destroyed flag makes an object test false and equal
	/// null, as in Unity, and components forward name, tag and shortcut properties to their game
	/// object.
	/// </summary>
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		public static implicit operator bool(Object obj)
		{
			return !ReferenceEquals(obj, null) && !obj.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			if(!a || !b)
			{
				return !a && !b;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject clone = source.Clone(null);
			clone.name = source.name + "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			foreach(GameObject part in clone.Hierarchy())
			{
				Host.Enable(part, true);
			}
			if(original is GameObject)
			{
				return clone;
			}
			// Unity returns the clone's matching component; this stub returns the clone's
			// Transform for any component.
			return clone.transform;
		}

		public static void Destroy(Object obj)
		{
			Host.Destroy(obj);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get
			{
				return gameObject.transform;
			}
		}

		public override string name
		{
			get
			{
				return gameObject.name;
			}
			set
			{
				gameObject.name = value;
			}
		}

		public string tag
		{
			get
			{
				return gameObject.tag;
			}
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public AudioSource audio
		{
			get
			{
				return gameObject.audio;
			}
		}

		public Renderer renderer
		{
			get
			{
				return gameObject.renderer;
			}
		}

		public Animation animation
		{
			get
			{
				return gameObject.animation;
			}
		}

		public ParticleEmitter particleEmitter
		{
			get
			{
				return gameObject.particleEmitter;
			}
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken;
		internal bool started;

		public void StartCoroutine(IEnumerator routine)
		{
			Host.StartRoutine(this, routine);
		}

		public void StartCoroutine(string methodName)
		{
			Host.StartRoutine(this, Host.Call(this, methodName, null) as IEnumerator);
		}

		public void StartCoroutine(string methodName, object value)
		{
			Host.StartRoutine(this, Host.Call(this, methodName, value) as IEnumerator);
		}

		public void StopAllCoroutines()
		{
			Host.StopRoutines(routine => ReferenceEquals(routine.owner, this));
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Host.invokes.Add(new Host.Invoker { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });
		}

		public void CancelInvoke(string methodName)
		{
			Host.invokes.RemoveAll(invoker => ReferenceEquals(invoker.owner, this) && invoker.method == methodName);
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent)
		{
		}
	}
}
