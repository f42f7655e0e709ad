// Stand-in for the game engine (not the engine itself): objects, components, transforms and scripts,
// with only the members the game's scripts and the example host use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		internal virtual bool IsDead => destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.IsDead, bNull = b is null || b.IsDead;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public override bool Equals(object other) => other is Object o ? this == o : other is null && IsDead;

		public override int GetHashCode() => base.GetHashCode();

		/// <summary>Clones a game object with its children and component fields into the scene.</summary>
		public static Object Instantiate(Object original)
		{
			// Only game objects can be cloned here; Unity also accepts a component and returns the
			// matching component of the copy.
			var clone = ((GameObject)original).Clone(null);
			clone.name = original.name + "(Clone)";
			return clone;
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj is not null) Engine.toDestroy.Add(obj);
		}

		public static void DestroyObject(Object obj) => Destroy(obj);

		internal Object ShallowCopy() => (Object)MemberwiseClone();
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool isPrefab;

		public Transform transform { get; }

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.sceneObjects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Only a flag is set here; Unity also sends OnEnable and OnDisable to the scripts.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

		public T GetComponentInChildren<T>() where T : class => GetComponentsInChildren<T>().FirstOrDefault();

		/// <summary>Self first, then children depth first; objects that are not active are left out.</summary>
		public T[] GetComponentsInChildren<T>() where T : class => Hierarchy().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

		internal IEnumerable<GameObject> Hierarchy() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Hierarchy()));

		internal GameObject Clone(Transform parent)
		{
			var copy = new GameObject(name);
			copy.activeSelf = activeSelf;
			copy.transform.parent = parent;
			parent?.children.Add(copy.transform);
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			foreach (var component in components.Skip(1))
			{
				// Fields are copied as they are, so a field that points into the original's
				// hierarchy still points there; Unity redirects such references to the copy.
				var c = (Component)component.ShallowCopy();
				c.gameObject = copy;
				if (c is MonoBehaviour m) m.started = false;
				copy.components.Add(c);
			}
			foreach (var child in transform.children.ToList()) child.gameObject.Clone(copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		internal bool removed;

		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public override string name { get => gameObject.name; set => gameObject.name = value; }

		internal override bool IsDead => removed || gameObject.IsDead;

		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

		public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();

		public T[] GetComponentsInChildren<T>() where T : class => gameObject.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	/// <summary>Base of the scripts: the engine finds Start, Update and the messages by name.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
	}

	/// <summary>Position and scale, local to the parent; no rotation.</summary>
	public class Transform : Component
	{
		internal Transform parent;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
			set => localPosition = parent == null ? value : Vector3.Unscale(value - parent.position, parent.lossyScale);
		}

		/// <summary>Keeps the world position and scale.</summary>
		public void SetParent(Transform newParent)
		{
			Vector3 worldPosition = position, worldScale = lossyScale;
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
			position = worldPosition;
			localScale = newParent == null ? worldScale : Vector3.Unscale(worldScale, newParent.lossyScale);
		}
	}
}
