// Stand-in for the PlayMaker state-machine component; the host says what each event does (Unity engine is not available here).
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    public static List<PlayMakerFSM> FsmList { get; } = new List<PlayMakerFSM>();

    public string FsmName { get; set; } = "FSM";
    public Dictionary<string, Action> Events = new Dictionary<string, Action>();

    private void Awake() => FsmList.Add(this);

    private void Start() => SendEvent("START");

    private void OnDestroy() => FsmList.Remove(this);

    public void SendEvent(string eventName)
    {
        if (Events.TryGetValue(eventName, out var action)) action();
    }
}
