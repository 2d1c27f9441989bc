/*
 * Component that keeps a Transform list and an int list, both Unity-serialized.
 */
using UnityEngine;
using System.Collections.Generic;

public class Puppet2D_FFDStoreData : MonoBehaviour {

    public List<Transform> FFDCtrls = new List<Transform>();
	
    public List<int> FFDPathNumber = new List<int>();
}
