/*
 * Runs the game as a separate player driven by a script of UI commands, and changes the stub
 * backend's replies between steps so that each coupon request gets the reply the test wants. The
 * player is started with more: true and is given further commands through Send. Each batch is
 * waited on with ReadUntil, so a reply is swapped only after the previous screen has been printed.
 * Afterwards the printed output is split into screens and checked in order, and run.Log, which
 * lists each request with its status code, is checked for the right requests in the right order.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// Add cash: the amount buttons, the coupon, the payment page and the transaction with the balance refresh.
public class AddCashTests
{
    [Fact]
    public void AmountButtonsCouponPaymentPageThenTransactionAndNewBalance()
    {
        using var run = new GameRun();
        // The first coupon reply rejects any code, so BAD fails with this message.
        run.Reply("applyCouponCode.json", "{\"response\":{\"status\":false,\"message\":\"Invalid coupon code.\"}}");
        var player = run.Start(GameRun.Login + "click HomeScreen/AddMoney\nwait 1\nclick AddCashScreen/Rs50Button\nshow\n"
            + "click AddCashScreen/Rs100Button\nshow\ntype AddCashScreen/EnterCouponCode BAD\nclick AddCashScreen/ApplyCode\nshow until Invalid coupon code.\n"
            + "click AddCashScreen/AddCashButton\nwait 2\n", more: true);
        const string status = "statusText \"Coupon applied: Rs.10 off.\"";
        var shown = player.ReadUntil("Invalid coupon code.");
        // The stock success reply is restored only after the rejection has been read, so that BAD
        // has already met the failing reply when SAVE10 gets this one.
        run.Reply("applyCouponCode.json", File.ReadAllText(Path.Combine(GameRun.Root, "stubs/Backend/data/applyCouponCode.json")));
        player.Send("click AddCashScreen/Rs500Button\ntype AddCashScreen/EnterCouponCode SAVE10\nclick AddCashScreen/ApplyCode\nshow until " + status + "\n", false);
        shown += player.ReadUntil(status);
        // Raising the profile balance from 50.456 to 150 adds 99.544. The balance shown after
        // payment therefore rises by the same amount, from 80.956 to 180.5.
        run.Reply("profile.json", File.ReadAllText(Path.Combine(run.DataDir, "profile.json")).Replace("50.456", "150"));
        player.Send("click AddCashScreen/AddCashButton\nshow until CurrentBalanceAmount \"180.5\"\n", false);
        shown += player.ReadUntil("CurrentBalanceAmount \"180.5\"");
        // A failed coupon request keeps the applied coupon; a payment of decimals still posts its update.
        File.Delete(Path.Combine(run.DataDir, "applyCouponCode.json"));
        player.Send("click AddCashScreen/ApplyCode\nwait until applyCouponCode failed\ntype AddCashScreen/AmountToAdd 99.5\n"
            + "click AddCashScreen/AddCashButton\nwait until Transaction update response\n");
        // Each show prints a Canvas dump, so the pieces after the split are: [1] Rs50, [2] Rs100,
        // [3] the rejected coupon, [4] Rs500 with SAVE10, [5] the refreshed balance. Piece [0] is
        // the text before the first show.
        var shows = (shown + player.Output.ReadToEnd()).Split("Canvas\n");
        Assert.Contains("CurrentBalanceAmount \"80.956\"\n    AmountToAdd [input \"50\"]", shows[1]);
        Assert.Contains("AmountToAdd [input \"100\"]", shows[2]);
        Assert.Contains("statusText \"Invalid coupon code.\"", shows[3]);
        Assert.Contains("AmountToAdd [input \"500\"]", shows[4]);
        Assert.Contains(status, shows[4]);
        Assert.Contains("WebView https://quiz.gardavo.com/dev_quiz/Home/addMoney?user_id=25&amount=500&order_id=25", shows[4]);
        Assert.Contains("CurrentBalanceAmount \"180.5\"", shows[5]);
        // There is one transaction update for the 500 payment and one for the 99.5 payment.
        Assert.Equal(2, Regex.Matches(run.Log, "updateTransactions").Count);
        Assert.Contains("updateTransactions 200 {\"user_id\":25,\"order_id\":\"2512345\",\"txn_amount\":\"99.5\"", run.Log);
        Assert.DoesNotContain("NullReferenceException", player.Log);
        // Checks the order in the log: the BAD coupon, a profile fetch, the SAVE10 coupon, the 500
        // transaction carrying coupon 3 with a discount of 10, then a profile refresh.
        Assert.Matches("\"coupon_code\":\"BAD\".*\n.*/profile 200(.|\n)*applyCouponCode 200 .*\"coupon_code\":\"SAVE10\"(.|\n)*"
            + "updateTransactions 200 \\{\"user_id\":25,\"order_id\":\"2512345\",\"txn_amount\":\"500\",.*\"coupon_id\":3,\"discount_amount\":10(.|\n)*/profile 200", run.Log);
    }
}
