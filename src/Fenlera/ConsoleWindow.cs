using UnityEngine;

namespace Fenlera
{
	/// <summary>
	/// An IMGUI debug console: a toggle button opens and closes it, and a subclass draws its
	/// content in DrawGui, in rows of the height and count it gives.
	/// </summary>
	public abstract class ConsoleWindow : MonoBehaviour
	{
		private const string ToggleLabel = "CONSOLE";

		public bool Minimized { get; private set; } = true;

		private void Start()
		{
			OnStart();
		}

		protected virtual void OnStart()
		{
		}

		public void ShowConsoleWindow(bool show)
		{
			Minimized = !show;
		}

		private void OnGUI()
		{
			if (GUI.Button(new Rect(0, 0, 200, 60), ToggleLabel))
			{
				ShowConsoleWindow(Minimized);
			}
			DrawGui();
		}

		protected abstract void DrawGui();

		protected abstract float GetChildButtonHeight();

		protected abstract int GetChildButtonRowCount();
	}
}
