/*
 * Serializable response holding a status flag, a message and tournament player records.
 */
using System.Collections.Generic;

[System.Serializable]
public class TournamentResultResponse
{
	public bool status;
	public string message;
	public List<TournamentPlayerData> data;
}
