/*
 * Applies the font from HUDData to a Text on this object, or else to a TextMesh and its renderer
 * material.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedFont : MonoBehaviour 
{

	void Start()
	{
		Localize();
	}
	
	public void Localize()
	{
		Font newFont = HUDData.GetFont();
		
		// Without a font, the object keeps its current one.
		if(newFont == null)
		{
			return;
		}

        Text text = GetComponent<Text>();

		if(text)
        {
			text.font = newFont;
			return;
        }

        TextMesh mesh = GetComponent<TextMesh>();
        mesh.font = newFont;
		mesh.GetComponent<MeshRenderer>().material = newFont.material;
	}
}
