/// <summary>
/// An input field the device's native keyboard types into.
/// </summary>
public interface INativeInputField
{
	void TextUpdated(string newText);

	void Send();
}
