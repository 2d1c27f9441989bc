// Stand-in for the engine's game object: name, active state, tag, layer, its components, finding by name or tag, messages.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool isAsset;
		internal Scene sceneOf;
		string tagName = "Untagged";

		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Engine.Created(this);
			Transform t = Engine.MakeComponent(typeof(Transform), this) as Transform;
			components.Add(t);
			transform = t;
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type type in components)
				AddComponent(type);
		}

		public Transform transform { get; internal set; }
		public GameObject gameObject => this;
		public Scene scene => transform.root.gameObject.sceneOf;

		public string tag
		{
			get { return tagName; }
			// Any string is kept here; Unity throws for a tag not defined in its tag manager.
			set { tagName = value ?? "Untagged"; }
		}

		public bool CompareTag(string tag) => tagName == tag;

		public bool activeSelf => activeSelfFlag;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.activeSelfFlag)
						return false;
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
				return;
			activeSelfFlag = value;
			Engine.ActivationChanged(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type) => Engine.AddComponent(this, type);

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type && !c.destroyed)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					results.Add(t);
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(transform, includeInactive, list, true);
			return list.Count > 0 ? list[0] : default(T);
		}

		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(transform, includeInactive, list, false);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			Collect(transform, includeInactive, results, false);
		}

		public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in GetComponentsInChildren<Component>(includeInactive))
				if (type.IsInstanceOfType(c))
					list.Add(c);
			return list.ToArray();
		}

		static bool Collect<T>(Transform t, bool includeInactive, List<T> list, bool firstOnly)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy)
				return false;
			foreach (Component c in t.gameObject.components)
				if (c is T x && !c.destroyed)
				{
					list.Add(x);
					if (firstOnly)
						return true;
				}
			foreach (Transform child in t.children.ToArray())
				if (Collect(child, includeInactive, list, firstOnly) && firstOnly)
					return true;
			return false;
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				// Inactive objects are searched too; Unity's GetComponentInParent without
				// includeInactive skips them.
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.SendToObject(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			bool path = name.Contains("/");
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (path ? PathMatches(go.transform, name) : go.name == name)
					return go;
			}
			return null;
		}

		static bool PathMatches(Transform t, string path)
		{
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (t == null || t.gameObject.name != parts[i])
					return false;
				t = t.parent;
			}
			return !rooted || t == null;
		}
	}
}
