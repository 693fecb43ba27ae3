using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Utils.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Fisher-Yates shuffle
    /// </summary>
    public static T[] Shuffle<T>(T[] array)
    {
        // Shuffles in place from the end, swapping each slot with a random index at or before it.
        // Range excludes i, so j stays below i. Arrays of length 0 or 1 come back untouched.
        for (var i = array.Length; i > 1; i--)
        {
            var j = UnityEngine.Random.Range(0, i);

            var tmp = array[j];
            array[j] = array[i - 1];
            array[i - 1] = tmp;
        }
        return array;
    }

	// Returns the index of the Max value in the array a[] of integers
	public static int Max(this int[] a){
		
		// Store the max value
		int m = a[0];
		// Store it's index
		int index = 0;
		
		// Start loop at 1
		//  since we already took care of position 0
		for (int i=1; i<a.Length; i++){
			
			// If the current value is greater
			// than the max
			if ( a[i] > m ){
				
				// Update the max value
				m = a[i];
				// Update it's index
				index = i;
			}
		}
		// Return the final max index 
		return index;
	}

    /// <summary>
    /// Returns the value nearest the target, and ties keep the earlier value. An empty collection
    /// returns int.MaxValue.
    /// </summary>
    public static int ClosestTo(this IEnumerable<int> collection, int target)
    {
        int closest = int.MaxValue;
        int minDifference = int.MaxValue;
        foreach (int value in collection)
        {
            // The long cast keeps the subtraction from overflowing for far-apart values.
            float difference = System.Math.Abs((long)value - target);
            if (minDifference > difference)
            {
                minDifference = (int)difference;
                closest = value;
            }
        }
        return closest;
    }
}
