// Stand-in for the TapDB analytics SDK (global static TapDB): nothing is sent; each event is written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TapDB
{
	public static void onEvent(string eventName, Dictionary<string, object> properties)
	{
		Debug.Log("TapDB " + eventName + " " + string.Join(",", properties.Select(p => p.Key + "=" + p.Value)));
	}
}
