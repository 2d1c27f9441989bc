/*
 * Two frames after Start, shows only the title sprite that matches the current language; for any
 * language other than Chinese or Japanese, neither sprite is shown. In the build-index-0 scene, it
 * also resizes and repositions the Japanese title.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class LanguageLogo : MonoBehaviour
{
    public SpriteRenderer chineseTitle;
    public SpriteRenderer japaneseTitle;
    
    void Start()
    {
        StartCoroutine(CoroutineStart());
    }

    IEnumerator CoroutineStart()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        chineseTitle.gameObject.SetActive(LanguageMgr.GetLangEnum() == GameLanguages.Chinese);
        japaneseTitle.gameObject.SetActive(LanguageMgr.GetLangEnum() == GameLanguages.Japanese);

        if (japaneseTitle.gameObject.activeInHierarchy)
        {
            if (SceneManager.GetActiveScene().buildIndex == 0)
            {
                // The scale is multiplied relative to the existing scale, while the position is
                // set as an absolute value.
                japaneseTitle.transform.localScale *= 0.85f;
                japaneseTitle.transform.localPosition = new Vector3(2.0f, -0.25f, 0.0f);
            }
        }
    }
}
