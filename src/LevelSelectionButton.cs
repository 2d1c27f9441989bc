using UnityEngine;
using CysaTra.Inputs;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// Holds only references to its UI fields; whoever fills them owns the data.
/// </summary>
public class LevelSelectionButton : MonoBehaviour
{
	public Text levelNumber;
	public Text levelName;
	public Text personalBest;
	public Image[] splashers;
	public Image[] medals;

	void OnEnable()
	{
		// now the LevelSelectionButton represent a datastructure, no more syncronization with GameData
	}
}
