/*
 * Switches the Image to a night-mode sprite on request and back on exit. It uses overrideSprite,
 * so the Image's own sprite is never replaced.
 */
using UnityEngine;
using UnityEngine.UI;

public class NightModeImage : MonoBehaviour 
{
	public Sprite image;
	public Sprite retinaImage;
	
	Image imageComponent;

	bool nightMode;
	bool retina;

	// Use this for initialization
	private void Start () {
		imageComponent = GetComponent<Image>();

		// The retina sprite is used only at exactly 1536 by 2048, and only if one is assigned.
		if (retinaImage != null && Screen.width == 1536 && Screen.height == 2048)
		{
			retina = true;
		}
	}
	
	public void EnterNightMode() 
	{
		if (!nightMode)
		{		
			nightMode = true;

			if (retina)
			{
				imageComponent.overrideSprite = retinaImage;
			} else 
			{
				imageComponent.overrideSprite = image;
			}
		}
	}
	
	public void ExitNightMode() {
		if (nightMode)
		{
			nightMode = false;
			imageComponent.overrideSprite = null;
		}
	}
}
