/*
 * Distinguishes two game modes by the fixed integer values zero and one.
 */
using UnityEngine;

public enum GameType
{
    Battle=0,
    Tournament=1
}
