/*
 * Shows the flag for the current localization language by loading a sprite named after the
 * language code from Resources each time the object is enabled. FlagAnimationDone switches the
 * language and refreshes the flag.
 */
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class LanguageController : MonoBehaviour
{
    [SerializeField] private Image flag;

    private void Awake()
    {

    }

    private void OnEnable()
    {
        SetFlag();
    }

    public void SetFlag()
    {
        string code = Singleton<Localization>.Instance.language.value;

        const string imagePath = "Sprites/flags/";
        // If no sprite exists for the code, Load returns null and the image is left without a
        // sprite.
        flag.sprite = Resources.Load<Sprite>(imagePath + code);
    }

    public void FlagAnimationDone(string locale)
    {
        Singleton<Localization>.Instance.SetLanguage(locale, true);
        SetFlag();
    }
}
