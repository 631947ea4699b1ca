using UnityEngine;

/// <summary>
/// ConsoleProDebug class.
/// <para>Normal editor usage is to write ConsoleProDebug-enabled code then simply replace instances of Debug
/// with ConsoleProDebug to get quick benefit.</para>
/// </summary>
public static class ConsoleProDebug
{
	public static void Clear() {
	}

	/// <summary>
    /// Logs a message to the console that automatically sends itself to the selected Filter.
    /// </summary>
	public static void LogToFilter(string inLog, string inFilterName){
		// Console Pro reads the CPAPI line after the newline as a command. The filter name is
		// inserted unescaped, so it must not contain a double quote.
		Debug.Log(inLog+"\nCPAPI:{\"cmd\":\"Filter\" \"name\":\""+inFilterName+"\"}");
	}

	/// <summary>
	/// Creates a Watch tab and displays a message to it.
	/// </summary>
	public static void Watch(string inName, string inValue){
		Debug.Log(inName+" : "+inValue+"\nCPAPI:{\"cmd\":\"Watch\" \"name\":\""+inName+"\"}");
	}
}
