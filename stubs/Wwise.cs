// Stand-in for the Wwise sound engine's Unity API: keeps the loaded banks, the current states, the
// RTPC values and a log of the posted events with their object's name, and prints each call.
// No sound is played.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    public static readonly List<(string eventName, string objectName)> Events = new List<(string, string)>();
    public static readonly Dictionary<string, string> States = new Dictionary<string, string>();
    public static readonly Dictionary<string, float> RTPCs = new Dictionary<string, float>();
    static uint s_playingId;

    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
    {
        Events.Add((in_pszEventName, in_gameObjectID.name));
        Console.WriteLine($"Wwise: PostEvent {in_pszEventName} on {in_gameObjectID.name}");
        return ++s_playingId;
    }

    public static void SetState(string in_pszStateGroup, string in_pszState)
    {
        States[in_pszStateGroup] = in_pszState;
        Console.WriteLine($"Wwise: SetState {in_pszStateGroup} {in_pszState}");
    }

    public static void SetRTPCValue(string in_pszRtpcName, float in_value)
    {
        RTPCs[in_pszRtpcName] = in_value;
        Console.WriteLine($"Wwise: SetRTPCValue {in_pszRtpcName} {in_value}");
    }

    internal static void Reset()
    {
        Events.Clear();
        States.Clear();
        RTPCs.Clear();
        AkBankManager.Banks.Clear();
    }
}

public static class AkBankManager
{
    public static readonly List<string> Banks = new List<string>();

    public static void LoadBank(string name, bool decodeBank, bool saveDecodedBank)
    {
        Banks.Add(name);
        Console.WriteLine($"Wwise: LoadBank {name}");
    }
}
