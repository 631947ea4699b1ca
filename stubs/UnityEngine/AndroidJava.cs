// Stand-in for the Unity engine's Android Java bridge (AndroidJavaObject). This is a desktop player with no Java
// VM: no Java code runs; each call is written to the log and returns the type's default.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string m_ClassName;

		public AndroidJavaObject(string className) { m_ClassName = className; }

		public void Call(string methodName, params object[] args) { Debug.Log("AndroidJavaObject (no Java VM): " + m_ClassName + "." + methodName); }

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Call(methodName, args);
			return default;
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Call(methodName, args);
			return typeof(ReturnType) == typeof(AndroidJavaObject) ? (ReturnType)(object)this : default;
		}
	}
}
