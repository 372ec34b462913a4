/*
 * View data for a product badge: it is valid when either an image name or a URL is set, and its
 * background stays white unless a valid hex color is given.
 */
using Fenlera;
using UnityEngine;

public class ProductBadgeModel
{
    public string image;
    public string imageUrl;
    public string labelText;

    private Color32 backgroundColor = Color.white;

    public bool IsValid { get { return !imageUrl.IsNullOrEmpty() || !image.IsNullOrEmpty(); } }

    public void SetBackgroundColor(string hex)
    {
        if (ColorHelper.IsHexColorValid(hex))
        {
            backgroundColor = ColorHelper.HexToColor(hex);
        }
    }

    public Color32 GetBackgroundColor()
    {
        return backgroundColor;
    }
}
