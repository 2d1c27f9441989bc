/*
 * Makes the attached camera render a depth texture on Start, but only when no depth texture mode
 * is set yet.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
	

	// Use this for initialization
	void Start () 
    {
	    Set();
	}
	
    private void Set()
    {
        if(GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
            GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }
}
