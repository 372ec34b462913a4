/*
 * Each time it is enabled, fills the Text with the app version, a "Staging" tag when production is
 * not in use, a "Development" tag outside the production environment, and the player's user ID.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VersionText : MonoBehaviour
{
	private Text m_textField;

	#region Class Implementation

	private void OnEnable()
	{
		m_textField = GetComponent<Text>();

		string stagingLabel = Fenlera.Singleton<Spitfire>.Instance.UseProduction ? string.Empty : "Staging";
		string developmentLabel = Syreza.Environment.Instance.Type == Syreza.EnvironmentType.Production ? string.Empty : "Development";
		string id = Spitfire.UserMethods.Player.userId.ToString();

		m_textField.text = string.Format("v{0} {1} {2} #{3}", Application.version, stagingLabel, developmentLabel, id);
	}
	#endregion
}
