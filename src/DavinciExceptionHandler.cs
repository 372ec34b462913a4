/*
 * Reports every exception Unity logs as a GUI error event, but only outside the editor. It
 * subscribes to the log callback in Awake and unsubscribes in OnDestroy, and it turns commas into
 * dots and newlines into spaces so the message stays within one event row.
 */
using UnityEngine;

public class DavinciExceptionHandler : MonoBehaviour
{
	private int m_ExceptionCount = 0;
	
	void Awake()
	{
		Application.logMessageReceived += HandleException;	
	}
	
	void HandleException(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
		{
			m_ExceptionCount++;
			
			// Davinci splits on ',' so remove from the string
			condition = condition.Replace(',', '.');
		    stackTrace = stackTrace.Replace(',', '.');
			condition = condition.Replace("\n", " ");
			stackTrace = stackTrace.Replace("\n", " ");
			
			// The condition and stack trace, joined together, go into the screen column, and
			// element and value stay empty.
			if (!Application.isEditor)
			    Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiError, condition + stackTrace);			
		}
	}
	
	private int OverflowStack(int a, int b, int c)
	{
		return OverflowStack(c, b, a) + OverflowStack(b, c, a+1);
	}
	
	void OnDestroy()
	{
	    Application.logMessageReceived -= HandleException;
	}
}
