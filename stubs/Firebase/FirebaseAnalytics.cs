// Stand-in for Firebase Analytics (Firebase Unity SDK): every event is written to the log as
// "[Firebase] <event> <name>=<value> ...".
using System.Text;

namespace Firebase.Analytics
{
	public class Parameter
	{
		readonly string name, value;
		public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
		public override string ToString() { return name + "=" + value; }
	}

	public static class FirebaseAnalytics
	{
		public static void LogEvent(string name) { Write(name, null); }

		public static void LogEvent(string name, string parameterName, string parameterValue)
		{
			Write(name, new[] { new Parameter(parameterName, parameterValue) });
		}

		public static void LogEvent(string name, params Parameter[] parameters) { Write(name, parameters); }

		/// <summary>
		/// Only writes to the Unity console; unlike Firebase Analytics, nothing is recorded or
		/// sent.
		/// </summary>
		static void Write(string name, Parameter[] parameters)
		{
			StringBuilder sb = new StringBuilder("[Firebase] ").Append(name);
			if (parameters != null) foreach (Parameter p in parameters) if (p != null) sb.Append(' ').Append(p);
			UnityEngine.Debug.Log(sb.ToString());
		}
	}
}
