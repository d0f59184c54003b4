// Stand-in for NGUI (Tasharen Entertainment): EventDelegate, a call to a named method of a MonoBehaviour
// (found by reflection, missing parameters get their default value) or to a plain Callback.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	string mMethodName;
	public bool oneShot;
	Callback mCallback;

	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	public MonoBehaviour target { get { return mTarget; } }
	public string methodName { get { return mCallback != null ? mCallback.Method.Name : mMethodName; } }
	public bool isValid { get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

	public bool Execute()
	{
		if (mCallback != null) { mCallback(); return true; }
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		MethodInfo m = FindMethod(mTarget.GetType(), mMethodName, -1);
		if (m == null)
		{
			Debug.Log("[NGUI] EventDelegate: no method " + mMethodName + " on " + mTarget.GetType().Name);
			return false;
		}
		Invoke(mTarget, m, null);
		return true;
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
				if (del.oneShot) { list.RemoveAt(i); continue; }
			}
			++i;
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
		EventDelegate ed = new EventDelegate(callback);
		ed.oneShot = oneShot;
		list.Add(ed);
		return ed;
	}
	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev != null && ev.oneShot); }
	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate d in list) if (d != null && d.Equals(ev)) return;
		EventDelegate copy = new EventDelegate { mTarget = ev.mTarget, mMethodName = ev.mMethodName, mCallback = ev.mCallback, oneShot = oneShot };
		list.Add(copy);
	}
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		list.Clear();
		return Add(list, callback);
	}
	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		Add(list, del);
	}
	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++) if (list[i] != null && list[i].Equals(ev)) { list.RemoveAt(i); return true; }
		return false;
	}

	bool Equals(Callback cb) { return mCallback != null && cb != null && mCallback.Equals(cb); }

	public override bool Equals(object obj)
	{
		if (obj == null) return false;
		Callback cb = obj as Callback;
		if (cb != null) return Equals(cb);
		EventDelegate d = obj as EventDelegate;
		if (d == null) return false;
		if (mCallback != null || d.mCallback != null) return mCallback != null && d.mCallback != null && mCallback.Equals(d.mCallback);
		return ReferenceEquals(mTarget, d.mTarget) && mMethodName == d.mMethodName;
	}

	public override int GetHashCode() { return mCallback != null ? mCallback.GetHashCode() : (mMethodName ?? "").GetHashCode(); }

	public override string ToString()
	{
		if (mCallback != null) return mCallback.Method.Name;
		return (mTarget != null ? mTarget.GetType().Name : "<null>") + "/" + mMethodName;
	}
}
