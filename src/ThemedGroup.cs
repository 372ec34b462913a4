/*
 * Recolors a list of UI graphics from a ThemeModel and switches listed objects on or off by theme
 * type. On Start it can apply the campaign theme by itself, and that theme falls back to the
 * default one when no campaign is active.
 */
using UnityEngine;
using Fenlera;
using System.Collections.Generic;
using System;

[Serializable]
public class ThemedElement
{
    [SerializeField] private UnityEngine.UI.Graphic m_graphicElement;
    [SerializeField] private ThemeModel.ColorType m_colorType;

    public void ApplyTheme(ThemeModel themeModel, bool preserveAlpha = true)
    {
        if (m_graphicElement == null)
        {
            return;
        }

        Color32 color = themeModel.GetColorForType(m_colorType);
        if(preserveAlpha)
        {
            // Keeps the graphic's own alpha: Graphic.color holds 0–1 floats, so an alpha of 0.5
            // becomes 127 after the byte cast truncates.
            color.a = (byte) (m_graphicElement.color.a * 255);
        }
        m_graphicElement.color = color;
    }
}

public class ThemedGroup : MonoBehaviour
{
    [SerializeField] private List<ThemedElement> m_group;

    // default theme type
    [SerializeField] private ThemeType m_applyAutomatically;

    [SerializeField] private ThemeType m_themeTypeForDisabledGameObjects;
    [SerializeField] private List<GameObject> m_disabledGameObjects;

    private void Start()
    {
        // Default turns automatic theming off, so the theme is then applied only when something
        // calls ApplyTheme.
        if (m_applyAutomatically != ThemeType.Default)
        {
            if(m_applyAutomatically == ThemeType.Campaign)
            {
            

                ApplyTheme(CampaignManager.Instance.CampaignTheme());
            }
            else
            {
                ApplyTheme(CampaignManager.Instance.DefaultTheme());
            }
        }
    }

    public void ApplyTheme(ThemeModel themeModel)
    { 
        int length = m_group.Count;
        for (int i = 0; i < length; i++)
        {
            ThemedElement themedElement = m_group[i];
            if(themedElement != null)
            {
                themedElement.ApplyTheme(themeModel);
            }
        }

        if(m_themeTypeForDisabledGameObjects != ThemeType.Default)
        {
            // Objects are hidden when the applied theme's type equals the configured one: set to
            // Campaign, they switch off under a campaign-type theme and on under any other. Null
            // entries in both lists are skipped.
            bool active = m_themeTypeForDisabledGameObjects != themeModel.Type;
            int disabledGameObjectsCount = m_disabledGameObjects.Count;
            for (int i = 0; i < disabledGameObjectsCount; i++)
            {
                GameObject disabledGameObject = m_disabledGameObjects[i];
                if(disabledGameObject != null)
                {
                    disabledGameObject.SetActive(active);
                }
            }
        }
    }
}
