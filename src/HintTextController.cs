/*
 * Shows the hint count inside the localized "hint_n" string by replacing each "%d" with the
 * number, so "%d hints" becomes "5 hints".
 */
using Fenlera;

public class HintTextController : HintAmountController
{   
    public override void UpdateHintText()
    {
        m_hintText.text = Singleton<Localization>.Instance.GetString("hint_n").Replace("%d", "" + Singleton<UserProperties>.Instance.playerProgress.hints);

    }

}
