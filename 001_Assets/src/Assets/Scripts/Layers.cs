/*
 * Turns a list of layer numbers into a Unity layer bitmask that selects either just those layers
 * or every layer except them.
 */
using UnityEngine;
using System.Collections;

public class Layers : MonoBehaviour {
	public static int court = 8;
    public static int halo = 9;
    public static int ignoreRaycast = 2;
    public static int net = 10;

	public static LayerMask CreateExclusiveMask (ArrayList layers) 
	{
		int val = 0;
		foreach(int layer in layers)
		{
			val |= 1 << layer;
		}
		
		// Inverting selects all other layers: layers 8 and 10 set bits 256 and 1024, so the result
		// has every bit set except those two.
		return ~val;
	}
	
	public static LayerMask CreateInclusiveMask (ArrayList layers) 
	{
		int val = 0;
		foreach(int layer in layers)
		{
			val |= 1 << layer;
		}
		
		return val;
	}
}
