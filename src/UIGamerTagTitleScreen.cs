/*
 * Clears the static IsSwitchingProfile flag, subscribes two handlers to Core's resume and
 * constraint-release events, and sets title-screen rich presence. OnDestroy clears the flag again
 * and unsubscribes; both handlers are empty.
 */
using UnityEngine;
using CysaTra.Main;

public class UIGamerTagTitleScreen : MonoBehaviour
{

	public Material GTMaterial;
	public TextMesh GTName;
	private Texture2D GTNativeTex;

	public static bool IsSwitchingProfile;

	private void Awake()
	{
		IsSwitchingProfile = false;
		Core.OnResuming += new Core.DoubleSaveDelegate(this.Core_OnResuming);
		Core.OnReleasedConstrain += new Core.VoidSaveDelegate(this.Core_OnReleasedConstrain);
		Core.SetRichPresence("At title screen", null);
	}

	private void Core_OnReleasedConstrain()
	{
	}

	private void Core_OnResuming(double span)
	{
	}

	// Update is called once per frame
	void Update()
	{

	}

	private void OnDestroy()
	{
		IsSwitchingProfile = false;
		// Removing with a new delegate works because delegates compare equal by target and method.
		Core.OnResuming -= new Core.DoubleSaveDelegate(this.Core_OnResuming);
		Core.OnReleasedConstrain -= new Core.VoidSaveDelegate(this.Core_OnReleasedConstrain);
	}
}
