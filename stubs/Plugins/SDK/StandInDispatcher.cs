// Part of the SDK stand-ins (no SDK of its own): runs the stand-in SDKs' answers on a later engine frame, as the native SDKs answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class StandInDispatcher : MonoBehaviour
{
    static StandInDispatcher instance;
    static readonly List<(int frame, Action action)> queue = new List<(int, Action)>();

    // Runs the action on the next engine frame (dropped if the engine is reset first).
    public static void Post(Action action)
    {
        if (action == null) return;
        if (instance == null)
        {
            var go = new GameObject("[StandInDispatcher]");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            instance = go.AddComponent<StandInDispatcher>();
        }
        queue.Add((Time.frameCount, action));
    }

    public static int Pending { get { return queue.Count; } }
    public static void Clear() { queue.Clear(); }

    void Update()
    {
        int frame = Time.frameCount;
        var due = queue.FindAll(e => e.frame < frame);
        if (due.Count == 0) return;
        queue.RemoveAll(e => e.frame < frame);
        foreach (var e in due)
        {
            try { e.action(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            queue.Clear();
        }
    }
}
