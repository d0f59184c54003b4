// Stand-in for NGUI (Tasharen Entertainment): EventDelegate, a call to a named method of a MonoBehaviour
// (found by reflection, missing parameters get their default value).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	MonoBehaviour mTarget;
	string mMethodName;

	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	void Execute()
	{
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return;
		MethodInfo m = FindMethod(mTarget.GetType(), mMethodName, -1);
		if (m == null)
		{
			Debug.Log("[NGUI] EventDelegate: no method " + mMethodName + " on " + mTarget.GetType().Name);
			return;
		}
		Invoke(mTarget, m, null);
	}

	/// <summary>Method by name on the type or its bases; paramCount -1 = any (fewest parameters wins).</summary>
	internal static MethodInfo FindMethod(Type type, string name, int paramCount)
	{
		for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
		{
			MethodInfo best = null;
			foreach (MethodInfo m in t.GetMethods(Flags))
			{
				if (m.Name != name) continue;
				int n = m.GetParameters().Length;
				if (paramCount >= 0 && n != paramCount) continue;
				if (best == null || n < best.GetParameters().Length) best = m;
			}
			if (best != null) return best;
		}
		return null;
	}

	/// <summary>Calls m on target; parameters not given get default values. Exceptions are not wrapped.</summary>
	internal static object Invoke(object target, MethodInfo m, object[] given)
	{
		ParameterInfo[] ps = m.GetParameters();
		object[] args = new object[ps.Length];
		for (int i = 0; i < ps.Length; i++)
		{
			if (given != null && i < given.Length) args[i] = given[i];
			else if (ps[i].HasDefaultValue) args[i] = ps[i].DefaultValue;
			else if (ps[i].ParameterType.IsValueType) args[i] = Activator.CreateInstance(ps[i].ParameterType);
		}
		return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count) break;
				if (list[i] != del) continue;
			}
			++i;
		}
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate d in list) if (d != null && d.Equals(ev)) return;
		list.Add(new EventDelegate(ev.mTarget, ev.mMethodName));
	}

	public override bool Equals(object obj)
	{
		EventDelegate d = obj as EventDelegate;
		return d != null && ReferenceEquals(mTarget, d.mTarget) && mMethodName == d.mMethodName;
	}

	public override int GetHashCode() { return (mMethodName ?? "").GetHashCode(); }
}
