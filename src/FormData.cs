/*
 * Six plain data holders, one per request. Each constructor only copies its arguments into public
 * fields and checks nothing, so a null string stays null. Because the classes are [Serializable]
 * with public fields, a serializer of public fields writes the field names as keys, not the
 * parameter names, so renaming a field changes the request.
 */
using System;

// Request bodies for the game's web services. Each carries its FormType as the number the enum
// gives it, in form_type.

[Serializable]
public class ProfilePicData
{
    public int form_type;
    public string user_id;
    public int version_code;
    public string language;

    public ProfilePicData(FormType formType, string userId, int versionCode, string language)
    {
        this.form_type = (int)formType;
        this.user_id = userId;
        this.version_code = versionCode;
        this.language = language;
    }
}

[Serializable]
public class BattleListFormData
{
    public int form_type;
    public string language;

    /// <summary>
    /// The only class with neither a user id nor a battle id: it holds just the form type and the
    /// language.
    /// </summary>
    public BattleListFormData(FormType formType, string language)
    {
        this.form_type = (int)formType;
        this.language = language;
    }
}

[Serializable]
public class TournamentListFormData
{
    public int form_type;
    /// <summary>
    /// user_id is an int here but a string in the other classes that have one, so a serializer
    /// writes it as a number, not as quoted text.
    /// </summary>
    public int user_id;
    public string language;

    public TournamentListFormData(FormType formType, int userId, string language)
    {
        this.form_type = (int)formType;
        this.user_id = userId;
        this.language = language;
    }
}

[Serializable]
public class QuestionsFormData
{
    public int form_type;
    public int battle_id;
    public string user_id;
    public string language;

    public QuestionsFormData(FormType formType, int battleId, string userId, string language)
    {
        this.form_type = (int)formType;
        this.battle_id = battleId;
        this.user_id = userId;
        this.language = language;
    }
}

[Serializable]
public class TournamentQuestionsFormData
{
    public int form_type;
    /// <summary>
    /// The id goes under tournament_id, not under battle_id as in QuestionsFormData.
    /// </summary>
    public int tournament_id;
    public string user_id;
    public string language;

    public TournamentQuestionsFormData(FormType formType, int tournamentId, string userId, string language)
    {
        this.form_type = (int)formType;
        this.tournament_id = tournamentId;
        this.user_id = userId;
        this.language = language;
    }
}

[Serializable]
public class ResultFormData
{
    public int form_type;
    public int battle_id;
    public string user_id;
    public int score;
    public int status;
    public string room_id;

    public ResultFormData(FormType formType, int battleId, string userId, int score, int status, string roomName)
    {
        this.form_type = (int)formType;
        this.battle_id = battleId;
        this.user_id = userId;
        this.score = score;
        this.status = status;
        // The roomName argument is stored under the key room_id.
        this.room_id = roomName;
    }
}
