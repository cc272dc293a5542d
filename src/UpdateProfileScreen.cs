/*
 * Lets the user view and edit profile details. On construction it locates the input widgets,
 * caches the state dropdown's options and current choice, and requests the stored personal
 * details. The reply fills the widgets, is copied into DataContainer.LoginResponse and is written
 * to the login data file. The update button posts the edited fields together with the email and
 * phone held in the login data. A successful reply triggers a fresh personal-details request, so
 * the widgets and the saved file are reloaded from the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpdateProfileScreen : Screen
{
    public TMP_Dropdown state;
    private List<TMP_Dropdown.OptionData> options;
    /// <summary>
    /// Holds the state option sent on update. It starts at the dropdown's initial value and changes
    /// only through OnMenuSelected.
    /// </summary>
    private TMP_Dropdown.OptionData selectedOption;
    Dialog dialog;

    private LoginData loginData => DataContainer.LoginResponse.response.data;

    private readonly string UPDATE_PROFILE_URL = "https://quiz.example/dev_quiz/WebServices/updatePersonalDetails";
    private readonly string PERSONAL_INFO_URL = "https://quiz.example/dev_quiz/WebServices/personal_details";
    private readonly string UserInfoPath = Path.Combine(Application.persistentDataPath, "UnserInfo.dat");
    

    private Button UpdateButton;
    private TMP_InputField name;
    private TextMeshProUGUI email;
    private TextMeshProUGUI mobileNum;
    private TMP_InputField dateofbirth;
    private TMP_Dropdown gend;
    private TMP_InputField addres;
    private TMP_InputField cityname;
    private TMP_InputField pin;
    private TMP_InputField countryname;

    public UpdateProfileScreen(Transform screenContainer) : base(screenContainer)
    {
        dialog = new GenricDialogue(GameObject.Find("DialogueContainer").transform);
        UpdateButton = screen.transform.Find("UpdateButton", true).GetComponent<Button>();
        name = screen.transform.Find("NameField", true).GetComponent<TMP_InputField>();
        email = screen.transform.Find("Email", true).GetComponent<TextMeshProUGUI>();
        mobileNum = screen.transform.Find("Mobile", true).GetComponent<TextMeshProUGUI>();
        dateofbirth = screen.transform.Find("DOBField", true).GetComponent<TMP_InputField>();
        gend = screen.transform.Find("GenderField", true).GetComponent<TMP_Dropdown>();
        addres = screen.transform.Find("AddressField", true).GetComponent<TMP_InputField>();
        cityname = screen.transform.Find("CityField", true).GetComponent<TMP_InputField>();
        pin = screen.transform.Find("pincodefield", true).GetComponent<TMP_InputField>();
        state = screen.transform.Find("Dropdown", true).GetComponent<TMP_Dropdown>();
        // The options list is cached once, so the index lookups below assume the dropdown's
        // options are not replaced later.
        options = state.options;
        selectedOption = options[state.value];
        countryname = screen.transform.Find("CountryField", true).GetComponent<TMP_InputField>();

        PersonalInfoRequest();
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        UpdateButton.onClick.AddListener(PutUpdateProfileData );
        state.onValueChanged.AddListener(OnMenuSelected);

    }

    
    protected override void RemoveAllListners()
    {
        base.RemoveAllListners();
        UpdateButton.onClick.RemoveListener(PutUpdateProfileData);
        state.onValueChanged.RemoveListener(OnMenuSelected);
    }


    private void OnMenuSelected(int index)
    {
        // Runs whenever the dropdown value changes, including when SetUIData assigns state.value
        // while listeners are attached, so selectedOption follows the loaded state.
        selectedOption = options[index];
    }

    private void PersonalInfoRequest()
    {
        PersonalInfoForm form = new PersonalInfoForm(loginData.user_id,loginData.language);

        webRequestHandler.Post(PERSONAL_INFO_URL, JsonUtility.ToJson(form), OnPersonalInfoResponceRecieved);
    }

    private void OnPersonalInfoResponceRecieved(string json, bool success)
    {
        Debug.Log("Sam : " + json);
        if (!success) return;
        var data = JsonUtility.FromJson<JsonPerosnalDetailsResponseData>(json);
        PerosnalDetailsData perosnalDetails = data.response.data;
        // The widgets are filled before the login data is touched. A gender string that Enum.Parse
        // cannot match throws inside SetUIData, so the copy and the save below do not run.
        SetUIData(data.response.data);
        // file save section update
        DataContainer.LoginResponse.response.data.full_name = perosnalDetails.name;
        DataContainer.LoginResponse.response.data.email = perosnalDetails.email;
        DataContainer.LoginResponse.response.data.date_of_bith = perosnalDetails.dob;
        DataContainer.LoginResponse.response.data.phone = perosnalDetails.phone;
        DataContainer.LoginResponse.response.data.address = perosnalDetails.address;
        DataContainer.LoginResponse.response.data.city = perosnalDetails.city;
        DataContainer.LoginResponse.response.data.country = perosnalDetails.country;
        DataContainer.LoginResponse.response.data.postal_code = perosnalDetails.pincode;   
        // Gender arrives as a name and is stored as the numeric value of the matching Gender
        // member, with case ignored.
        DataContainer.LoginResponse.response.data.gender = (int)Enum.Parse(typeof(Gender),perosnalDetails.gender, true);
        DataContainer.LoginResponse.response.data.state = perosnalDetails.state;

        // Writes the whole login response, now holding the fresh details, to the file path
        // OTPScreen uses for login data.
        SaveDataController.Instance.WriteData(DataContainer.LoginResponse, OTPScreen.LOGIN_DATA_FILE_PATH);
    }

    private void PutUpdateProfileData()
    {
        // Email and mobile come from loginData rather than the widgets, which are text labels, not
        // input fields. Gender is sent as the Gender member name for the dropdown index, and
        // sms_notify is always "true".
        UpdateProfileform form = new UpdateProfileform(loginData.user_id, loginData.language,  name.text, loginData.email, dateofbirth.text, loginData.phone,
            addres.text, cityname.text, selectedOption.text, countryname.text,  pin.text, Enum.GetName(typeof(Gender), gend.value), "true");
        Debug.Log(Enum.GetName(typeof(Gender), gend.value));
        webRequestHandler.Post(UPDATE_PROFILE_URL, JsonUtility.ToJson(form), OnUpdateRequestProcessed);
    }
    private void OnUpdateRequestProcessed(string json, bool success)
    {
        if (!success)
        {
            // A failed request leaves the form as edited and only shows a generic message.
            dialog.Show("Something went wrong. Please try again.");
            return;
        }
        var data = JsonUtility.FromJson<JsonUpdateProfileResponseData>(json);      
        // Re-fetching after a successful update reloads the widgets and the saved login data with
        // what the server now holds. The message dialog is shown right away, without waiting for
        // that reply.
        PersonalInfoRequest();
        dialog.Show(data.response.message);
    }

    protected override string ScreenName => "UpdateProfile";

  
    void SetUIData(PerosnalDetailsData data)
    {

        name.text = data.name;
        email.text = data.email;
        mobileNum.text = data.phone;
        dateofbirth.text = data.dob;
        // The dropdown index is set to the enum's numeric value, so the gender options must be
        // listed in the same order as Gender's values.
        gend.value =(int)Enum.Parse(typeof(Gender),data.gender, true);
        addres.text = data.address;
        cityname.text = data.city;
        pin.text = data.pincode;
        countryname.text = data.country;
        // FindIndex returns -1 when the state name is not among the cached options.
        state.value = options.FindIndex(x => x.text == data.state);


    }
}


#region Request & Responses

//Personal info
[Serializable]
public class PersonalInfoForm
{
    public int user_id;
    public string language;

    public PersonalInfoForm(int id, string lang)
    {
        this.user_id = id;
        this.language = lang;
    }
}


[Serializable]
public class JsonPerosnalDetailsResponseData
{
    public PerosnalDetailsResponse response;
}

[Serializable]
public class PerosnalDetailsResponse
{
    public bool status;
    public string message;
    public PerosnalDetailsData data;
}

[Serializable]
public class PerosnalDetailsData
{
    public string name;
    public string email;
    public string dob;
    public string phone;
    public string address;
    public string city;
    public string state;
    public string country;
    public string pincode;
    public string team_name;
    public string gender;
    public bool sms_notify;
}


//Update Profile
[Serializable]
public class UpdateProfileform
{
    /// <summary>
    /// JsonUtility writes these public fields under their own names, so a rename changes the JSON
    /// key that is sent.
    /// </summary>
    public int user_id;
    public string language;
    public string name;
    public string email;
    public string date_of_birth;
    public string mobile;
    public string address;
    public string city;
    public string state;
    public string country;
    public string pincode;
    public string gender;
    public string sms_notify;


    /// <summary>
    /// Arguments are assigned in declaration order. PutUpdateProfileData passes them by position,
    /// so the state argument receives the dropdown text and the gender argument receives the enum
    /// name.
    /// </summary>
    public UpdateProfileform(int user_id, string language,  string name, string email, string date_of_birth, string mobile, 
        string address, string city, string state, string country, string pincode, string gender, string sms_notify) {
        this.user_id = user_id;
        this.language = language;
        this.name = name;
        this.email = email;
        this.date_of_birth = date_of_birth;
        this.mobile = mobile;
        this.address = address;
        this.city = city;
        this.state = state;
        this.country = country;
        this.pincode = pincode;
        this.gender = gender;
        this.sms_notify = sms_notify;
    }
}


[Serializable]
public class JsonUpdateProfileResponseData
{
    public UpdateProfileResponse response;
}

[Serializable]
public class UpdateProfileResponse
{
    public bool status;
    public string message;
    public UpdateProfileData data;
}

[Serializable]
public class UpdateProfileData
{
    public int id;
    public object username;
    public string first_name;
    public string last_name;
    public int role_id;
    public string email;
    public string phone;
    public string password;
    public string team_name;
    public string date_of_bith;
    public int gender;
    public string country;
    public string state;
    public string city;
    public int postal_code;
    public string address;
    public string image;
    public object fb_id;
    public object google_id;
    public string refer_id;
    public string otp;
    public DateTime otp_time;
    public int is_login;
    public object last_login;
    public string device_id;
    public string device_type;
    public object module_access;
    public object current_password;
    public string language;
    public string cash_balance;
    public string winning_balance;
    public string bonus_amount;
    public string coin_balance;
    public int status;
    public int is_updated;
    public int email_verified;
    public string verify_string;
    public bool sms_notify;
    public object createdby;
    public DateTime created;
    public DateTime modified;
    public object bot_type;
    public string full_name;
}


#endregion
