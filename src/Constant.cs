/// <summary>
/// Holds the base URL and fixed user-facing message strings as compile-time constants shared across
/// the program.
/// </summary>
public class Constant {
    public const string BASE_URL = "https://app.example/dev_quiz/";

    public const string INVALID_MOBILE_NUMBER = "Invalid Mobile Number Or User Not Registered.";
    public const string INVALID_OTP = "Invalid OTP";
    public const string REGISTRATION_FAIL = "Registration failed..";

    public const string UPDATE_APP = "Please update your app from website.";
}
