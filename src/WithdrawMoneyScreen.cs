/*
 * Runs the withdrawal-eligibility screen. On construction it finds its UI objects and asks the
 * server for the user's email, PAN and bank verification status, then shows one panel per step
 * from the reply. Input fields copy their text into fields through value-change listeners, and the
 * submit handlers build serializable form objects from that state and send them through
 * webRequestHandler or the image uploaders. Status replies, the email reply, the upload error
 * handler and the bank reply all switch the same panel objects, so whichever runs last decides
 * what is shown. The classes after the screen are the JsonUtility payloads for those requests and
 * replies.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using Photon.Pun;
using NativeGalleryNamespace;
using UnityEngine.Events;
using System;

/// <summary>
/// The screen and webRequestHandler members used throughout come from the Screen base class, not
/// from this class.
/// </summary>
public class WithdrawMoneyScreen : Screen
{
    private Toggle mobileandEmailTab;
    private Toggle panTab;
    private Toggle accounTab;

    private Transform mobileContentHolder;
    private Transform panDetailsHolder;
    private Transform bankDetailsHolder;
    private string email;
    private Button verify;
    private GameObject linkSentToVerifyContainer;
    private GameObject emailNotVerifiedContainer;
    private GameObject emailverifiedContainer;
    private GameObject pancardtoupload;
    private GameObject panunderreviewholder;
    private GameObject panverified;
    private GameObject verifybank;
    private GameObject bankverified;
    private GameObject accountcardtoupload;
    private GameObject accountunderreview;
    private GameObject panErrorMsg;

    /// <summary>
    /// These three hold the latest status reply. The PAN and bank codes 0, 1 and 2 map to the
    /// upload, under-review and verified panels in OnresponseWithdraw; any other value switches no
    /// panel.
    /// </summary>
    private bool email_verify;
    private int pan_verify;
    private int bank_verify;
    private string fullName;
    private string pan_number;
    private string dateOfBirth;
    public TMP_Dropdown state;

    /// <summary>
    /// options is the dropdown's list as found at construction, and OnMenuSelected indexes into it.
    /// selectedOption's text is what the PAN form sends as state.
    /// </summary>
    private List<TMP_Dropdown.OptionData> options;
    TMP_Dropdown.OptionData selectedOption;
    private Button submitButtonPan;
    private Button submitButtonBank;
    private Button uploadpanimagebutton;
    private Button SendAgainButton;
    private Button RecheckEmailButton;
    private Button RecheckPANButton;
    private Button uploadaccountimagebutton;
    private Image panImage;
    private Image bankImage;
    /// <summary>
    /// Read through DataContainer on every access, so user_id, phone and email always come from the
    /// login response held at that moment.
    /// </summary>
    private LoginData loginData
    {
        get
        {
            return DataContainer.LoginResponse.response.data;
        }
    }
    /// <summary>
    /// WITHDRAW_URL is used only as a status check. PAN_URL is reached only through ImageUploader,
    /// while BANK_URL gets both the bank image upload and a separate JSON post.
    /// </summary>
    private readonly string WITHDRAW_URL = "https://service.example/dev_quiz/WebServices/withdrawCash";
    private readonly string VERIFYEMAIL_URL = "https://service.example/dev_quiz/WebServices/verifyEmail";
    private readonly string PAN_URL = "https://service.example/dev_quiz/WebServices/verifyPanDetailnew";
    private readonly string BANK_URL = "https://service.example/dev_quiz/WebServices/verifyBankDetail";
    private string accountNumber;
    private string retypeAccountNumber;
    private string ifscCode;
    private string bankName;
    private string branchName;
    private ProfilePictureHolder pancardImage;
    /// <summary>
    /// selectedImage and selectedBankImage hold the last loaded gallery picks and are what the
    /// submit handlers send. textureGloble is only logged.
    /// </summary>
    private Texture2D selectedImage;
    private Texture2D selectedBankImage;
    private Texture2D textureGloble;
    private TMP_InputField emailID; 
    private TMP_InputField fullNameField;
    private TMP_InputField panField;
    private TMP_InputField dob;
    private TMP_InputField accountNumberField;
    private TMP_InputField retypeAccountNumberField;
    private TMP_InputField IFSCcodeField;
    private TMP_InputField bankNameField;
    private TMP_InputField branchNameField;
    public static Texture2D panPicTexture;
    private PanPickHolder texture;
    private TextMeshProUGUI emailVerified;
    private Dialog dialog;

    /// <summary>
    /// Starts as an empty delegate so Invoke needs no null check. It fires on every status reply
    /// that reports bank code 2, so a subscriber can run once per recheck.
    /// </summary>
    public Action OnBankVerify = delegate { };

    /// <summary>
    /// Set from the bank submit reply and cleared only when a status reply returns bank code 2.
    /// </summary>
    private bool bankUnderReview;

    /// <summary>
    /// References must be found before the status request, because the reply handler switches the
    /// panels those lookups fill in.
    /// </summary>
    public WithdrawMoneyScreen(Transform screenContainer) : base(screenContainer)
    {
        FindAllReferences();
        CallWithdrawAPI();
    }

    private void FindAllReferences()
    {
        // GameObject.Find only returns active objects, so the dialogue container must be active in
        // the scene when this screen is built.
        dialog = new GenricDialogue(GameObject.Find("DialogueContainer").transform);


        // Every lookup is by object name, so renaming an object in the scene hierarchy breaks this
        // method at that line.
        mobileandEmailTab = screen.transform.Find("MobileandEmailTab", true).GetComponent<Toggle>();
        panTab = screen.transform.Find("PANTab", true).GetComponent<Toggle>();
        accounTab = screen.transform.Find("ACCOUNTTab", true).GetComponent<Toggle>();

        mobileContentHolder = screen.transform.Find("MobileContentHolder", true).GetComponent<Transform>();
        panDetailsHolder = screen.transform.Find("PANDetailsHolder", true).GetComponent<Transform>();
        bankDetailsHolder = screen.transform.Find("AccountDetailsHolder", true).GetComponent<Transform>();

        linkSentToVerifyContainer = screen.transform.Find("linksenttoveify", true).gameObject;
        emailNotVerifiedContainer = screen.transform.Find("emailnotverified", true).gameObject;
        emailverifiedContainer = screen.transform.Find("emailverified", true).gameObject;
        pancardtoupload = screen.transform.Find("pancardtoupload", true).gameObject;
        panunderreviewholder = screen.transform.Find("panunderreviewholder", true).gameObject;
        panverified = screen.transform.Find("panverified", true).gameObject;
        verifybank = screen.transform.Find("verifybank", true).gameObject;
        accountcardtoupload = screen.transform.Find("accountcardtoupload", true).gameObject;
        accountunderreview = screen.transform.Find("accountunderreview", true).gameObject;
        emailVerified = screen.transform.Find("email", true).GetComponent<TextMeshProUGUI>();
        bankverified = screen.transform.Find("bankverified", true).gameObject;

        SendAgainButton = screen.transform.Find("SendAgainButton", true).GetComponent<Button>();
        RecheckEmailButton = screen.transform.Find("RecheckEmail", true).GetComponent<Button>();
        RecheckPANButton = screen.transform.Find("RecheckPAN", true).GetComponent<Button>();
        panErrorMsg = screen.transform.Find("ImageMissingerror", true).gameObject;


        state = screen.transform.Find("Dropdown", true).GetComponent<TMP_Dropdown>();
        submitButtonPan = screen.transform.Find("submitbutton", true).GetComponent<Button>();
        submitButtonBank = screen.transform.Find("submitbuttonbank", true).GetComponent<Button>();
        uploadpanimagebutton = screen.transform.Find("uploadpanimagebutton", true).GetComponent<Button>();
        uploadaccountimagebutton = screen.transform.Find("uploadaccountimagebutton", true).GetComponent<Button>();

        // The phone number is written once here and is not refreshed by later status replies.
        screen.transform.Find("mobilenumtext", true).GetComponent<TextMeshProUGUI>().text = loginData.phone;

        emailID = screen.transform.Find("emailautofield", true).GetComponent<TMP_InputField>();
        verify = screen.transform.Find("Verify", true).GetComponent<Button>();
        fullNameField = screen.transform.Find("NameField", true).GetComponent<TMP_InputField>();
        panField = screen.transform.Find("PanField", true).GetComponent<TMP_InputField>();
        dob = screen.transform.Find("DOBField", true).GetComponent<TMP_InputField>();

        options = state.options;
        // Seeding selectedOption from the dropdown's current value lets a submit without touching
        // the dropdown still send a state. An empty options list makes this index throw.
        selectedOption = options[state.value];
        state.onValueChanged.AddListener(OnMenuSelected);

        accountNumberField = screen.transform.Find("AccountField", true).GetComponent<TMP_InputField>();
        retypeAccountNumberField = screen.transform.Find("RetypeAccountField", true).GetComponent<TMP_InputField>();
        IFSCcodeField = screen.transform.Find("ifscField", true).GetComponent<TMP_InputField>();
        bankNameField = screen.transform.Find("banknameField", true).GetComponent<TMP_InputField>();
        branchNameField = screen.transform.Find("branchField", true).GetComponent<TMP_InputField>();
    }
    /// <summary>
    /// The picker callback, not the return value, delivers the image. It sets selectedImage, and
    /// UploadPanCardImage ignores what is returned. A successful load relabels the upload button in
    /// green, while a failed load leaves selectedImage null, so the submit is refused.
    /// </summary>
    public Texture2D GetImage(int size)
    {
        // The previous pick is destroyed first. If the user cancels, selectedImage stays null, and
        // UpdatePanDetails will then refuse to submit.
        UnityEngine.Object.Destroy(selectedImage);
        selectedImage = null;

        NativeGallery.MediaPickCallback callback = delegate (string path)
        {
            if (path != null)
            {
                selectedImage = GetImageFromGallary(size, path);
                Debug.Log($"texture: {selectedImage}");
                    if (selectedImage == null)
                    {
                        Debug.Log("Zombie image is not found" + path);
                    }
                    else
                    {

                        var uploadPan = uploadpanimagebutton.GetComponentInChildren<TextMeshProUGUI>();
                        uploadPan.text = "Image Selected.";
                        uploadPan.color = Color.green;
                    }
            }
        };
        // The picker is filtered to the "image/png" MIME type.
        NativeGallery.GetImageFromGallery(callback, "Select a image", "image/png");
        return selectedImage;
    }
    /// <summary>
    /// Works like GetImage but fills selectedBankImage and relabels the bank upload button.
    /// </summary>
    public Texture2D GetImageBank(int size)
    {
        // The previous pick is destroyed first. If the user cancels, selectedBankImage stays null,
        // and UpdateBankDetails will send its blank placeholder instead.
        UnityEngine.Object.Destroy(selectedBankImage);
        selectedBankImage = null;

        NativeGallery.MediaPickCallback callback = delegate (string path)
        {
            if (path != null)
            {
                selectedBankImage = GetImageFromGallary(size, path);
                Debug.Log($"texture: {selectedBankImage}");
                    if (selectedBankImage == null)
                    {
                        Debug.Log("Zombie image is not found" + path);
                    }
                    else
                  {
                      var uploadBank = uploadaccountimagebutton.GetComponentInChildren<TextMeshProUGUI>();
                      uploadBank.text = "Image Selected.";
                      uploadBank.color = Color.green;
               }
           }
       };
       NativeGallery.GetImageFromGallery(callback, "Select a image", "image/png");
       return selectedBankImage;
    }
    /// <summary>
    /// With maxSize 512 from both callers, a larger image is scaled down to fit. The texture is
    /// kept readable because Unity can only encode readable textures, and both uploaders are set to
    /// JPG.
    /// </summary>
    Texture2D GetImageFromGallary(int maxSize, string path)
    {
        return NativeGallery.LoadImageAtPath(path, maxSize, markTextureNonReadable: false, generateMipmaps: true);
    }

    /// <summary>
    /// index is the dropdown's new value and is used directly as a position in the cached options
    /// list.
    /// </summary>
    private void OnMenuSelected(int index)
    {
        Debug.Log(index);
        selectedOption = options[index];
    }

    /// <summary>
    /// Also wired to both recheck buttons. Only user_id is sent, and the reply alone decides every
    /// panel state.
    /// </summary>
    private void CallWithdrawAPI()
    {
        WithdrawForm myForm = new WithdrawForm(loginData.user_id);
        webRequestHandler.Post(WITHDRAW_URL, JsonUtility.ToJson(myForm), OnresponseWithdraw);
    }

    private void OnresponseWithdraw(string json, bool success)
    {
        // On failure the method returns with no dialog, and every panel keeps its previous state.
        if (!success) return;
        JsonWithdrawResponseData response = JsonUtility.FromJson<JsonWithdrawResponseData>(json);
        Debug.Log("response: " + json);
        email_verify = response.response.data.email_verify;
        Debug.Log("email " + response.response.data.email_verify.ToString());
        pan_verify = response.response.data.pen_verify;
        bank_verify = response.response.data.bank_account_verify;
        Debug.Log($"verify bank status: {bank_verify}");

        // These two containers are only hidden here, never shown. For example, after a successful
        // SendEmail the link-sent panel is active. A recheck returning email_verify true turns it
        // off and shows the verified container, while an inactive container stays off whatever the
        // reply says.
        if (linkSentToVerifyContainer.activeInHierarchy)
        {
            linkSentToVerifyContainer.SetActive(!email_verify);
        }
        if (emailNotVerifiedContainer.activeInHierarchy)
        {
            emailNotVerifiedContainer.SetActive(!email_verify);
        }
        emailverifiedContainer.SetActive(email_verify);
        if (email_verify)
        {
            emailVerified.text = loginData.email;
        }

        // The PAN code is mapped to exactly one visible panel. For example, code 1 shows
        // panunderreviewholder and hides the upload and verified panels.
        if (pan_verify == 0)
        {
            pancardtoupload.SetActive(true);
            panunderreviewholder.SetActive(false);
            panverified.SetActive(false);
        }
        if (pan_verify == 1)
        {
            pancardtoupload.SetActive(false);
            panunderreviewholder.SetActive(true);
            panverified.SetActive(false);
        }
        if (pan_verify == 2)
        {
            pancardtoupload.SetActive(false);
            panunderreviewholder.SetActive(false);
            panverified.SetActive(true);
        }
        // The bankUnderReview flag keeps the bank panel on "under review" after an accepted submit,
        // even if a later status check still reports 0.
        if (bank_verify == 0 && !bankUnderReview)
        {
            // The bank form opens only after PAN code 2 and a verified email. For example, PAN
            // code 1, email verified and bank code 0 still show the verifybank prompt.
            if (pan_verify == 2 && email_verify)
            {
                verifybank.SetActive(false);
                accountcardtoupload.SetActive(true);
                accountunderreview.SetActive(false);
                bankverified.SetActive(false);
            }
            else
            {
                verifybank.SetActive(true);
                accountcardtoupload.SetActive(false);
                accountunderreview.SetActive(false);
                bankverified.SetActive(false);
            }
        }
        // This branch comes after the code-0 branch. When bankUnderReview is set, that branch was
        // skipped and this one shows the review panel.
        if (bank_verify == 1 || bankUnderReview)
        {
            verifybank.SetActive(false);
            accountcardtoupload.SetActive(false);
            accountunderreview.SetActive(true);
            bankverified.SetActive(false);
        }

        // Code 2 clears the local review flag, so later replies follow the server again, and it
        // notifies OnBankVerify subscribers.
        if (bank_verify == 2)
        {
            bankUnderReview = false;
            verifybank.SetActive(false);
            accountcardtoupload.SetActive(false);
            accountunderreview.SetActive(false);
            bankverified.SetActive(true);
            OnBankVerify.Invoke();

        }
    }

       /// <summary>
       /// The Verify and SendAgain buttons both send the email, and both recheck buttons rerun the
       /// status request. Each AddListener here has a matching RemoveListener in RemoveAllListners,
       /// and a handler without its pair would fire twice if listeners were added again.
       /// </summary>
       protected override void AddListeners()
       {
            base.AddListeners();
            mobileandEmailTab.onValueChanged.AddListener(OnTappedMobileTab);
            panTab.onValueChanged.AddListener(OnTappedPanTab);
            accounTab.onValueChanged.AddListener(OnTappedBankTab);
            verify.onClick.AddListener(SendEmail);
            submitButtonPan.onClick.AddListener(UpdatePanDetails);
            uploadpanimagebutton.onClick.AddListener(UploadPanCardImage);
            uploadaccountimagebutton.onClick.AddListener(UploadBankProofImage);
            submitButtonBank.onClick.AddListener(UpdateBankDetails);
            emailID.onValueChanged.AddListener(OnEmailValueChange);
            fullNameField.onValueChanged.AddListener(OnFullNameValueChange);
            panField.onValueChanged.AddListener(OnPanNumberChanged);
            dob.onValueChanged.AddListener(OnDOBChanged);
            accountNumberField.onValueChanged.AddListener(OnAccountNumberChanged);
            retypeAccountNumberField.onValueChanged.AddListener(OnRetypeAccountNumberValueChanged);
            IFSCcodeField.onValueChanged.AddListener(OnIFSCCodeValueChanged);
            bankNameField.onValueChanged.AddListener(OnBankNameValueChanged);
            branchNameField.onValueChanged.AddListener(OnBranchNameValueChanged);
            SendAgainButton.onClick.AddListener(SendEmail);
            RecheckEmailButton.onClick.AddListener(CallWithdrawAPI);
            RecheckPANButton.onClick.AddListener(CallWithdrawAPI);
    }

       protected override void RemoveAllListners()
       {
            base.RemoveAllListners();
            mobileandEmailTab.onValueChanged.RemoveListener(OnTappedMobileTab);
            panTab.onValueChanged.RemoveListener(OnTappedPanTab);
            accounTab.onValueChanged.RemoveListener(OnTappedBankTab);
            verify.onClick.RemoveListener(SendEmail);
            submitButtonPan.onClick.RemoveListener(UpdatePanDetails);
            uploadpanimagebutton.onClick.RemoveListener(UploadPanCardImage);
            uploadaccountimagebutton.onClick.RemoveListener(UploadBankProofImage);
            submitButtonBank.onClick.RemoveListener(UpdateBankDetails);
            emailID.onValueChanged.RemoveListener(OnEmailValueChange);
            fullNameField.onValueChanged.RemoveListener(OnFullNameValueChange);
            panField.onValueChanged.RemoveListener(OnPanNumberChanged);
            dob.onValueChanged.RemoveListener(OnDOBChanged);
            accountNumberField.onValueChanged.RemoveListener(OnAccountNumberChanged);
            retypeAccountNumberField.onValueChanged.RemoveListener(OnRetypeAccountNumberValueChanged);
            IFSCcodeField.onValueChanged.RemoveListener(OnIFSCCodeValueChanged);
            bankNameField.onValueChanged.RemoveListener(OnBankNameValueChanged);
            branchNameField.onValueChanged.RemoveListener(OnBranchNameValueChanged);
            RecheckEmailButton.onClick.RemoveListener(CallWithdrawAPI);
            RecheckPANButton.onClick.RemoveListener(CallWithdrawAPI);
            SendAgainButton.onClick.RemoveListener(SendEmail);
    }
     protected override string ScreenName
     {
         get { return "WithdrawMoney"; }
     }

    /// <summary>
    /// The address is only captured on change, so a field that is never edited leaves email null
    /// for SendEmail.
    /// </summary>
    private void OnEmailValueChange(string email)
    {
        this.email = email;
    }

    /// <summary>
    /// Sends the address last typed into emailID, not the login email. The reply handler switches
    /// the link-sent and not-verified panels.
    /// </summary>
    private void SendEmail()
    {
        VerifyEmailForm myform = new VerifyEmailForm(loginData.user_id, email);
            webRequestHandler.Post(VERIFYEMAIL_URL, JsonUtility.ToJson(myform), OnVerifyRequestProcessed);
    }
    private void OnFullNameValueChange(string fullName)
    {
        this.fullName = fullName;
    }

    /// <summary>
    /// The PAN, name and date of birth are stored as typed. The PAN form sends them without any
    /// local checks.
    /// </summary>
    private void OnPanNumberChanged(string pan_number)
    {
        this.pan_number = pan_number;
    }

    private void OnDOBChanged(string dateOfBirth)
    {
        this.dateOfBirth = dateOfBirth;
    }
    /// <summary>
    /// The account number and its retyped copy are only compared with each other in
    /// UpdateBankDetails. If neither field was ever edited, both are null and the comparison
    /// passes.
    /// </summary>
    private void OnAccountNumberChanged(string accountNumber)
    {
        this.accountNumber = accountNumber;
    }
    private void OnRetypeAccountNumberValueChanged(string retypeAccountNumber)
    {
        this.retypeAccountNumber = retypeAccountNumber;
    }
    private void OnIFSCCodeValueChanged(string ifscCode)
    {
        this.ifscCode = ifscCode;
    }
    private void OnBankNameValueChanged(string bankName)
    {
        this.bankName = bankName;
    }
    private void OnBranchNameValueChanged(string branchName)
    {
        this.branchName = branchName;
    }

    /// <summary>
    /// Each tab toggle shows its holder while on and hides it while off, so a toggle group
    /// switching tabs swaps the visible holder.
    /// </summary>
    private void OnTappedMobileTab(bool isON)
    {
        mobileContentHolder.gameObject.SetActive(isON);
    }
    private void OnTappedPanTab(bool isON)
    {
        panDetailsHolder.gameObject.SetActive(isON);
    }
    private void OnTappedBankTab(bool isON)
    {
        bankDetailsHolder.gameObject.SetActive(isON);
    }

    /// <summary>
    /// A transport failure shows a generic dialog and changes no panel. A reply with status true
    /// shows the link-sent panel and hides the not-verified one, while status false does the
    /// reverse and shows the server's message.
    /// </summary>
    private void OnVerifyRequestProcessed(string json, bool success)
    {
        if (!success)
        {
            dialog.Show("Something went wrong. Please try again.");
            return;
        }
        Debug.Log("json :" + json);
        JsonVerifyEmailResponseData response = JsonUtility.FromJson<JsonVerifyEmailResponseData>(json);

        linkSentToVerifyContainer.SetActive(response.response.status);
        emailNotVerifiedContainer.SetActive(!response.response.status);
        if (response.response.status == false)
        {
            Debug.Log("Tester OnVerifyRequestProcessed :" + response.response.message);
            dialog.Show(response.response.message);
        }
    }

    void PickImage(int maxSize)
    {
        NativeGallery.MediaPickCallback callback = delegate (string path)
        {
            if (path != null)
            {
                // Create Texture from selected image
                var texture = GetImageFromGallary(maxSize, path);
                if (texture == null)
                {
                    Debug.Log("Couldn't load texture from " + path);
                }
            }
        };
        NativeGallery.GetImageFromGallery(callback, "Select a image", "image/png");
    }

    /// <summary>
    /// The form fields go with the picture, which is sent as field "image" named "pancard". An
    /// error resets the PAN panel to upload and shows a dialog, while completion is only logged.
    /// </summary>
    private void UploadPANAPI(Texture2D myTexture, VerifyPanForm myform)
    {   
        Debug.Log("tester form 344760 ");
        ImageUploader.Initialize()
        .SetUrl(PAN_URL)
        .SetMyform(myform)
        .SetTexture(myTexture)
        .SetFieldName("image")
        .SetFileName("pancard")
        .SetType(ImageType.JPG)
        .OnError((error) =>
        {
            Debug.Log(error);
            pancardtoupload.SetActive(true);
            panunderreviewholder.SetActive(false);
            dialog.Show("Something went wrong. Please try again.");
        })
        .OnComplete((text) =>
        {
            Debug.Log(text);
        })
        .Upload();
    }
    private void UploadPanCardImage()
    {
        GetImage(512);
        Debug.Log($"GetImage called: {textureGloble}");
    }

    /// <summary>
    /// A picture is the only thing checked before submitting. Name, PAN, date of birth and state
    /// are taken from the captured values, and the form's image string is left empty because the
    /// picture goes as a separate file.
    /// </summary>
    private void UpdatePanDetails()
    {
        if (selectedImage == null)
        {
            panErrorMsg.SetActive(true);
            dialog.Show("Please upload image");
            return;
        }
        panErrorMsg.SetActive(false);
        Debug.Log("Zombie9999");
        VerifyPanForm myform = new VerifyPanForm(loginData.user_id, fullName, pan_number, dateOfBirth, selectedOption.text, "");
        Debug.Log("Zombie8888" );
        UploadPANAPI(selectedImage, myform);

        // The PAN panel switches to "under review" straight away, without waiting for the upload
        // to finish; a failed upload switches it back. The next status check corrects it from the server.
        pancardtoupload.SetActive(false);
        panunderreviewholder.SetActive(true);
    }

    private void OnVerifyPanRequestProcessed(string json, bool success)
    {
        JsonPanResponseData response = JsonUtility.FromJson<JsonPanResponseData>(json);
        pancardtoupload.SetActive(false);
        panunderreviewholder.SetActive(true);
        if (response.response.status == false)
        {
            Debug.Log("Tester OnVerifyPanRequestProcessed :" + response.response.message);
            dialog.Show(response.response.message);
        }
    }
    /// <summary>
    /// Sends the bank form with the picture as field "image" named "bankproof". Errors and
    /// completion are only logged, because the panel is driven by the JSON post's reply in
    /// OnVerifyBankRequestProcessed.
    /// </summary>
    private void UploadBankAPI(Texture2D myTexture, VerifyBankForm myBankform)
    {   
        Debug.Log("tester form 344760 ");
        ImageBankUploader.Initialize()
        .SetUrl(BANK_URL)
        .SetMyform(myBankform)
        .SetTexture(myTexture)
        .SetFieldName("image")
        .SetFileName("bankproof")
        .SetType(ImageBankType.JPG)
        .OnError((error) =>
        {
            Debug.Log(error);
        })
        .OnComplete((text) =>
        {
            Debug.Log(text);
        })
        .Upload();
    }

    private void UploadBankProofImage()
    {
        GetImageBank(512);
        Debug.Log($"GetImageBank called: {textureGloble}");
    }

    /// <summary>
    /// Only the captured account numbers are compared. The form itself is built from the fields'
    /// current text, so the sent account number is whatever accountNumberField shows.
    /// </summary>
    private void UpdateBankDetails()
    {
        if (accountNumber != retypeAccountNumber)
        {
            dialog.Show("Account number is not same !");
            return;
        }
        VerifyBankForm myform = new VerifyBankForm(loginData.user_id, accountNumberField.text, IFSCcodeField.text, bankNameField.text, branchNameField.text);
        Debug.Log($"{IFSCcodeField.text}");
        if (selectedBankImage == null)
            selectedBankImage = new Texture2D(100, 100);
        UploadBankAPI(selectedBankImage, myform);
        // The same form is also posted as plain JSON to BANK_URL, and only this reply updates the
        // bank panel and bankUnderReview.
        webRequestHandler.Post(BANK_URL, JsonUtility.ToJson(myform), OnVerifyBankRequestProcessed);

    }

    /// <summary>
    /// A transport failure shows a generic dialog and leaves the bank panels and review flag
    /// unchanged.
    /// </summary>
    private void OnVerifyBankRequestProcessed(string json, bool success)
    {
        if (!success)
        {
            dialog.Show("Something went wrong. Please try again.");
            return;
        }
        Debug.Log("tester bank uploaded" + json);
        JsonBankResponseData response = JsonUtility.FromJson<JsonBankResponseData>(json);
        // An accepted reply puts the bank panel under review and sets the local flag until a
        // status check returns 2; a refused one keeps the form for a resubmit.
        accountcardtoupload.SetActive(!response.response.status);
        accountunderreview.SetActive(response.response.status);
        bankUnderReview = response.response.status;
        if (response.response.status == false)
        {
            Debug.Log("Tester OnVerifyBankRequestProcessed :" + response.response.message);
            dialog.Show(response.response.message);
        }
    }
}

/// <summary>
/// JsonUtility uses public field names as JSON keys, so renaming user_id here or in any payload
/// below changes what the server receives.
/// </summary>
[Serializable]
public class WithdrawForm
{
    public int user_id;

    public WithdrawForm(int user_id)
    {
        this.user_id = user_id;
    }
}

[Serializable]
public class JsonWithdrawResponseData
{
    public JsonWithdrawResponse response;
}

/// <summary>
/// JsonUtility cannot fill a field typed object, so message stays unset. Only data is read from
/// this reply.
/// </summary>
[Serializable]
public class JsonWithdrawResponse
{
    public bool status;
    public object message;
    public JsonWithdrawData data;
}

/// <summary>
/// pen_verify and bank_account_verify carry the 0, 1 or 2 codes that select panels. The key names
/// must match the server's reply exactly, or the codes default to 0.
/// </summary>
[Serializable]
public class JsonWithdrawData
{
    public string mobile_no;
    public string email;
    public bool email_verify;
    public int pen_verify;
    public int bank_account_verify;
}

[Serializable]
public class VerifyEmailForm
{
    public int user_id;
    public string email;

    public VerifyEmailForm(int user_id, string email)
    {
        this.user_id = user_id;
        this.email = email;
    }
}

[Serializable]
public class JsonVerifyEmailResponseData
{
    public VerifyEmailResponse response;
}

[Serializable]
public class VerifyEmailResponse
{
    public bool status;
    public string message;
    public VerifyEmailData data;
}

/// <summary>
/// Has no fields, so any data object in the email reply is parsed and ignored.
/// </summary>
[Serializable]
public class VerifyEmailData
{
}

[Serializable]
public class ImageFormRequest
{
    public string data;
    public ImageFormRequestData image;
}

[Serializable]
public class ImageFormRequestData
{
    public string tmp_name;
    public int error;
    public string name;
    public string type;
    public int size;
}
/// <summary>
/// UpdatePanDetails always passes an empty image string, because the picture is attached separately
/// by the uploader.
/// </summary>
[Serializable]
public class VerifyPanForm
{
    public int user_id;
    public string pan_name;
    public string pan_number;
    public string date_of_birth;
    public string state;
    public string image;

    public VerifyPanForm(int user_id,string pan_name, string pan_number, string date_of_birth, string state, string image)
    {
        this.user_id = user_id;
        this.pan_name = pan_name;
        this.pan_number = pan_number;
        this.date_of_birth = date_of_birth;
        this.state = state;
        this.image = image;
    }
}

[Serializable]
public class JsonPanResponseData
{
    public JsonPanResponse response;
}

/// <summary>
/// Read only by OnVerifyPanRequestProcessed, which expects status and message in this shape.
/// </summary>
[Serializable]
public class JsonPanResponse
{
    public bool status;
    public string message;
    public JsonPanData data;
}

[Serializable]
    public class JsonPanData
    {
    }
/// <summary>
/// Carries no image field, because the bank picture is attached by ImageBankUploader and this form
/// alone is what the JSON post sends.
/// </summary>
[Serializable]
public class VerifyBankForm
{
    public int user_id;
    public string account_no;
    public string ifsc_code;
    public string bank_name;
    public string branch;

    public VerifyBankForm(int user_id, string account_no, string ifsc_code, string bank_name, string branch)
    {
        this.user_id = user_id;
        this.account_no = account_no;
        this.ifsc_code = ifsc_code;
        this.bank_name = bank_name;
        this.branch = branch;
    }
}

[Serializable]
public class JsonBankResponseData
{
    public JsonBankResponse response;
}

/// <summary>
/// status decides whether the bank panel goes under review and sets bankUnderReview, and message is
/// shown in a dialog when status is false.
/// </summary>
[Serializable]
public class JsonBankResponse
{
    public bool status;
    public string message;
    public JsonBankData data;
}

    [Serializable]
    public class JsonBankData
    {
    }
