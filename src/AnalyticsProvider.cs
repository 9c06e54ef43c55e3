/*
 * Base provider whose virtual hooks do nothing. AnalyticsController holds subclasses such as
 * UnityAnalyticsProvider and calls these hooks.
 */
using System.Collections.Generic;

public class AnalyticsProvider
{
	public AnalyticsProvider()
	{
	}
	public virtual void bootstrap(){
	}
	
	public virtual void setUserID(string userID)
	{
	}

	public virtual void logEvent(string eventType, Dictionary<string,object> eventData)
	{
	}
	public virtual void setUserProperty(string propertyName, string propertyValue)
	{
	}
}
