using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shuffle bag: every Size calls to Next return each stored entry once in random order, so an item
/// added with amount 3 comes up three times per round.
/// </summary>
public class BagRandomizer<T>
{
	#region Data
	private List<T> contents;
	private T currentItem = default(T);
	private int currentPosition = -1;
	#endregion

	#region Init
	public BagRandomizer(int initCapacity)
	{
		contents = new List<T>(initCapacity);
	}
	#endregion

	#region Add
	public void Add(T item, int amount)
	{
		for (int i = 0; i < amount; ++i)
		{
			contents.Add(item);
		}
		currentPosition = Size - 1;
	}
	#endregion

	#region Next
	public T Next()
	{
		if (currentPosition < 1)
		{
			currentPosition = Size - 1;
			currentItem = contents[0];
		}
		else
		{
			// Integer Random.Range excludes its upper bound, so this picks from slots 0 to
			// currentPosition; the pick is swapped into currentPosition, which then leaves the
			// pool, and the last remaining slot 0 is returned by the branch above.
			int newPos = Random.Range(0, currentPosition + 1);
			currentItem =contents[newPos];
			contents[newPos] = contents[currentPosition];
			contents[currentPosition] = currentItem;
			--currentPosition;
		}

		return currentItem;
	}
	#endregion

	#region Clear
	public void Clear()
	{
		contents.Clear();
		currentItem = default(T);
		currentPosition = -1;
	}
	#endregion

	#region Properties
	private int Capacity
	{
		get
		{
			return contents.Capacity;
		}
	}

	public int Size
	{
		get
		{
			return contents.Count;
		}
	}
	#endregion
}
