using System.Collections.Generic;

/// <summary>
/// Open and closed lists of the path search. Costs of queued elements change in place, so Front
/// looks for the cheapest element each time instead of keeping the list sorted.
/// </summary>
public class PriorityQueue
{
	private List<ZoneGridElement> _items = new List<ZoneGridElement>();

	public void Clear()
	{
		_items.Clear();
	}

	public void Push(ZoneGridElement inElement)
	{
		_items.Add(inElement);
	}

	public int GetLength()
	{
		return _items.Count;
	}

	public ZoneGridElement Front()
	{
		ZoneGridElement best = null;
		foreach (ZoneGridElement element in _items)
		{
			if (best == null || element.CompareTo(best) < 0)
			{
				best = element;
			}
		}
		return best;
	}

	public bool Contains(ZoneGridElement inElement)
	{
		return _items.Contains(inElement);
	}

	public void Remove(ZoneGridElement inElement)
	{
		_items.Remove(inElement);
	}
}
