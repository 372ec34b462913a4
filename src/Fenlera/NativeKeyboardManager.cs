using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Fenlera
{
	public class NativeKeyboardManager : Singleton<NativeKeyboardManager>
	{
		private enum AndroidKeyboardType
		{
			Text,
			Password,
			Email,
			Number,
			Phone,
			Person
		}


		private NativeInputField m_activeNativeInputField;
		public NativeInputField ActiveNativeInputField { get { return m_activeNativeInputField; } }


		//---------------------------------------------------------------------------------------
		// Public methods
		//---------------------------------------------------------------------------------------
		public void ShowKeyboard(NativeInputField activeInputField)
		{
			// Clears the previous field first; hiding unregisters it, so the field is registered
			// only after the hide.
			HideKeyboard();
			RegisterActiveField(activeInputField);
			using (AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject currentActivity = javaClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// The native side sends text back by calling the "TextUpdated" and "Send" methods
				// on this GameObject's name, so those private methods must keep these names.
				currentActivity.Call("showKeyboard", GetAndroidKeyboardType(activeInputField.contentType).ToString(), activeInputField.characterLimit, activeInputField.text, gameObject.name, "TextUpdated", "Send");
			}
		}

		public void HideKeyboard()
		{
			UnregisterActiveField();
			using (AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject currentActivity = javaClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				currentActivity.Call("hideKeyboard");
			}
		}


		//---------------------------------------------------------------------------------------
		// Private methods
		//---------------------------------------------------------------------------------------
		private void TextUpdated(string newText)
		{
			// Text that arrives after the keyboard is hidden is dropped, because no field is
			// registered.
			if (m_activeNativeInputField != null)
				m_activeNativeInputField.TextUpdated(newText);
		}

		private void Send()
		{
			if (m_activeNativeInputField != null)
				m_activeNativeInputField.Send();
		}

		private void RegisterActiveField(NativeInputField nativeInputField)
		{
			m_activeNativeInputField = nativeInputField;
			if (AppUtils.Platform == RuntimePlatform.IPhonePlayer)
			{
				StartCoroutine(SelectFieldAfterDelay());

			}
		}

		private IEnumerator SelectFieldAfterDelay()
		{
			yield return new WaitForEndOfFrame();

		}

		private void UnregisterActiveField()
		{
			m_activeNativeInputField = null;
		}

		/// <summary>
		/// The Android keyboard type is passed as the enum name, so the member names must match
		/// what the native side expects. Types not listed here fall back to Text.
		/// </summary>
		private AndroidKeyboardType GetAndroidKeyboardType(InputField.ContentType contentType)
		{
			AndroidKeyboardType androidKeyboardType = AndroidKeyboardType.Text;

			switch (contentType)
			{
				case InputField.ContentType.IntegerNumber:
					androidKeyboardType = AndroidKeyboardType.Number;
					break;
				case InputField.ContentType.DecimalNumber:
					androidKeyboardType = AndroidKeyboardType.Number;
					break;
				case InputField.ContentType.EmailAddress:
					androidKeyboardType = AndroidKeyboardType.Email;
					break;
				case InputField.ContentType.Name:
					androidKeyboardType = AndroidKeyboardType.Text;
					break;
				case InputField.ContentType.Password:
					androidKeyboardType = AndroidKeyboardType.Password;
					break;
				default:
					androidKeyboardType = AndroidKeyboardType.Text;
					break;
			}

			return androidKeyboardType;
		}
	}
}
