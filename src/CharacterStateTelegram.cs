/*
 * Serializable telegram holding one private State value, kept by Unity through its SerializeField
 * attribute.
 */
using UnityEngine;
using System;

/// <summary>
/// キャラクターステート用、テレグラム
/// </summary>
[Serializable]
public class CharacterStateTelegram
{
    [SerializeField]
    private State _state;

    public enum State
    {
        None = 0,
        Attack,
        AttackMotionPlay,
        AttackImpact,
        Damange,
        Death,
        Wall,
        Wait,
    }
}
