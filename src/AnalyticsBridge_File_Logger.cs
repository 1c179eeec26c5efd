/// <summary>
/// Buffers analytics calls as comma-separated text lines in memory and writes them to a timestamped
/// .csv file when the session ends. startSession must run first, because it creates the buffer that
/// every logging method appends to. endSession then writes out whatever has accumulated. setData
/// stores nothing.
/// </summary>
public class AnalyticsBridge_File_Logger : IAnalyticsBridge
{
    private System.Text.StringBuilder fileContents;

    public AnalyticsBridge_File_Logger()
	{
		
	}

    public void startSession()
    {
        // Each session starts a new buffer, which drops any lines from an earlier session that
        // were not saved.
        fileContents = new System.Text.StringBuilder();
    }

    public void setData(System.Collections.Generic.Dictionary<string, string> data)
    {
    }

    public void logEvent(string eventName, bool isTimed)
    {
        fileContents.AppendLine(string.Format("{0}, StartTimedEvent, {1}", eventName, isTimed.ToString()));

	}

	public void logEventWithParameters(string eventName, System.Collections.Generic.Dictionary<string, string> parameters, bool isTimed, bool isDynamic = false)
    {
		string eventData = string.Empty;
		// Each pair adds ", key,value", so level=3 and coins=10 give ", level,3, coins,10"; an
		// empty dictionary adds nothing.
		foreach(var parameter in parameters)
        {
			eventData += ", " + parameter.Key + "," + parameter.Value;
		}
		
		fileContents.AppendLine(string.Format("{0}, IsTimedEvent, {1}, {2}", eventName, isTimed.ToString(), eventData));
	}

    public void endTimedEvent(string eventName)
    {
		fileContents.AppendLine(string.Format("{0}, EndTimedEvent", eventName));

	}

	public void endTimedEvent(string eventName, System.Collections.Generic.Dictionary<string, string> parameters)
    {
		string eventData = string.Empty;
		foreach (var parameter in parameters)
		{
			eventData += ", " + parameter.Key + "," + parameter.Value;
		}

		fileContents.AppendLine(string.Format("{0}, EndTimedEvent, {1}", eventName, eventData));
	}

    public void endSession()
    {
		string filePath = UnityEngine.Application.dataPath + "/../../Documents/FarmCubes/" + System.DateTime.Now.ToString("yyyy-dd-M--HH-mm-ss") + ".csv";
		// Creates any missing folders on the path, so the write below does not fail when the
		// folder is absent.
		System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
		System.IO.File.WriteAllText(filePath, fileContents.ToString());
		UnityEngine.Debug.Log("Analytics log saved to file : " + filePath);
	}
}
