/*
 * Runs three games at once from different stub profiles (fresh, PAN verified, bank verified) and
 * walks the withdraw panels. The fresh run covers email verification and PAN upload, the PAN run
 * the bank form, and the bank run the withdraw request. Start returns a player that keeps running,
 * so the test can read up to a message, change or restore a stub reply, and Send further commands.
 * This is how each form is tried first against a missing reply, then against a working one.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// Withdrawing, from the email, PAN and bank checks to the withdraw request.
public class WithdrawTests
{
    /// <summary>
    /// Opens the withdraw screen straight after login.
    /// </summary>
    const string Open = GameRun.Login + "click HomeScreen/PlayerPic\nclick ProfileScreen/Withdraw\n";

    [Fact]
    public void WithdrawStatusesDriveThePanelsAndEachStepPostsItsForm()
    {
        using GameRun fresh = new(), pan = new("pan-verified"), bank = new("bank-verified");
        var picture = Path.Combine(fresh.DataDir, "avatar.png");
        const string failed = "Message \"Something went wrong. Please try again.\"", refused = "Message \"Invalid IFSC code.\"";
        // Removes the PAN reply for the fresh run and the bank reply for the PAN run, so the first
        // submit of each fails; both are restored later.
        File.Delete(Path.Combine(fresh.DataDir, "verifyPanDetailnew.json"));
        File.Delete(Path.Combine(pan.DataDir, "verifyBankDetail.json"));
        // The bank-verified profile goes straight to the amount form.
        var bankPlayer = bank.Start(Open + "until AddWithdrawMoney\ntype AddWithdrawMoney/amountfield 150\nclick AddWithdrawMoney/WithdrawNowButton\nshow until Withdraw request submitted.\n");
        // The retyped account differs by one digit, so the first bank submit must stop at "Account
        // number is not same !" before any request.
        var panPlayer = pan.Start(Open + "until emailverified\nshow\ntoggle WithdrawMoney/PANTab on\nshow\ntoggle WithdrawMoney/ACCOUNTTab on\n"
            + "type WithdrawMoney/AccountField 1234567890\ntype WithdrawMoney/RetypeAccountField 1234567891\ntype WithdrawMoney/ifscField SBIN0001234\n"
            + "type WithdrawMoney/banknameField SBI\nclick WithdrawMoney/submitbuttonbank\nshow\nclick GenricDialogue/Hide\n"
            + "type WithdrawMoney/RetypeAccountField 1234567890\nclick WithdrawMoney/submitbuttonbank\nshow until " + failed + "\n", more: true);
        // Submitting PAN before picking a picture must ask for an image. After the pick, the
        // upload button reads "Image Selected." in green.
        var freshPlayer = fresh.Start(Open + "toggle WithdrawMoney/ACCOUNTTab on\nuntil verifybank\nshow\ntoggle WithdrawMoney/MobileandEmailTab on\n"
            + "type WithdrawMoney/emailautofield rahul@mail.example\nclick WithdrawMoney/Verify\nuntil linksenttoveify\nshow\nclick WithdrawMoney/Back\n"
            + "click HomeScreen/PlayerPic\nclick ProfileScreen/Withdraw\nwait until verify bank status\nclick WithdrawMoney/RecheckEmail\nwait until verify bank status\n"
            + "toggle WithdrawMoney/PANTab on\n"
            + "click WithdrawMoney/submitbutton\nshow\nclick GenricDialogue/Hide\npick " + picture + "\nclick WithdrawMoney/uploadpanimagebutton\n"
            + "type WithdrawMoney/NameField RAHUL SHARMA\ntype WithdrawMoney/DOBField 1995-04-12\ntype WithdrawMoney/PanField ABCDE1234F\nshow\nclick WithdrawMoney/submitbutton\nshow until " + failed + "\n", more: true);
        // The PAN upload fails, then goes through; the bank details fail, are refused, then accepted.
        var screen = freshPlayer.ReadUntil(failed);
        // Restores the PAN reply from the stub sources, so the resubmit can reach PAN under
        // review.
        File.Copy(Path.Combine(GameRun.Root, "stubs/Backend/data/verifyPanDetailnew.json"), Path.Combine(fresh.DataDir, "verifyPanDetailnew.json"));
        freshPlayer.Send("click GenricDialogue/Hide\nclick WithdrawMoney/submitbutton\nshow\nwait 1\nclick WithdrawMoney/RecheckPAN\nuntil pancardtoupload\n");
        var panScreen = panPlayer.ReadUntil(failed);
        // The bank form is retried against a missing reply (failed), then a status-false reply
        // (refused with its message), then the stub reply (accepted).
        pan.Reply("verifyBankDetail.json", "{\"response\":{\"status\":false,\"message\":\"Invalid IFSC code.\"}}");
        panPlayer.Send("click GenricDialogue/Hide\nclick WithdrawMoney/submitbuttonbank\nshow until " + refused + "\n", false);
        panScreen += panPlayer.ReadUntil(refused);
        pan.Reply("verifyBankDetail.json", File.ReadAllText(Path.Combine(GameRun.Root, "stubs/Backend/data/verifyBankDetail.json")));
        panPlayer.Send("click GenricDialogue/Hide\nclick WithdrawMoney/submitbuttonbank\nuntil accountunderreview\nwait 1\nshow\n");
        screen += freshPlayer.Output.ReadToEnd();
        // The failure message must appear in the same show as the pancardtoupload panel, before
        // the next Canvas.
        Assert.Matches("(?s)PANDetailsHolder\n +pancardtoupload\n((?!Canvas\n).)*" + failed, screen);
        Assert.Contains("verifybank \"Verify your email and PAN first\"", screen);
        Assert.Contains("verifyEmail 200 {\"user_id\":25,\"email\":\"rahul@mail.example\"}", fresh.Log);
        Assert.Contains("linksenttoveify \"A verification link was sent to your email.\"", screen);
        Assert.Contains("Message \"Please upload image\"", screen);
        Assert.Contains("uploadpanimagebutton [button] \"Image Selected.\" green", screen);
        Assert.Contains("panunderreviewholder \"PAN under review\"", screen);
        Assert.Matches("verifyPanDetailnew 200 --.*name=pan_number +ABCDE1234F .*name=image; filename=pancard.jpg", fresh.Log);
        // The test expects exactly four withdrawCash entries in the fresh run's log.
        Assert.Equal(4, Regex.Matches(fresh.Log, "withdrawCash").Count);

        screen = panScreen + panPlayer.Output.ReadToEnd();
        Assert.Matches("(?s)AccountDetailsHolder\n +accountcardtoupload\n((?!Canvas\n).)*" + failed, screen);
        Assert.Matches("(?s)AccountDetailsHolder\n +accountcardtoupload\n((?!Canvas\n).)*" + refused, screen);
        Assert.Contains("emailverified \"Email verified\"\n        email \"rahul@mail.example\"", screen);
        Assert.Contains("panverified \"PAN verified\"", screen);
        Assert.Contains("Message \"Account number is not same !\"", screen);
        Assert.Contains("accountunderreview \"Bank account under review\"", screen);
        Assert.Matches("verifyBankDetail 200 --.*name=account_no +1234567890 .*name=ifsc_code +SBIN0001234 .*filename=bankproof.jpg", pan.Log);
        Assert.Contains("verifyBankDetail 200 {\"user_id\":25,\"account_no\":\"1234567890\",\"ifsc_code\":\"SBIN0001234\",\"bank_name\":\"SBI\"", pan.Log);
        Assert.Equal(6, Regex.Matches(pan.Log, "verifyBankDetail").Count);

        screen = bankPlayer.Output.ReadToEnd();
        // The account number is masked down to its last four digits.
        Assert.Contains("banknametext \"State Bank of India\"\n    accountnumbertext \"XXXXXX7890\"\n    winningamount \"20.5\"", screen);
        Assert.Contains("addWithdrawRequest 200 {\"user_id\":25,\"withdraw_amount\":\"150\",\"type\":\"Bank\"}", bank.Log);
        Assert.Contains("Message \"Withdraw request submitted.\"", screen);
    }
}
