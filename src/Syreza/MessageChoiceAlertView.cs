using Fenlera;
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
	/// <summary>
	/// A choice alert that works like the message alert, but has a confirm button's text and works with a confirm callback system.
	/// </summary>
	public class MessageChoiceAlertView : ChoiceAlertViewNew
	{
		[SerializeField]
		Text titleText;

		[SerializeField]
		Text bodyText;

		[SerializeField]
		Text confirmButtonText;

		[SerializeField]
		Text cancelButtonText;

		public override void Init(AlertViewData data)
		{
			base.Init (data);

			// Data of another type still runs the base setup but leaves all texts untouched.
			MessageChoiceAlertData messageData = data as MessageChoiceAlertData;
			if (messageData != null) {
				titleText.text = messageData.titleText;
				bodyText.text = messageData.bodyText;

				// The button labels are optional in the prefab; a missing label is skipped, while
				// title and body are required.
				if (confirmButtonText != null) {
					confirmButtonText.text = messageData.confirmButtonText;
				}

				if (cancelButtonText != null) {
					cancelButtonText.text = messageData.cancelButtonText;
				}
			}
		}
	}
}
