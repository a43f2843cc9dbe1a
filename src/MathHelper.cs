/*
 * Clamps an integer into an inclusive range: Limit(15, 0, 10) gives 10 and Limit(-3, 0, 10) gives
 * 0.
 */
using UnityEngine;

public class MathHelper
{
	public static int Limit(int subject, int min, int max)
	{
		if (subject <= min)
		{
			return min;
		}
		else if (subject >= max)
		{
			return max;
		}
		
		return subject;
	}
}
