/*
 * Holds the title, body, confirm and cancel texts for a choice alert.
 */
using Fenlera;

namespace Syreza
{
	public class MessageChoiceAlertData : ChoiceAlertData
	{
		public string titleText;
		public string bodyText;
		public string confirmButtonText;
		public string cancelButtonText;
	}
}
