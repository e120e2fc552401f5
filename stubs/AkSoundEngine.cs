// Stand-in for the Wwise sound engine: each call prints what was asked of it, which is what a player would hear.
using System;
using UnityEngine;

public static class AkSoundEngine
{
    public static void SetState(string group, string state) => Console.WriteLine($"sound: state {group} = {state}");

    public static void SetRTPCValue(string name, float value) => Console.WriteLine($"sound: {name} = {value}");

    /// <summary>
    /// gameObject is ignored here; Wwise posts the event on that object.
    /// </summary>
    public static void PostEvent(string name, GameObject gameObject) => Console.WriteLine($"sound: event {name}");
}
