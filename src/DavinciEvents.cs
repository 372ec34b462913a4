/*
 * Builds analytics events and hands them to the shared request queue. LogEvent formats one
 * comma-separated row that matches a fixed header, and LogCustomEvent wraps a named event with
 * tracked variables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DavinciConnector;

public class DavinciEvents 
{
	public void LogEvent(
		DavinciEventType eventId,
		string screen = "",
		string element = "",
		string value = "")
	{
		long epochTimestamp = Utils.GetEpochTimestamp();

		// Fields are joined with bare commas, so a comma inside screen, element or value would
		// shift the later columns. An omitted argument leaves its column empty.
		string eventLine =
				Convert.ToString(epochTimestamp)
				+ "," + (int)eventId
				+ "," + screen
				+ "," + element
				+ "," + value;

		EventRequest request = new EventRequest();
		request.Header = "ts,eventId,screen,element,value";
		request.Events = new List<string> { eventLine };
		Spitfire.QueueExecutor.QueueRequest(request);
	}

	public void LogCustomEvent(string eventName, TrackVars trackVars)
	{
		var request = new DavinciConnector.RequestRegisterCustomEvent { eventName = eventName }.TrackVars(trackVars);
        Spitfire.QueueExecutor.QueueRequest(request);
	}
}
