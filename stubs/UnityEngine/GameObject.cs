// Stands in for Unity's engine (UnityEngine): game objects, their components and their messages; headless.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool prefab;
		bool active = true;

		public Transform transform;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Host.objects.Add(this);
		}

		public GameObject gameObject
		{
			get
			{
				return this;
			}
		}

		public bool activeSelf
		{
			get
			{
				return active;
			}
		}

		public bool activeInHierarchy
		{
			get
			{
				return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if(active == value)
			{
				return;
			}
			active = value;
			if(!value)
			{
				Host.StopRoutines(routine => !routine.owner.gameObject.activeInHierarchy);
			}
			else if(activeInHierarchy)
			{
				foreach(GameObject part in Hierarchy())
				{
					if(part.activeInHierarchy)
					{
						Host.Enable(part, false);
					}
				}
			}
		}

		public T GetComponent<T>() where T : Component
		{
			foreach(Component component in components)
			{
				if(component is T)
				{
					return (T)component;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if(behaviour != null && activeInHierarchy)
			{
				Host.Enable(behaviour);
			}
			return component;
		}

		public AudioSource audio
		{
			get
			{
				return GetComponent<AudioSource>();
			}
		}

		public Renderer renderer
		{
			get
			{
				return GetComponent<Renderer>();
			}
		}

		public Animation animation
		{
			get
			{
				return GetComponent<Animation>();
			}
		}

		public ParticleEmitter particleEmitter
		{
			get
			{
				return GetComponent<ParticleEmitter>();
			}
		}

		public static GameObject Find(string name)
		{
			foreach(GameObject go in Host.objects)
			{
				if(go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that no object carries gives an empty array in this stub; Unity throws for a
			// tag that is not defined in its tag list.
			return Host.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}

		public void SendMessage(string methodName)
		{
			if(activeInHierarchy)
			{
				Host.Send(this, methodName, null);
			}
		}

		public void BroadcastMessage(string methodName)
		{
			foreach(GameObject part in Hierarchy())
			{
				part.SendMessage(methodName);
			}
		}

		internal List<GameObject> Hierarchy()
		{
			List<GameObject> parts = new List<GameObject> { this };
			foreach(Transform child in transform.children)
			{
				parts.AddRange(child.gameObject.Hierarchy());
			}
			return parts;
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject clone = new GameObject(name);
			clone.tag = tag;
			clone.active = active;
			clone.transform.SetParent(parent);
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localRotation = transform.localRotation;
			foreach(Component component in components)
			{
				if(component is Transform)
				{
					continue;
				}
				// Public fields are copied as they are, so a field that points into the original's
				// hierarchy still points there. Unity's Instantiate redirects such references to
				// the copy's parts and also copies serialized private fields, which this stub
				// skips.
				Component copy = (Component)Activator.CreateInstance(component.GetType());
				foreach(FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					if(field.DeclaringType != typeof(Component))
					{
						field.SetValue(copy, field.GetValue(component));
					}
				}
				copy.gameObject = clone;
				clone.components.Add(copy);
			}
			foreach(Transform child in transform.children)
			{
				child.gameObject.Clone(clone.transform);
			}
			return clone;
		}
	}
}
