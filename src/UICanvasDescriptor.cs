/*
 * Inspector holder linking a Canvas to its pause panel.
 */
using UnityEngine;
using UnityEngine.UI;


public class UICanvasDescriptor : MonoBehaviour 
{
	
	public Canvas canvas;

	[Header("Panels")]
	public UIPanelDescriptor pausePanel;
}
