/*
 * Defines color themes as ScriptableObject assets: each ThemeModel holds a type, a name and an
 * array pairing ColorType slots with colors. Callers ask GetColorForType for a slot, and the named
 * color properties are shortcuts to it. The name also serves as the prefix for CampaignManager's
 * localization and share keys.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;

/// <summary>
/// ThemedGroup compares against these values to decide on automatic theming and on which listed
/// objects to hide.
/// </summary>
public enum ThemeType
{
    Default,
    Campaign
}

[Serializable]
public class ThemeColor
{
    /// <summary>
    /// Written by both Unity and Newtonsoft, the latter under the property names shown.
    /// </summary>
    [JsonProperty("Type")]
    [SerializeField] private ThemeModel.ColorType m_type;

    [JsonProperty("Color")]
    [SerializeField] private Color32 m_color;

    public ThemeColor(ThemeModel.ColorType type, Color32 color)
    {
        m_type = type;
        m_color = color;
    }

    public Color32 Color
    {
        get
        {
            return m_color;
        }
    }

    public ThemeModel.ColorType Type
    {
        get
        {
            return m_type;
        }
    }
}

[Serializable]
[CreateAssetMenu]
public class ThemeModel : ScriptableObject
{
    public enum ColorType
    {
        PrimaryBackground,
        SecondaryBackground,
        PrimaryForeground,
        SecondaryForeground,
        Particles, // Image
        MainButtonBackground, // Image
        MainButtonForeground, // Text
        ButtonBackground, // Image
        ButtonForeground, // Text
        TileBackground, // Image
        TileSelectedBackground, // Image
        TileErrorBackground, // Image
        TileForeground, // Text
        TileSelectedForeground, // Text
        StripesBackground // Image
    }

    // default theme type
    [SerializeField] private ThemeType m_themeType;

    /// <summary>
    /// Searched in order, so if a slot appears twice the first entry wins.
    /// </summary>
    [SerializeField] private ThemeColor[] m_themeColors;
    [SerializeField] private string m_themeName;

    /// <summary>
    /// Seeds new instances with the Default type and a full palette, one entry per ColorType. When
    /// Unity loads a saved asset, its serialized values replace these.
    /// </summary>
    public ThemeModel()
    {
        m_themeType = ThemeType.Default;

        m_themeColors = new ThemeColor[] {
            new ThemeColor(ColorType.PrimaryBackground, new UnityEngine.Color32(12, 33, 38, 255)),
            new ThemeColor(ColorType.SecondaryBackground, new UnityEngine.Color32(16, 46, 52, 255)),
            new ThemeColor(ColorType.PrimaryForeground, new UnityEngine.Color32(255, 250, 220, 255)),
            new ThemeColor(ColorType.SecondaryForeground, new UnityEngine.Color32(171, 184, 184, 255)),
            new ThemeColor(ColorType.Particles, new UnityEngine.Color32(255, 78, 154, 255)),
            new ThemeColor(ColorType.MainButtonBackground, new UnityEngine.Color32(255, 250, 220, 255)),
            new ThemeColor(ColorType.MainButtonForeground, new UnityEngine.Color32(16, 46, 52, 255)),
            new ThemeColor(ColorType.ButtonBackground, new UnityEngine.Color32(16, 46, 52, 255)),
            new ThemeColor(ColorType.ButtonForeground, new UnityEngine.Color32(255, 250, 220, 255)),
            new ThemeColor(ColorType.TileBackground, new UnityEngine.Color32(255, 250, 220, 255)),
            new ThemeColor(ColorType.TileSelectedBackground, new UnityEngine.Color32(64, 59, 49, 255)),
            new ThemeColor(ColorType.TileErrorBackground, new UnityEngine.Color32(255, 69, 156, 255)),
            new ThemeColor(ColorType.TileForeground, new UnityEngine.Color32(62, 57, 47, 255)),
            new ThemeColor(ColorType.TileSelectedForeground, new UnityEngine.Color32(189, 116, 59, 255)),
            new ThemeColor(ColorType.StripesBackground, new UnityEngine.Color32(16, 46, 52, 255))
        };
    }

    /// <summary>
    /// ThemedGroup reads this to decide whether its listed objects stay active.
    /// </summary>
    public ThemeType Type
    {
        get { return m_themeType; }
    }

    public Color32 PrimaryBackgroundColor
    {
        get
        {
            return GetColorForType(ColorType.PrimaryBackground);
        }
    }

    public Color32 SecondaryBackgroundColor
    {
        get
        {
            return GetColorForType(ColorType.SecondaryBackground);
        }
    }

    public Color32 PrimaryForegroundColor
    {
        get
        {
            return GetColorForType(ColorType.PrimaryForeground);
        }
    }

    public Color32 SecondaryForegroundColor
    {
        get
        {
            return GetColorForType(ColorType.SecondaryForeground);
        }
    }

    public Color32 ParticlesColor
    {
        get
        {
            return GetColorForType(ColorType.Particles);
        }
    }

    public Color32 GetColorForType(ColorType colorType)
    {
        // Magenta is returned for a slot missing from the array, along with an error log naming
        // the slot and this asset; Color converts implicitly to Color32.
        Color32 color = Color.magenta;
        ThemeColor themeColor = Array.Find(m_themeColors, x => x.Type == colorType);
        if (themeColor != null)
        {
            color = themeColor.Color;
        }
        else
        {
            Debug.LogError(string.Format("ColorType: {0} not found in the current theme: {1}", colorType, name));
        }

        return color;
    }

    /// <summary>
    /// When this is empty, CampaignManager leaves localization keys unprefixed.
    /// </summary>
    public string Name
    {
        get
        {
            return m_themeName;
        }
    }
}
