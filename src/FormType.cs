/*
 * Names form kinds with fixed integer values, keeping int casts stable.
 */
using UnityEngine;

public enum FormType
{
    BattleList = 0,
    TournamentList = 1,

    Quetions = 2,
    Login = 3,
    VerifyOTP = 4,
    ResendOTP = 5,
    Registeration = 6,
    Profile = 7,
    oppProfile = 8,
    Result = 9
}
