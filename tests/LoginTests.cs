/*
 * Drives login, registration and OTP entry with scripts cut from GameRun.Login. It checks the
 * dumps, the request bodies in the backend log and the files in the phone directory. Variants such
 * as "refused" and "wrong-otp" change the backend's replies. Deleting a reply file from DataDir
 * makes that request fail, and the game is expected to show its generic error. The last test
 * relaunches on the same phone directory: the saved login must skip the Login request, and signing
 * out must delete both saved files.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// Login by phone number, registration, the OTP and the saved login.
public class LoginTests
{
    /// <summary>
    /// Start ends after clicking English and Next, before the phone number is typed. ToOtp ends
    /// after waiting for the OTP screen, before the OTP is typed.
    /// </summary>
    static readonly string Start = GameRun.Login.Split("type")[0], ToOtp = GameRun.Login.Split("type OTPScreen")[0];

    [Fact]
    public void LoginOpensTheOtpScreenOrShowsTheRefusal()
    {
        using var run = new GameRun();
        Assert.Contains("OTPScreen \"Enter the OTP sent to\"\n    PhoneNumber \"+91 9876543210\"", run.Play(ToOtp + "show\n"));
        // The Login body sends the phone number as user_name, with the chosen language.
        Assert.Contains("Login 200 {\"user_name\":\"9876543210\",\"language\":\"en\"}", run.Log);

        using var refused = new GameRun("refused");
        // The refused variant never reaches the OTP screen, so the script waits for the dialogue
        // instead.
        var screen = refused.Play(ToOtp.Replace("until OTPScreen", "until GenricDialogue") + "show\n");
        Assert.Contains("GenricDialogue\n    Message \"Invalid Mobile Number Or User Not Registered.\"", screen);
        Assert.DoesNotContain("OTPScreen", screen);
    }

    [Fact]
    public void SignUpOpensTheOtpScreenOrShowsTheRefusalAndSendsNothingForABadMobile()
    {
        // Fills every field, registers, then waits either a fixed second or for a screen, and
        // dumps once.
        static string SignUp(string mobile, string until) => "type RegistrationScreen/UserName Rahul\ntype RegistrationScreen/Email rahul@mail.example\n"
            + $"type RegistrationScreen/MobileNumber {mobile}\ntype RegistrationScreen/PromoCode FRIEND10\nclick RegistrationScreen/RegisterButton\n{until}\nshow\n";
        var register = Start + "click LoginScreen/RegisterButton\n";
        using var run = new GameRun();
        // "98765x" is not a valid mobile, so the first attempt only shows a dialogue. The valid
        // second attempt reaches the OTP screen.
        var shows = run.Play(register + SignUp("98765x", "wait 1") + SignUp("9876543210", "until OTPScreen")).Split("Canvas\n");
        Assert.Contains("RegistrationScreen \"Register\"", shows[1]);
        Assert.Contains("GenricDialogue\n    Message \"Please enter a valid mobile number\"", shows[1]);
        Assert.Contains("OTPScreen \"Enter the OTP sent to\"\n    PhoneNumber \"+91 9876543210\"", shows[2]);
        // Only the valid attempt sends a request, so SignUp appears once. The body carries the
        // mobile as a number and an empty password.
        Assert.Single(Regex.Matches(run.Log, "SignUp"));
        Assert.Contains("SignUp 200 {\"username\":\"Rahul\",\"email\":\"rahul@mail.example\",\"password\":\"\",\"mobile_number\":9876543210,\"invite_code\":\"FRIEND10\"", run.Log);

        using var refused = new GameRun("refused");
        var screen = refused.Play(register + SignUp("9876543210", "until GenricDialogue"));
        Assert.Contains("GenricDialogue\n    Message \"Mobile number already registered.\"", screen);
        Assert.DoesNotContain("OTPScreen", screen);

        using var failed = new GameRun();
        // Without SignUp.json the request fails, and the generic message is expected.
        File.Delete(Path.Combine(failed.DataDir, "SignUp.json"));
        Assert.Contains("Message \"Something went wrong. Please try again.\"", failed.Play(register + SignUp("9876543210", "until GenricDialogue")));
    }

    // An expired OTP needs its 10 minutes to pass, too long for a test. The login reply holds no OTP: the server checks it.
    [Fact]
    public void OtpChecksTheCodeTakesTheSmsResendsAfterTheCountdownAndSavesTheLogin()
    {
        using var wrong = new GameRun("wrong-otp");
        var screen = wrong.Play(ToOtp + "type OTPScreen/OTP 1111\nclick OTPScreen/Submit\nuntil GenricDialogue\nshow\n");
        Assert.Contains("GenricDialogue\n    Message \"Wrong OTP entered.\"", screen);
        Assert.Contains("verifyOtp 200 {\"otp\":\"1111\"", wrong.Log);
        // A wrong code must not save a login file.
        Assert.False(File.Exists(Path.Combine(wrong.PhoneDir, "LoginData")));

        using var failed = new GameRun();
        foreach (var reply in new[] { "resendOtp.json", "verifyOtp.json" }) File.Delete(Path.Combine(failed.DataDir, reply));
        // Waiting 33 seconds lets the resend countdown run out. With both reply files gone, the
        // resend and the verify both fail.
        screen = failed.Play(ToOtp + "wait 33\nclick OTPScreen/ResendOTP\nwait until resendOtp failed\ntype OTPScreen/OTP 1234\nclick OTPScreen/Submit\nuntil GenricDialogue\nshow\n");
        Assert.Contains("Message \"Something went wrong. Please try again.\"", screen);

        using var run = new GameRun();
        // An empty Submit only shows a dialogue. The sms line fills the field from an incoming
        // message. The ResendOTP click during the countdown sends nothing, and only the one after
        // 33 seconds does.
        var shows = run.Play(ToOtp + "click OTPScreen/Submit\nshow\n"
            + "click GenricDialogue/Hide\nsms 1234 is your OTP\nclick OTPScreen/ResendOTP\nshow\nwait 33\nclick OTPScreen/ResendOTP\nclick OTPScreen/Submit\n" + GameRun.Home + "show\n").Split("Canvas\n");
        Assert.Contains("GenricDialogue\n    Message \"Please enter the OTP\"", shows[1]);
        // No verifyOtp request appears before the first resendOtp, so the empty Submit sent
        // nothing.
        Assert.DoesNotContain("verifyOtp", run.Log.Split("resendOtp")[0]);
        // At this dump the countdown is expected to read between 00:20 and 00:29.
        Assert.Matches("OTP \\[input \"1234\"\\]\n.*\n.*\n    ResendOTPCount \"00:2\\d\"", shows[2]);
        Assert.DoesNotContain("GenricDialogue", shows[2]);
        Assert.Single(Regex.Matches(run.Log, "resendOtp 200 \\{\"mobile_number\":9876543210\\}"));
        // The verify body adds the device fields and the user id 25 from the login reply.
        Assert.Contains("verifyOtp 200 {\"otp\":\"1234\",\"device_id\":\"emulator\",\"device_type\":\"Android\",\"language\":\"en\",\"user_id\":25", run.Log);
        Assert.Contains("HomeScreen", shows[3]);
        Assert.True(File.Exists(Path.Combine(run.PhoneDir, "LoginData")));
    }

    [Fact]
    public void SavedLoginGoesHomeAfterLanguageSelectionAndSignOutDeletesIt()
    {
        using var run = new GameRun();
        run.Play(GameRun.Login);
        string saved = Path.Combine(run.PhoneDir, "LoginData"), prefs = Path.Combine(run.PhoneDir, "PlayerPrefs.json");
        Assert.True(File.Exists(saved) && File.Exists(prefs));
        // The log length is taken before the relaunch, so only the second play's requests are
        // searched for a Login.
        int before = run.Log.Length;
        // Sign out is expected to go to the splash screen. Next then leads to the login screen,
        // since no login is saved any more.
        var shows = run.Play(GameRun.Relaunch + "show until PlayerPic [button] <picture 8x8>\nclick HomeScreen/Menu\nclick MenuScreen/SignOutButton\nshow\n"
            + "until LanguageSelectionScreen/NextButton\nclick LanguageSelectionScreen/NextButton\nshow\n").Split("Canvas\n");
        Assert.DoesNotContain("/Login ", run.Log.Substring(before));
        Assert.Contains("HomeScreen\n    PlayerPic [button] <picture 8x8>\n    MoneyText \"80.956\"", shows[1]);
        Assert.Contains("SplashScreen", shows[2]);
        // Sign out must delete both the saved login and the preferences file.
        Assert.False(File.Exists(saved) || File.Exists(prefs));
        Assert.Contains("LoginScreen", shows[3]);
    }
}
