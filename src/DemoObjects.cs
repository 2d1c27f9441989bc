using CysaTra.Main;
using UnityEngine;

public class DemoObjects : MonoBehaviour
{
	public GameObject tuto_FR;
	public GameObject tuto_EN;

	/// <summary>
	/// Hides every child at load time; tuto_FR and tuto_EN are not read here.
	/// </summary>
	void Awake()
	{
		// disable all debug objects on awake
		
		for(int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}
}
