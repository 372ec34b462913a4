/*
 * When its Button is clicked, opens a support email prefilled with the user id, app version and
 * device details, and logs the tap as a settings GUI interaction event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
    // Helper script to email support from a support page
    [RequireComponent(typeof(Button))]
    public class EmailSupportController : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(OpenEmail);
        }

        private void OpenEmail()
        {
            var environment = Environment.Instance;

            var device = SystemInfo.deviceModel + " - " + SystemInfo.operatingSystem + " - " + Application.systemLanguage.ToString();
            // Each line pairs a prefix letter with a value. For example, U: holds the player's
            // user id and D: holds the model, OS and system language joined by " - ".
            var body = string.Format("U:{0}\n V:{1}\n D:{2}\n\n {3}\n\n", Spitfire.UserMethods.Player.userId, Application.version, device, "Please, describe your request (in English) below\n(type here):\n");
            body = Escape(body);
            var subject = Escape("WordBrain - Support request");
            var mailtoUrl = string.Format("mailto:{0}?subject={1}&body={2}", environment.SupportEmail, subject, body);

            Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, "settings", "email_us");
            Application.OpenURL(mailtoUrl);
        }

        private string Escape(string source)
        {
            // EscapeURL encodes spaces as "+" and encodes literal plus signs separately, so only
            // the spaces become the %20 that mailto fields expect.
            return WWW.EscapeURL(source).Replace("+", "%20");
        }
    }
}
