using System;
using System.Collections.Generic;

/// <summary>
/// Helpers over the lists of meta entries (MetaItem, MetaRunicItem, MetaBox).
/// </summary>
public static class METATypes
{
	/// <summary>
	/// Removes every entry that matches; returns how many were removed.
	/// </summary>
	public static int RemoveAll<T>(List<T> list, Predicate<T> match)
	{
		return list.RemoveAll(match);
	}
}
