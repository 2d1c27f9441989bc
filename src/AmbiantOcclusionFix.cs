/*
 * Holds one inspector-set bool, white, and defines no methods of its own.
 */
using UnityEngine;

public class AmbiantOcclusionFix : MonoBehaviour
{
	public bool white;
}
