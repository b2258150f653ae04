using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Utilitiy class that provides methods for locating Game Objects, Transforms, and Components.
/// </summary>
public static class FindHelper
{
	/// <summary>
	/// Recursively locates the child Transform with the specified name, beginning with the provided root Transform.
	/// </summary>
	/// <param name="root">Root Transform to begin the search at.</param>
	/// <param name="childName">Name of the Transform to locate.</param>
	/// <returns>Transform that was found. Null if a Transform with the specified name cannot be located.</returns>
	public static Transform FindChild(Transform root, string childName)
	{
		// Direct children are checked first. After that the search goes depth-first into each
		// child in order, so a deep match under child 0 wins over a shallow one under child 1.
		Transform target = root.FindChild(childName);

		if (target == null)
		{
			for (int i = 0; i < root.childCount; ++i)
			{
				Transform t = root.GetChild(i);
				target = FindChild(t, childName);
				if (target != null)
				{
					break;
				}
			}
		}

		return target;
	}

	/// <summary>
	/// Recursively locates the parent Transform with the specified name, beginning with the provided Transform.
	/// </summary>
	/// <param name="root">Transform to begin the search at.</param>
	/// <param name="parentName">Name of the Transform to locate.</param>
	/// <returns>Transform that was found. Null if a Transform with the specified name cannot be located.</returns>
	public static Transform FindParent(Transform root, string parentName)
	{
		// The search starts at the parent, so root itself is never matched. A substring match is
		// enough, and an empty parentName matches the immediate parent. The result is null once
		// the top of the hierarchy is passed.
		Transform parent = root.parent;
		if (parent != null && parent.name != parentName && !parent.name.Contains(parentName))
		{
			parent = FindParent(parent, parentName);
		}
		return parent;
	}

	/// <summary>
	/// Locates the GameObject that contains the specified child Transform, beginning the search at the provided root Transform.
	/// </summary>
	/// <param name="root">Root Transform to begin the search at.</param>
	/// <param name="childName">Name of the Transform to locate.</param>
	/// <returns>GameObject whose Transform was searched for. Null if the Transform cannot be found.</returns>
	public static GameObject FindChildAsGameObject(Transform root, string childName)
	{
		Transform target = FindChild(root, childName);

		GameObject targetObject = null;
		if (target != null)
		{
			targetObject = target.gameObject;
		}

		return targetObject;
	}

	/// <summary>
	/// Gets the component of the specified type from the child Transform whose name is provided. The search begins at the provided Transform.
	/// </summary>
	/// <typeparam name="T">Type of component that the Transform should have.</typeparam>
	/// <param name="t">Transform to begin the search at.</param>
	/// <param name="childName">Name of the Transform to locate.</param>
	/// <returns>The component that was found. Null if the Transform could not be located.</returns>
	public static T FindComponentInChild<T>(Transform t, string childName)
	{
		Transform target = FindChild(t, childName);

		if (target != null)
		{
			// Also returns null when the Transform exists but lacks the component.
			return target.GetComponent<T>();
		}

		return default(T);
	}

	/// <summary>
	/// Gets the component of the specified type from the parent Transform whose name is provided. The search begins at the provided Transform.
	/// </summary>
	/// <typeparam name="T">Type of component that the Transform should have.</typeparam>
	/// <param name="t">Transform to begin the search at.</param>
	/// <param name="parentName">Name of the Transform to locate.</param>
	/// <returns>The component that was found. Null if the Transform could not be located.</returns>
	public static T FindComponentInParent<T>(Transform t, string parentName)
	{
		Transform parent = FindParent(t, parentName);

		if (parent != null)
		{
			return parent.GetComponent<T>();
		}

		return default(T);
	}

	/// <summary>
	/// Gets the component of the specified type from the GameObject whose name is provided.
	/// </summary>
	/// <typeparam name="T">Type of component that the GameObject should have.</typeparam>
	/// <param name="goName">Name of the GameObject to locate.</param>
	/// <returns>The component that was found. Null if the GameObject could not be located.</returns>
	public static T FindComponentInGameObject<T>(string goName)
	{
		// GameObject.Find only returns active objects, so an inactive target yields the default
		// value.
		GameObject target = GameObject.Find(goName);
		T component = default(T);

		if (target != null)
		{
			component = target.transform.GetComponent<T>();
		}

		return component;
	}

	/// <summary>
	/// Gets the components of the specified type from the given GameObject.
	/// </summary>
	/// <typeparam name="T">Type of componentsthat are searched for.</typeparam>
	/// <param name="goName">Name of the GameObject to begin the search at.</param>
	/// <returns>Array of components that were found. Null if none could be located.</returns>
	public static T[] FindComponentsInGameObject<T>(string goName)
	{
		GameObject target = GameObject.Find(goName);
		T[] components = null;

		if (target != null)
		{
			// Includes the object itself and skips inactive children. Returns an empty array, not
			// null, when the object exists but has no matches. Null means only that the object was
			// not found.
			components = target.transform.GetComponentsInChildren<T>();
		}

		return components;
	}

	/// <summary>
	/// Get the components of the specified type present on child GameObjects of the given Transform?
	/// </summary>
	/// <typeparam name="T">Type of components that are searched for.</typeparam>
	/// <param name="t">Transform to begin the search at.</param>
	/// <remarks>  
	/// http://forum.unity3d.com/threads/is-getcomponentsinchildren-supposed-to-include-the-parent-object.40207/
	/// </remarks>
	/// <returns>Array of components that were found. Null if none could be located.</returns>
	public static T[] FindComponentsInChildren<T>(Transform t)
	{
		// The base call includes t itself, so t's own component is filtered out below. Every entry
		// equal to it is removed.
		T[] result = FindComponentsInChildrenAndParent<T>(t);

		if (result != null)
		{
			T tComponent = t.GetComponent<T>();

			// if passed transform also contains desired component,
			// remove it from array being returned
			if (tComponent != null)
			{
				List<T> childrenComponents = new List<T>();

				for (int i = 0; i < result.Length; ++i)
				{
					if (!result[i].Equals(tComponent))
					{
						childrenComponents.Add(result[i]);
					}
				}

				result = childrenComponents.ToArray();
			}
		}

		return result;
	}

	/// <summary>
	/// Gets all the components of the specified type within the child Transform whose name is provided. The search starts at root.
	/// </summary>
	/// <typeparam name="T">Type of components that are searched for.</typeparam>
	/// <param name="root">Root transform to begin search at.</param>
	/// <param name="childName">Name of a transform with child components.</param>
	/// <remarks>
	/// http://unitygems.com/putting-gems-work-master-scripts-gems/
    /// </remarks>
	/// <returns>Array of components that were found. Null if none could be located.</returns>
	public static T[] FindComponentsInChildren<T>(Transform root, string childName)
	{
		Transform parent = FindChild(root, childName);
		if (parent != null)
		{
			return FindComponentsInChildren<T>(parent);
		}
		return null;
	}

	/// <summary>
	/// Gets the component of the specified type for the Transform passed in and all its children.
	/// </summary>
	/// <typeparam name="T">Type of component to search for the Transform.</typeparam>
	/// <param name="t">Transform to begin looking on.</param>
	/// <returns>Array of components that were found. Null if none could be located.</returns>
	public static T[] FindComponentsInChildrenAndParent<T>(Transform t)
	{
		// Includes t itself and skips inactive children.
		return t.GetComponentsInChildren<T>();
	}

	/// <summary>
	/// Gets all components of type from the given GameObject, provided as a list.
	/// </summary>
	/// <typeparam name="T">Type of components that are searched for.</typeparam>
	/// <param name="goName">Name of the GameObject that should have the components.</param>
	/// <returns>List of type T containing any components found on the GameObject.</returns>
	public static List<T> FindComponentsInGameObjectAsList<T>(string goName)
	{
		// Null means the object was not found. An empty list means it was found with no matching
		// components.
		List<T> list = null;
		T[] allObjects = FindComponentsInGameObject<T>(goName);
		if (allObjects != null)
		{
			list = new List<T>();

			for (int i = 0; i < allObjects.Length; ++i)
			{
				list.Add(allObjects[i]);
			}
		}
		return list;
	}
}
