/*
 * Writes localized strings into a list of UI Text or TextMesh targets and applies the font from
 * HUDData when one is returned. Localization runs in Start only if localizeAtStart is set, and can
 * also be triggered by calling Localize.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SerializedTextObject
{
	public Text text;
	public TextMesh textMesh;

	[Header("Matters in Japanese")]
	public bool isTitle = true; // use for union fonts
	public LocalizedString localizedTxt;
}

public class LocalizedTexts : MonoBehaviour 
{
	public SerializedTextObject[] locaObjects;
	public bool localizeAtStart = true;

	void Start()
	{
		if(localizeAtStart)
		{
			Localize();
		}
	}


	public void Localize()
	{
		Font newFont = HUDData.GetFont();
		
		foreach(SerializedTextObject obj in locaObjects)
        {
            // A Text takes precedence, so an entry's TextMesh is ignored whenever its Text is
            // assigned.
            if ( obj.text )
            {
                obj.text.text = obj.localizedTxt.GetString();

                if (newFont != null)
                {
                    obj.text.font = newFont;
                }
            }
            else if ( obj.textMesh )
            {
                obj.textMesh.text = obj.localizedTxt.GetString();

                if (newFont != null)
                {
                    obj.textMesh.font = newFont;
                    // A TextMesh renders with its MeshRenderer material, so the material is
                    // replaced along with the font to match it.
                    obj.textMesh.GetComponent<MeshRenderer>().material = obj.textMesh.font.material;

					// Only a TextMesh whose parent is named "Credits" gets the size 80, and only
					// when the language is Russian and a font was found.
					if(obj.textMesh.transform.parent && obj.textMesh.transform.parent.name == "Credits" && LanguageMgr.GetLangEnum() == GameLanguages.Russian)
					{
						obj.textMesh.fontSize = 80;
					}
                }
            }
        }
	}
}
