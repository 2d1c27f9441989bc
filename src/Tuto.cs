/*
 * Opens or closes a tutorial info panel by animation as the player nears or leaves its "InfoIcon"
 * child. A gap between the open and close distances keeps it from flickering at the edge.
 */
using UnityEngine;
using CysaTra.Inputs;

public class Tuto : MonoBehaviour
{
	private Animator anim;
	private Transform cube;
	public float radius = 20;

    private bool revealed = true;

    public bool Revealed
    {
        get { return revealed; }
        set { revealed = value; }
    }

    void Start()
    {
		// gestion des gamepads pour les changements d'inputs
		GamepadManager.Instance.SwitchJoystick += RefreshAnimations;
        anim = GetComponent<Animator>();        
        cube = transform.FindChild("InfoIcon");
    }

    void Update()
	{
        // With radius 20 it opens under 20 units and closes beyond 24, and nothing changes in
        // between; because Revealed starts true, the first frame beyond 24 plays "Close".
        if (!Revealed && Vector3.Distance(cube.position, PlayerController.Instance.BoxCenter) < radius)
        {
            anim.Play("Open");
            Revealed = true;
        }
        else if (Revealed && Vector3.Distance(cube.position, PlayerController.Instance.BoxCenter) > radius + 4)
        {
            anim.Play("Close");
            Revealed = false;
        }
    }

	public void RefreshAnimations()
	{
	}
}
