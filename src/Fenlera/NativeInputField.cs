using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Fenlera
{
	public class NativeInputField : InputField, INativeInputField, IPointerDownHandler
	{
		public event Action<string> OnTextUpdated;
		public event Action OnSend;

		private NativeInputFieldValidationFeedback m_validationFeedback;


		//---------------------------------------------------------------------------------------
		// MonoBehaviour
		//---------------------------------------------------------------------------------------
		protected override void Awake()
		{
			m_validationFeedback = GetComponent<NativeInputFieldValidationFeedback>();
			// Android text comes from the OS keyboard through NativeKeyboardManager, so Unity's
			// own editing is turned off there; the editor stays interactable.
			interactable = Application.isEditor || AppUtils.Platform != RuntimePlatform.Android; // not-interactable on Android cos we'll use OS's native TextField
			shouldHideMobileInput = true; // ensures Unity's native TextField is hidden on iOS because we'll use OS's native TextField
		}


		//---------------------------------------------------------------------------------------
		// UnityEngine.UI
		//---------------------------------------------------------------------------------------
		public void OnPointerDown(PointerEventData eventData)
		{
			// Any tap opens the native keyboard for this field, even when Unity's own input is
			// disabled.
			Singleton<NativeKeyboardManager>.Instance.ShowKeyboard(this);
		}


		//---------------------------------------------------------------------------------------
		// INativeInputField
		//---------------------------------------------------------------------------------------
		public void TextUpdated(string newText)
		{
			if (OnTextUpdated != null)
			{
				OnTextUpdated(newText);
			}

			// Listeners see the new text before the field's text is set.
			text = newText;
		}

		public void Send()
		{
			if (OnSend != null)
			{
				OnSend();
			}

			// Opens the keyboard again after a send that leaves this field empty, as long as this
			// field is still the active one.
			if (Singleton<NativeKeyboardManager>.Instance.ActiveNativeInputField == this && text.IsNullOrEmpty())
			{
				Singleton<NativeKeyboardManager>.Instance.ShowKeyboard(this);
			}
		}


		//---------------------------------------------------------------------------------------
		// Feedback
		//---------------------------------------------------------------------------------------
		public void SetAsValid(bool isValid)
		{
			if (m_validationFeedback != null)
			{
				m_validationFeedback.SetAsValid(isValid);
			}
		}
	}
}
