// Engine stand-in (Unity is not here): the scene's objects as the game's scripts use them.
// Every live GameObject is kept, so that Find, SendMessage and the frame loop reach it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string mName = string.Empty;
		internal bool destroyed;

		public string name
		{
			get { return mName; }
			set { mName = value; }
		}

		public static void Destroy(Object obj)
		{
			if (obj == null || obj.destroyed)
				return;
			obj.destroyed = true;
			obj.OnDestroyed();
		}

		internal virtual void OnDestroyed()
		{
		}

		// No scene is ever unloaded here, so every object already lives until it is destroyed.
		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static implicit operator bool(Object obj)
		{
			return obj != null && !obj.destroyed;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		// A component is named after its GameObject.
		public new string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		internal override void OnDestroyed()
		{
			gameObject.components.Remove(this);
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform mParent;
		internal readonly List<Transform> children = new List<Transform>();

		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return mParent; }
			set
			{
				if (mParent != null)
					mParent.children.Remove(this);
				mParent = value;
				if (value != null)
					value.children.Add(this);
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		// The world rotation: the parents' rotations, then the local one.
		public Quaternion rotation
		{
			get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public IEnumerator GetEnumerator()
		{
			return children.GetEnumerator();
		}
	}

	// Physics is not simulated: the body turns its transform at once.
	public class Rigidbody : Component
	{
		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void MoveRotation(Quaternion rot)
		{
			rotation = rot;
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}

		public Transform transform { get; private set; }

		public bool activeSelf
		{
			get { return active; }
		}

		internal bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			active = value;
		}

		// Awake runs as the component is added, as in Unity.
		public T AddComponent<T>() where T : Component
		{
			T component = (T)Activator.CreateInstance(typeof(T), true);
			component.gameObject = this;
			components.Add(component);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null)
				behaviour.Send("Awake");
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component component in components)
			{
				T found = component as T;
				if (found != null)
					return found;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive) where T : Component
		{
			if (!active && !includeInactive)
				return;
			foreach (Component component in components)
			{
				if (component is T)
					found.Add((T)component);
			}
			foreach (Transform child in transform.children)
				child.gameObject.Collect(found, includeInactive);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in all)
			{
				if (go.name == name && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		// Calls the method of that name on each script of this object, as a plugin's or NGUI's message does.
		public void SendMessage(string methodName, object value)
		{
			foreach (Component component in components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null)
					behaviour.Send(methodName, value);
			}
		}

		internal override void OnDestroyed()
		{
			all.Remove(this);
			foreach (Transform child in transform.children.ToArray())
				Destroy(child.gameObject);
			foreach (Component component in components.ToArray())
				Destroy(component);
		}
	}
}
