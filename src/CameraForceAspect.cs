/*
 * Letterboxes or pillarboxes the attached camera to 16:9 by setting its normalized viewport rect.
 * The rect is computed on Awake from the screen size, and on Start the component adds itself to
 * PlayerCamera's ForcedAspectCameras when a PlayerCamera exists.
 */
using UnityEngine;
using Object=UnityEngine.Object;

public class CameraForceAspect : MonoBehaviour
{
    float targetAspectWidth = 16f;
    float targetAspectHeight = 9f;

    void Awake()
    {
		Refresh(Screen.width,Screen.height);
    }
	
	void Start()
	{
        if (PlayerCamera.Instance)
            PlayerCamera.Instance.ForcedAspectCameras.Add(this);
	}
	
    public void Refresh (int width, int height)
    {

        float sw = (float)width;
        float sh = (float)height;
        float nw = sw * (targetAspectHeight / targetAspectWidth);
        float nx = 1.0f;
        float ny = 1.0f;
        float xpos = 0.0f;
        float ypos = 0.0f;
        float xgap = 0.0f;
		
        // ny is the height a 16:9 view would need as a fraction of the screen. For 1920x1200,
        // nw=1080 and ny=0.9, so a band 0.9 high is centered at ypos 0.05. For 2560x1080, ny≈1.33,
        // so nx=1920/2560=0.75 and xpos=0.125.
        ny = nw / sh;
        if (ny >= 1.0)
        {
            nx = sh * (targetAspectWidth / targetAspectHeight);
            nx = nx / sw;
            xgap = (1.0f - nx) / 2.0f;
            xpos = xgap;
            ny = 1.0f;
        }
        else
        {
            xgap = (1.0f - ny) / 2.0f;
            ypos = xgap;
        }

        GetComponent<Camera>().rect = new Rect(xpos, ypos, nx, ny);
    }
}
