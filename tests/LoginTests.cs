// Log in, sign up, remember me, log out and the balance refresh, driven from the login
// screen against the server stand-in.
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using CasinoGames;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static ServerFixture;

/// <summary>
/// Tests in one xUnit collection run one after another, never in parallel, so each test here has
/// the single game and server to itself.
/// </summary>
[Collection("game")]
public class LoginTests
{
    /// <summary>
    /// The prefixes end in a slash so that a child name can be appended straight on, as in Panel +
    /// "Error".
    /// </summary>
    const string Panel = "Canvas/Login/LoginPanel/";
    const string SignUp = "Canvas/Login/SignUpPanel/";
    const string Balance = "Canvas/Lobby/Header/Balance";

    [Fact]
    public void SeededUserLogsInAndTheLobbyShowsNameAndBalance()
    {
        Game.Login("9000000001");
        Assert.Equal("player1", Game.Text("Canvas/Lobby/Header/UserName"));
        // The seeded user starts with a wallet of 10000, and the lobby header shows it with no
        // decimals.
        Assert.Equal("10000", Game.Text(Balance));
    }

    [Fact]
    public void LoginChecksTheFieldsThenShowsTheServersMessage()
    {
        Game.Start();
        // A "type" step with nothing after the path leaves the field empty. Both empty-field
        // messages are asserted at once, while the server's refusal below is waited for.
        Game.Do("type " + Panel + "UserName", "click " + Panel + "Login");
        Assert.Equal("Please enter username or mobile no", Game.Text(Panel + "Error"));

        Game.Do("type " + Panel + "UserName 9000000001", "type " + Panel + "Password", "click " + Panel + "Login");
        Assert.Equal("Password should not be empty", Game.Text(Panel + "Error"));

        Game.Do("type " + Panel + "Password wrongpass", "click " + Panel + "Login");
        Game.UntilText(Panel + "Error", "Invalid password");
        // After a refused login the username field is cleared, and the screen stays on the login
        // panel.
        Assert.Equal("", Game.Text(Panel + "UserName"));
        Assert.True(Game.Shown(Panel + "Login") && !Game.Shown("Canvas/Lobby"));
    }

    [Fact]
    public void SignUpChecksTheMobileThenTheNewUserCanLogIn()
    {
        // Prepending "7" to a nine-digit random number gives ten digits, for example 7123456789,
        // and a new number on each run avoids "already registered". The 987654321 below has nine
        // digits and is refused.
        string mobile = "7" + System.Random.Shared.NextInt64(100000000, 999999999);
        Game.Start();
        Game.Do("click " + Panel + "SignUp", "type " + SignUp + "Mobile 987654321", "type " + SignUp + "Password abc",
            "type " + SignUp + "ConfirmPassword abc", "click " + SignUp + "SignUp");
        Assert.Equal("Please enter valid Mobile Number", Game.Text(SignUp + "Error"));

        // Only Mobile and ConfirmPassword are retyped here. Password keeps the "abc" typed in the
        // step before.
        Game.Do("type " + SignUp + "Mobile " + mobile, "type " + SignUp + "ConfirmPassword abd", "click " + SignUp + "SignUp");
        Assert.Equal("Password and Confirm password does not match", Game.Text(SignUp + "Error"));

        Game.Do("type " + SignUp + "ConfirmPassword abc", "click " + SignUp + "SignUp");
        Game.UntilText("Canvas/Message/Text", "Sign up successfull. Please login");
        Assert.True(Game.Shown(Panel + "Login"));
        Game.Do("click Canvas/Message/Ok");

        // The same mobile again: the server's refusal shows on the sign-up panel.
        Game.Do("click " + Panel + "SignUp", "type " + SignUp + "Mobile " + mobile, "type " + SignUp + "Password abc",
            "type " + SignUp + "ConfirmPassword abc", "click " + SignUp + "SignUp");
        Game.UntilText(SignUp + "Error", "Mobile number already registered");

        Game.Login(mobile, "abc");
        Assert.Equal(mobile, Game.Text("Canvas/Lobby/Header/UserName"));
        // A user who signs up starts at 0, unlike the seeded user's 10000.
        Assert.Equal("0", Game.Text(Balance));
    }

    [Fact]
    public void RememberMeFillsTheFieldsAfterARestartAndOnlyThen()
    {
        string mobile = ServerFixture.NewUser();
        // A login with the box unticked forgets what an earlier run remembered.
        Game.Start();
        // A shown Tick means the box is ticked, and clicking RememberMe toggles it off.
        if (Game.Shown(Panel + "RememberMe/Tick")) Game.Do("click " + Panel + "RememberMe");
        // start: false logs in on the screen already open, so the unticked box applies to this
        // login.
        Game.Login(mobile, start: false);
        Game.Start();
        // The pause gives a restart time to fill any remembered fields, so the empty assertion is
        // not read too early.
        Game.Do("wait 0.3");
        Assert.Equal("", Game.Text(Panel + "UserName"));
        Assert.False(Game.Shown(Panel + "RememberMe/Tick"));

        Game.Do("type " + Panel + "UserName " + mobile, "type " + Panel + "Password pass123", "click " + Panel + "RememberMe");
        Assert.True(Game.Shown(Panel + "RememberMe/Tick"));
        Game.Do("click " + Panel + "Login");
        Game.Until(() => Game.Shown("Canvas/Lobby") && !Game.Shown("Canvas/Login"), 10, "lobby");

        Game.Start();
        // The fields are filled some time after the start, so the test waits for them rather than
        // reading them at once.
        Game.UntilText(Panel + "UserName", mobile);
        Assert.Equal("pass123", Game.Text(Panel + "Password"));
        Assert.True(Game.Shown(Panel + "RememberMe/Tick"));
        Game.Do("click " + Panel + "Login");
        Game.Until(() => Game.Shown("Canvas/Lobby") && !Game.Shown("Canvas/Login"), 10, "lobby from the filled fields");
    }

    [Fact]
    public void LogoutShowsTheLoginScreenAndClosesTheSocket()
    {
        string mobile = ServerFixture.NewUser();
        string userId = (string)User(mobile)["userId"];
        Game.Login(mobile);
        // Login connects twice (LoginUiManager, then MainMenuController.OnLoginSuccess); the first one is
        // closed once connected, so wait until only the second one stands, logged in.
        Func<bool> oneLoggedIn = () => State()["sockets"].Count(s => (string)s == userId) == 1
            && State()["socketSessions"].Any(s => (string)s["playerId"] == userId && (bool)s["loggedIn"]);
        Game.Until(oneLoggedIn, 10, "socket logged in");
        // The count must still be exactly one a second later. This catches a first socket that is
        // not yet closed.
        Game.Do("wait 1");
        Game.Until(oneLoggedIn, 10, "one socket logged in");

        Game.Do("click Canvas/Lobby/Header/Menu", "click Canvas/Lobby/MenuPanel/Logout");
        Assert.True(Game.Shown(Panel + "Login"));
        Assert.False(Game.Shown("Canvas/Lobby"));
        // Logging out drops every server-side socket entry for this user.
        Game.Until(() => !State()["sockets"].Any(s => (string)s == userId), 10, "socket closed");
        Game.UntilText("Canvas/Message/Text", "Logout successful");
    }

    [Fact]
    public void KeyAAndResumeFetchTheBalanceTheServerChanged()
    {
        string mobile = ServerFixture.NewUser();
        Game.Login(mobile);
        // 10000 − 100 = 9900. Only a refresh requested by the game (key A here, pause and resume
        // below) can show the new balance.
        Withdraw(mobile, 100);
        Game.Do("key A");
        Game.UntilText(Balance, "9900");

        Withdraw(mobile, 100);
        Game.Do("pause", "resume");
        Game.UntilText(Balance, "9800");
    }

    /// <summary>A withdraw made from another session: the server changes the wallet without an update-event.</summary>
    static void Withdraw(string mobile, int amount)
    {
        // Logging in over the HTTP API gives a separate token of its own. The password is the one
        // that NewUser users log in with elsewhere in these tests.
        string token = (string)JObject.Parse(ServerFixture.Api("/auth/login", "{\"userName\":\"" + mobile + "\",\"password\":\"pass123\"}"))["token"];
        using HttpClient http = new HttpClient();
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, WebConstants.API_URL + "/user/addWithdrawCashRequest")
        {
            Content = new StringContent("{\"amount\":" + amount + "}", Encoding.UTF8, "application/json"),
        };
        request.Headers.Add("token", token);
        // This call blocks on both tasks. The withdraw counts as done only when the reply contains
        // "success":1.
        Assert.Contains("\"success\":1", http.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
    }
}
