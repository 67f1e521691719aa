using UnityEngine;
using System.Linq;

/// <summary>
/// This enum is used to specify the type of sound to be played
/// from a list of potential sources.
/// </summary>
public enum AudioType
{
    Soundtrack,
    CharacterSound1,
    CharacterSound2,
    PlatformHover,
    DeathSound,
    CrystalPickup,
    None
}

/// <summary>
/// This enum is specifies the playback type of an
/// audio object in a managed list.
/// </summary>
public enum AudioPlaybackType
{
    First,
    Random,
    Sequence
}
