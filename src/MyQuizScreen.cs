/*
 * Lists the player's past quizzes. The constructor loads the card prefab, wires the back button to
 * newBack and posts the user id and language to the server right away. On a successful reply the
 * JSON is parsed into the serializable response classes below, and one card per entry is created
 * under CardsContainer and filled through MyQuizCardScript.SetData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class MyQuizScreen : Screen {
    private readonly GameObject myQuizPrefab;
    private readonly Transform cardsContainer;
    /// <summary>
    /// Read from DataContainer on each access, so it reflects the current login response.
    /// </summary>
    private LoginResponceData data => DataContainer.LoginResponse;
    private readonly string MYQUIZ_URL = "https://quiz.example/dev_quiz/WebServices/myquiz";


    public Action newBack = () => { };

    public MyQuizScreen(Transform screenContainer) : base(screenContainer) {
        myQuizPrefab = Resources.Load<GameObject>("MyquizCard");
        cardsContainer = screen.transform.Find("CardsContainer", true);
        screen.transform.Find("Back", true).GetComponent<Button>().onClick.AddListener(() =>
        {

            newBack.Invoke();


        });
        FetchMyQuizData();
    }

    private void FetchMyQuizData() {
       
        var form = new MyQuizForm(data.response.data.user_id, data.response.data.language);
        webRequestHandler.Post(MYQUIZ_URL, JsonUtility.ToJson(form), OnMyQuizRequestProcessed);

    }

    private void OnMyQuizRequestProcessed(string json, bool success) {
        // A failed request leaves the cards as they were and shows no message.
        if (!success) return;

        JsonMyQuizResponseData response = JsonUtility.FromJson<JsonMyQuizResponseData>(json);
        PopulateCards(response);
    }

    private void PopulateCards(JsonMyQuizResponseData data) {
        
        
            // Clearing first keeps a repeated fetch from doubling the cards; an empty data list
            // leaves the container empty.
            cardsContainer.DestroyAllChildren();
        

                data.response.data.ForEach(x => 
                UnityEngine.Object.Instantiate(myQuizPrefab, cardsContainer).GetComponent<MyQuizCardScript>().SetData(x));
        
    }



    protected override string ScreenName => "MyQuizScreen";
}


/// <summary>
/// Field names match the JSON keys, because JsonUtility writes and reads public fields by name.
/// </summary>
[Serializable]
public class MyQuizForm
{
    public int user_id;
    public string language;
    public MyQuizForm(int user_id, string language)
    {
        this.user_id = user_id;
        this.language = language;
    }
}



[Serializable]
public class JsonMyQuizResponseData {
    public MyQuizResponse response;
}

[Serializable]
public class MyQuizResponse {
    public bool status;
    public string message;
    public System.Collections.Generic.List<MyQuizData> data; 
}

[Serializable]
public class MyQuizData {
    public string type;
    public string name;
    public string winning_amount;
    public string winning_type;
    public string datetime;
    public string tournament_type;
    public string rank;
}
