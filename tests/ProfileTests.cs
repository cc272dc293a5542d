/*
 * Drives the game through text scripts of clicks, waits, picks and shows on a GameRun, then checks
 * the printed screen tree and the request log for the profile screen, its edit form and its
 * transaction list. Each test starts a fresh run whose data directory holds the stub replies. A
 * test changes a reply through Reply, or removes it by deleting its file, before the script that
 * should meet it. OpenProfile is added again after each step whose Back does not land on the
 * profile, so the next click finds its screen.
 */
using System.IO;
using StbImageWriteSharp;
using Xunit;

// The profile, updating it and the transactions.
public class ProfileTests
{
    /// <summary>
    /// Clicks the player picture and waits a second for the profile to open. The scripts repeat it
    /// after AddCashScreen and Refer&amp;EarnScreen go back, but not after UpdateProfile and
    /// TransactionScreen.
    /// </summary>
    const string OpenProfile = "click HomeScreen/PlayerPic\nwait 1\n";

    [Fact]
    public void ProfileShowsRoundedBalancesUploadsAPickedPictureAndOpensItsScreens()
    {
        using var run = new GameRun();
        var picture = Path.Combine(run.DataDir, "wide.png");
        // Writes a black 600x300 RGB PNG so the pick command has a file to choose. ProfilePic is
        // later expected at 512x256, which keeps the same 2:1 ratio.
        using (var png = File.Create(picture)) new ImageWriter().WritePng(new byte[600 * 300 * 3], 600, 300, ColorComponents.RedGreenBlue, png);
        // "show until" waits for the balance text before printing, so the camera upload has come
        // back before the profile is captured.
        var screen = run.Play(GameRun.Login + OpenProfile + "pick " + picture + "\nclick ProfileScreen/Camera\nwait 1\nshow until TotalBalance \"80.96\"\n"
            + "click ProfileScreen/UpdateProfile\nshow\nclick UpdateProfile/Back\nclick ProfileScreen/Transaction\nshow\nclick TransactionScreen/Back\n"
            + "click ProfileScreen/DepositButton\nshow\nclick AddCashScreen/Back\n" + OpenProfile + "click ProfileScreen/Shareandearn\nshow\n"
            + "click Refer&EarnScreen/Back\n" + OpenProfile + "click ProfileScreen/Withdraw\nshow\n");
        Assert.Contains("ProfilePic <picture 512x256>", screen);
        // The amounts agree with each other: 50.46 deposit + 20.5 winnings + 10 bonus = 80.96
        // total.
        Assert.Contains("TotalBalance \"80.96\"\n    TotalDepositamount \"50.46\"\n    TotalWinningamount \"20.5\"\n    BonusCash \"10\"\n"
            + "    TournamentNo \"7\"\n    BattlesNo \"4\"", screen);
        // The upload is a multipart form with user_id 25 and an image part named myprofile.jpg,
        // even though the picked file is wide.png.
        Assert.Matches("uploadProfilePicnew 200 --.*name=user_id +25 .*name=image; filename=myprofile.jpg", run.Log);
        // Each opened screen must appear at top level, with a two-space indent, followed by its
        // quoted title.
        foreach (var opened in new[] { "UpdateProfile", "TransactionScreen", "AddCashScreen", "Refer&EarnScreen", "WithdrawMoney" })
            Assert.Contains("\n  " + opened + " \"", screen);
    }

    [Fact]
    public void UpdateProfileFillsTheFormPostsTheEditsAndKeepsTheSavedLogin()
    {
        using var run = new GameRun();
        // Rewrites the personal details reply before playing, so the form must show Rahul Verma
        // and Female taken from this reply.
        run.Reply("personal_details.json", File.ReadAllText(Path.Combine(run.DataDir, "personal_details.json")).Replace("Rahul Sharma", "Rahul Verma").Replace("Male", "Female"));
        // The first update edits name, city, gender option 2 and dropdown option 13. Going back
        // and reopening refills the form from the reply, so the second update changes only the
        // city.
        var screen = run.Play(GameRun.Login + OpenProfile + "click ProfileScreen/UpdateProfile\nshow until NameField [input \"Rahul Verma\"]\ntype UpdateProfile/NameField Rahul K\n"
            + "type UpdateProfile/CityField Pune\nselect UpdateProfile/GenderField 2\nselect UpdateProfile/Dropdown 13\nclick UpdateProfile/UpdateButton\nshow until Profile updated successfully.\n"
            + "click UpdateProfile/Back\nclick ProfileScreen/UpdateProfile\nshow until NameField [input \"Rahul Verma\"]\ntype UpdateProfile/CityField Mumbai\nclick UpdateProfile/UpdateButton\nwait 2\n");
        Assert.Contains("NameField [input \"Rahul Verma\"]", screen);
        Assert.Contains("GenderField [dropdown \"Female\"]\n    AddressField [input \"12 Park Street\"]\n    CityField [input \"New Delhi\"]\n    Dropdown [dropdown \"Delhi\"]", screen);
        // In the logged body, gender option 2 is sent as Other and option 13 of the state dropdown
        // as Maharashtra.
        Assert.Matches("updatePersonalDetails 200 .*\"name\":\"Rahul K\".*\"city\":\"Pune\",\"state\":\"Maharashtra\".*\"gender\":\"Other\"", run.Log);
        // The second post carries every field; the unedited ones (state Delhi, gender Female) come
        // from the reply rather than from the first edit.
        Assert.Contains("updatePersonalDetails 200 {\"user_id\":25,\"language\":\"en\",\"name\":\"Rahul Verma\",\"email\":\"rahul@mail.example\",\"date_of_birth\":\"1995-04-12\","
            + "\"mobile\":\"9876543210\",\"address\":\"12 Park Street\",\"city\":\"Mumbai\",\"state\":\"Delhi\",\"country\":\"India\",\"pincode\":\"110001\",\"gender\":\"Female\"", run.Log);
        Assert.Contains("Message \"Profile updated successfully.\"", screen);

        // With the updatePersonalDetails reply deleted, the next update request fails and must
        // produce the generic error message.
        File.Delete(Path.Combine(run.DataDir, "updatePersonalDetails.json"));
        // Relaunch reuses the saved login, and the menu must show the reply's name, Rahul Verma,
        // not the earlier edit Rahul K.
        screen = run.Play(GameRun.Relaunch + "click HomeScreen/Footer/Menu\nshow\nclick MenuScreen/Back\n" + OpenProfile
            + "click ProfileScreen/UpdateProfile\nclick UpdateProfile/UpdateButton\nshow until Something went wrong. Please try again.\n");
        Assert.Contains("PlayerName \"Rahul Verma\"", screen);
        Assert.Contains("Message \"Something went wrong. Please try again.\"", screen);
    }

    [Fact]
    public void TransactionsShowGreenCreditsAndRedDebits()
    {
        using var run = new GameRun();
        // "until" waits for the first cloned transaction row, so the list has been filled before
        // it is shown.
        var screen = run.Play(GameRun.Login + OpenProfile + "click ProfileScreen/Transaction\nuntil TransactionScreen/Transaction(Clone)\nshow\n");
        // Credits carry a + sign and green on the label, amount and type. Debits carry a - sign
        // with a red amount and type, while the Debited label has no colour mark.
        Assert.Contains("Credited \"Credited\" green\n        Amount \"+50\" green\n        Type \"Winning\" green\n        TxnId \"TXN1002\"", screen);
        Assert.Contains("Debited \"Debited\"\n        Amount \"-10\" red\n        Type \"Entry Fee\" red\n        TxnId \"TXN1001\"", screen);
        Assert.Contains("Amount \"+100\" green", screen);
    }
}
