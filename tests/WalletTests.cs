// The wallet screens (add cash, quick cash, withdraw, referral), share and change password,
// driven from the lobby; their effects checked in the game and in the server's state.
using System;
using System.IO;
using System.Linq;
using CasinoGames;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ServerFixture;

/// <summary>
/// Tests that drive the wallet screens, share and change password through scripted clicks and
/// typing in the running game, then read the results from the UI and from the server's state. Every
/// test makes a fresh user with ServerFixture.NewUser, logs in through Login, and waits on text or
/// conditions wherever the game must hear back from the server. The tests expect a new user to
/// start with 10000. Sharing the xUnit "game" collection makes these tests run one after another,
/// so the single game instance and the system clipboard are never used by two tests at once.
/// </summary>
[Collection("game")]
public class WalletTests
{
    /// <summary>
    /// Full object paths into the lobby header; the Pay and Withdraw prefixes end in a slash so
    /// child names can be appended directly.
    /// </summary>
    const string Wallet = "Canvas/Lobby/Header/Wallet";
    const string Balance = "Canvas/Lobby/Header/Balance";
    const string Pay = "Canvas/AddCash/PaymentStep/";
    const string Withdraw = "Canvas/Withdraw/";

    /// <summary>Waits for the message popup to say this, then closes it.</summary>
    static void Message(string text)
    {
        // Waits rather than reads at once because the popup text can appear only after a server
        // reply; clicking Ok afterwards clears the popup so the next click reaches the screen
        // behind it.
        Game.UntilText("Canvas/Message/Text", text);
        Game.Do("click Canvas/Message/Ok");
    }

    /// <summary>Logs in and waits, as the user does, until the lobby shows the server's settings.</summary>
    static void Login(string mobile)
    {
        Game.Login(mobile);
        // The header text starts empty and is filled from the server's settings, so a non-empty
        // value means the lobby is ready.
        Game.Until(() => Game.Text("Canvas/Lobby/Header/HeaderText") != "", 10, "settings");
    }

    [Fact]
    public void AddCashSendsAPendingRequestWithReferenceAndScreenshotCreditedOnlyOnApproval()
    {
        string mobile = ServerFixture.NewUser();
        // The GUID in the name keeps each run's file separate; the 4x3 texture only has to produce
        // a valid PNG to upload.
        string png = Path.Combine(Path.GetTempPath(), "casino-shot-" + Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(png, new Texture2D(4, 3).EncodeToPNG());
        Login(mobile);
        Game.Do("click " + Wallet, "click " + Wallet + "/WalletDropDown/Recharge", "type Canvas/AddCash/AmountStep/Amount abc", "click Canvas/AddCash/AmountStep/Add");
        Message("Please enter valid amount to add.");
        Game.Do("click Canvas/AddCash/AmountStep/Presets/500");
        Assert.Equal("500", Game.Text("Canvas/AddCash/AmountStep/Amount"));
        Game.Do("click Canvas/AddCash/AmountStep/Add");
        Assert.Equal("500 Rs.", Game.Text(Pay + "AmountText"));
        Assert.Equal("casino@upi", Game.Text(Pay + "UpiId"));
        // The QR sprite is set later rather than when the step opens, so the test waits for it.
        Game.Until(() => EngineHost.Find(Pay + "QRImage").GetComponent<Image>().sprite != null, 10, "QR image");
        Game.Do("click " + Pay + "Copy");
        Assert.Equal("casino@upi", GUIUtility.systemCopyBuffer);

        // Confirm checks the reference number first and the screenshot second; the two popups
        // below follow that order.
        Game.Do("click " + Pay + "Confirm");
        Message("Please enter Ref No.");
        Game.Do("type " + Pay + "RefNo UTR778899", "click " + Pay + "Confirm");
        Message("Screenshot should not be empty.");
        Game.Do("click " + Pay + "UploadScreenshot", "pick " + png);
        Assert.True(Game.Shown(Pay + "Uploaded"));
        Game.Do("click " + Pay + "Confirm");
        Message("Add cash request sent");
        Assert.False(Game.Shown("Canvas/AddCash"));
        File.Delete(png);

        JToken request = State()["cashRequests"].Single(r => (string)r["mobile"] == mobile);
        Assert.Equal(500, (double)request["amount"]);
        Assert.Equal("UTR778899", (string)request["transactionId"]);
        Assert.True((bool)request["screenshotIsPng"]);
        Assert.Equal("pending", (string)request["status"]);
        // The half-second pause gives a wrongly credited balance time to show; it must stay 10000
        // while the request is pending.
        Game.Do("wait 0.5");
        Assert.Equal("10000", Game.Text(Balance));

        // Approval goes through the admin API, and only then does the balance become 10000 + 500 =
        // 10500.
        ServerFixture.Api("/admin/approveAddCash", "{\"mobile\":\"" + mobile + "\"}");
        Game.UntilText(Balance, "10500");
    }

    [Fact]
    public void QuickCashFieldAddsAndWithdrawsWithinTheBalance()
    {
        string mobile = ServerFixture.NewUser();
        Login(mobile);
        const string quick = "Canvas/Lobby/ExeUI/QuickCash/";
        Game.Do("click " + quick + "AddCash");
        Message("Please enter amount");
        Game.Do("type " + quick + "AmountField 200", "click " + quick + "AddCash");
        Message("Add cash request sent");
        Assert.Equal(200, (double)State()["cashRequests"].Single(r => (string)r["mobile"] == mobile)["amount"]);

        // 20000 exceeds the 10000 balance and is refused; 300.5 is accepted, leaving 10000 - 300.5
        // = 9699.50, shown with two decimals.
        Game.Do("type " + quick + "AmountField 20000", "click " + quick + "Withdraw");
        Message("Entered amount is greater than available balance");
        Game.Do("type " + quick + "AmountField 300.5", "click " + quick + "Withdraw");
        Message("Withdraw request sent");
        Game.UntilText(Balance, "9699.50");
    }

    [Fact]
    public void WithdrawPreviewsTheNetAmountChecksDetailsInOrderAndLowersTheBalance()
    {
        string mobile = ServerFixture.NewUser();
        Login(mobile);
        Game.Do("click " + Wallet, "click " + Wallet + "/WalletDropDown/Withdraw");
        Assert.Equal("Total Balance : 10000", Game.Text(Withdraw + "TotalBalance"));
        Assert.Equal("Fee 5%", Game.Text(Withdraw + "Fee"));

        // An amount above the balance is clamped in the field to 10000, whose net after the 5% fee
        // is 9500; 1000 gives 950.
        Game.Do("type " + Withdraw + "Amount 20000");
        Assert.Equal("10000", Game.Text(Withdraw + "Amount"));
        Assert.Equal("9500", Game.Text(Withdraw + "NetAmount"));
        Game.Do("type " + Withdraw + "Amount 1000");
        Assert.Equal("950", Game.Text(Withdraw + "NetAmount"));
        // The preview already shows 10000 - 1000 = 9000 before anything is submitted.
        Assert.Equal("Total Balance : 9000", Game.Text(Withdraw + "TotalBalance"));

        // Submit checks the account number, then the holder name, then the IFSC code, one popup
        // per missing field.
        Game.Do("click " + Withdraw + "Submit");
        Message("Please enter UPI id or Bank account number to withdraw.");
        Game.Do("type " + Withdraw + "AccountNo 123456789", "click " + Withdraw + "Submit");
        Message("Please enter account holder name.");
        Game.Do("type " + Withdraw + "AccountHolder Ravi K", "click " + Withdraw + "Submit");
        Message("Please enter IFSC code.");
        Game.Do("type " + Withdraw + "Ifsc SBIN0001234", "click " + Withdraw + "Submit");
        Message("Withdraw request sent");
        Assert.False(Game.Shown("Canvas/Withdraw"));
        Game.UntilText(Balance, "9000");

        JToken request = State()["withdrawRequests"].Single(r => (string)r["mobile"] == mobile);
        Assert.Equal(1000, (double)request["amount"]);
        Assert.Equal("123456789", (string)request["details"]["account"]);
    }

    [Fact]
    public void ReferralClaimMovesThePointsToTheWalletAndWithNoneSaysSo()
    {
        // The JSON fragment sets the new user's starting fields, here 50 referral points alongside
        // 10000 in the wallet.
        string mobile = ServerFixture.NewUser("\"totalWallet\":10000,\"referralCoins\":50");
        Login(mobile);
        Game.Do("click " + Wallet, "click " + Wallet + "/WalletDropDown/Referral");
        Game.UntilText("Canvas/Referral/Points", "You have <color=green>50</color> point balance");
        Game.Do("click Canvas/Referral/Claim");
        // Claiming adds the points to the wallet, 10000 + 50 = 10050, and the server then holds
        // zero points.
        Game.UntilText(Balance, "10050");
        Assert.False(Game.Shown("Canvas/Referral"));
        Assert.Equal(0, (double)User(mobile)["referralCoins"]);

        Game.Do("click " + Wallet, "click " + Wallet + "/WalletDropDown/Referral");
        Game.UntilText("Canvas/Referral/Points", "You have <color=green>0</color> point balance");
        Game.Do("click Canvas/Referral/Claim");
        Message("You don't have referral point balance to claim.");
    }

    [Fact]
    public void SharePutsTheInviteLinkWithTheReferralCodeOnTheClipboard()
    {
        string mobile = ServerFixture.NewUser();
        string host = new Uri(Environment.GetEnvironmentVariable("GAME_SERVER_URL")).Host;
        Login(mobile);
        // Clearing the clipboard stops an earlier test's copied value from passing the assertion.
        GUIUtility.systemCopyBuffer = "";
        // Share copies refferLink, so the link must be downloaded before the click.
        Game.Until(() => GameManager.instance.refferLink.Length > 0, 10, "invite link downloaded");
        Game.Do("click Canvas/Lobby/Header/Menu", "click Canvas/Lobby/MenuPanel/Share");
        // The expected link uses the server's host with http, port 3038 and the user's referral
        // code from the server.
        Assert.Equal("http://" + host + ":3038/invite?code=" + (string)User(mobile)["referralCode"], GUIUtility.systemCopyBuffer);
    }

    [Fact]
    public void ChangedPasswordIsTheOneThatLogsIn()
    {
        string mobile = ServerFixture.NewUser();
        const string screen = "Canvas/ChangePassword/";
        Login(mobile);
        Game.Do("click Canvas/Lobby/Header/Menu", "click Canvas/Lobby/MenuPanel/ChangePassword");
        Assert.False(Game.Shown("Canvas/Lobby/MenuPanel"));
        // Validation runs locally in order: missing old password, then mismatched confirmation;
        // only a matching pair reaches the server, which rejects the wrong old password.
        Game.Do("type " + screen + "NewPassword newpass", "type " + screen + "ConfirmPassword newpasz", "click " + screen + "Submit");
        Assert.Equal("Please enter old password", Game.Text(screen + "Message"));
        Game.Do("type " + screen + "OldPassword wrong", "click " + screen + "Submit");
        Assert.Equal("Password and Confirm password does not match", Game.Text(screen + "Message"));
        Game.Do("type " + screen + "ConfirmPassword newpass", "click " + screen + "Submit");
        // A wait is needed because this message comes from the server's reply.
        Game.UntilText(screen + "Message", "Old password is incorrect");

        // The test expects a new user's password to be pass123.
        Game.Do("type " + screen + "OldPassword pass123", "click " + screen + "Submit");
        Message("Password changed successfully");
        Assert.False(Game.Shown("Canvas/ChangePassword"));

        Game.Login(mobile, "newpass");
        // The user name in the header proves the login with the new password succeeded.
        Assert.Equal(mobile, Game.Text("Canvas/Lobby/Header/UserName"));
    }
}
