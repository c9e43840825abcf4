/*
 * Empty CharacterEvent subtype; its type alone selects the cached instance and listeners.
 */
using UnityEngine;

public class CharacterDamageEvent : CharacterEvent {
}
