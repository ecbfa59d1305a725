/*
 * Builds new lists from existing ones, either sharing the same elements or filling them with each
 * element's DeepClone result.
 */
using System.Collections.Generic;










internal static class DeepCloneHelper
{
	/// Clones a list.
	public static List<T> CloneList<T>(List<T> origin)
	{
		List<T> newList = new List<T>(origin.Count);
		
		foreach (T objValue in origin)
		{
			// Adds the element itself, so reference-type items stay shared between the two lists.
			newList.Add(objValue);
		}
		
		return newList;
	}
	
	/// Deep clones a list of CCIDeeplyCloneable's.
	public static List<T> DeepCloneList<T>(List<T> origin) where T : CCIDeeplyCloneable<T>
	{
		List<T> newList = new List<T>(origin.Count);
		
		foreach (T objValue in origin)
		{
			newList.Add(objValue.DeepClone());
		}
		
		return newList;
	}
}
