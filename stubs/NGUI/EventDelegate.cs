// Stand-in for NGUI (Tasharen Entertainment): EventDelegate, a call to a named method of a MonoBehaviour
// (found by reflection like SendMessage, missing parameters get their default value).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	MonoBehaviour mTarget;
	string mMethodName;

	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	void Execute()
	{
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return;
		if (EngineLoop.Find(mTarget.GetType(), mMethodName) == null)
			Debug.Log("[NGUI] EventDelegate: no method " + mMethodName + " on " + mTarget.GetType().Name);
		else
			EngineLoop.Invoke(mTarget, mMethodName, null, true);
	}

	/// <summary>
	/// Unlike NGUI's version, this stub has no one-shot delegates, so running the list never
	/// removes an entry from it.
	/// </summary>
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
