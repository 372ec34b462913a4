namespace Syreza
{
	public enum SnackbarType
	{
		Info,
		Gift,
		Error
	}
}
