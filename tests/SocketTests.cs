// SocketController's jobs against the server stand-in: the socket login after the HTTP
// login, joining and leaving a table, reconnecting after the server goes or the app resumes (with
// the bets the server holds shown again), giving up after ten seconds, "Please Login again",
// update-event and a refused socket login.
using System.Linq;
using System.Net.Http;
using CasinoGames;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static ServerFixture;

[Collection("game")]
public class SocketTests
{
    readonly ServerFixture server;

    public SocketTests(ServerFixture server)
    {
        this.server = server;
    }

    static string UserId(string mobile) => (string)State()["users"].First(u => (string)u["mobile"] == mobile)["userId"];

    /// <summary>The server holds a socket of this player that logged in (and is in the room, when given).</summary>
    static bool Session(string userId, int room = 0) => State()["socketSessions"].Any(s => (string)s["playerId"] == userId
        && (bool)s["loggedIn"] && (room == 0 || s["rooms"].Any(r => (string)r == "room:" + room)));

    static JToken Player(string userId, int room) => State()["rooms"].First(r => (int)r["roomId"] == room)["players"][userId];

    static void EnterTable(string family, string room)
    {
        Game.Until(() => !Game.Shown("Canvas/Lobby/Loading"), 10, "rooms downloaded");
        // No person reaches a table within a second of the app starting; SocketController drops a
        // join sent within a second of the last one, and its "last one" starts at time 0.
        Game.Do("wait 1");
        Game.Do("click Canvas/Lobby/GameTypes/" + family, "click Canvas/Lobby/Rooms/" + room);
        Game.Until(() => Game.Text("Table/CountDown") is string t && t != "" && t != "0", 10, "table running");
    }

    static int CountDown() => int.TryParse(Game.Text("Table/CountDown"), out int n) ? n : 0;

    /// <summary>At the Roulette Timer table, puts 10 on 17 at the start of a betting round; the server holds it.</summary>
    static void BetTenOnSeventeen(string userId)
    {
        // The join's player object, handled after a chip is placed, would take the chip off.
        Game.Do("wait 1");
        Game.Until(() => CountDown() >= 7, 20, "start of betting");
        Game.Do("click Table/ChipSelector/10", "click Table/Layout/Straight/17");
        Game.Until(() => (double?)Player(userId, 6)?["stake"] == 10 && Chips() == 1, 5, "bet held by the server");
    }

    static int Chips() => EngineHost.Find("Table/Chips").transform.childCount;

    /// <summary>The socket is back in the room and, once the room's messages are handled, the table shows the bet the server held.</summary>
    static void UntilBetShownAgain(string userId)
    {
        Game.Until(() => Session(userId, 6), 10, "socket back in room 6");
        Game.Do("wait 1");
        Assert.False(Game.Shown("Table/Connecting"));
        Assert.Equal("10", Game.Text("Table/Money/TotalBet"));
        Assert.Equal(1, Chips());
        Assert.Equal(10, (double)Player(userId, 6)["stake"]);
    }

    [Fact]
    public void SocketLogsInAfterLoginThenTableJoinsAndCloseLeaves()
    {
        string mobile = ServerFixture.NewUser();
        string id = UserId(mobile);
        Game.Login(mobile);
        Game.Until(() => Session(id), 10, "socket logged in");
        Assert.Contains(State()["socketSessions"], s => (string)s["playerId"] == id && (string)s["platform"] == ((int)Application.platform).ToString());

        // The player is not in the room yet: reJoinGame is refused, then joinGame puts them in.
        EnterTable("FunGames", "FunTargetTimer");
        Game.Until(() => Session(id, 1) && (bool)Player(id, 1)["inRoom"], 5, "player in room 1");

        Game.Do("click Table/Header/Close");
        Game.Until(() => Game.Shown("Canvas/Lobby") && !Game.Shown("Table"), 10, "back in the lobby");
        Assert.False((bool)Player(id, 1)["inRoom"]);
        Assert.False(Session(id, 1));
    }

    [Fact]
    public void ServerRestartAtTableShowsConnectingWarnsOfflineAndRestoresTheBets()
    {
        string mobile = ServerFixture.NewUser();
        string id = UserId(mobile);
        Game.Login(mobile);
        EnterTable("RouletteGames", "RouletteTimer");
        BetTenOnSeventeen(id);

        server.StopServer();
        try
        {
            Game.Until(() => Game.Shown("Table/Connecting"), 5, "Connecting shown");
            Game.UntilText("Table/Message/Text", "Internet Connection is slow", 6);
        }
        finally
        {
            server.StartServer();
        }
        UntilBetShownAgain(id);
    }

    [Fact]
    public void ResumeAfterPauseReconnectsAndRestoresTheBets()
    {
        string mobile = ServerFixture.NewUser();
        string id = UserId(mobile);
        Game.Login(mobile);
        EnterTable("RouletteGames", "RouletteTimer");
        BetTenOnSeventeen(id);

        Game.Do("pause", "resume");
        Game.Until(() => Game.Shown("Table/Connecting"), 3, "Connecting shown");
        UntilBetShownAgain(id);
    }

    [Fact]
    public void ResumeTakesOffChipsNotSentAndShowsTheServersBalance()
    {
        string mobile = ServerFixture.NewUser();
        string id = UserId(mobile);
        Game.Login(mobile);
        EnterTable("FunGames", "FunTargetTimer");
        // This table sends chips only with Submit: the server holds none of these.
        Game.Until(() => CountDown() >= 5, 20, "betting");
        Game.Do("click Table/ChipSelector/10", "click Table/Layout/3", "pause", "resume");
        Game.Until(() => Game.Shown("Table/Connecting"), 3, "Connecting shown");
        // The old socket may still stand in the room for a moment: wait for the new one's messages too.
        Game.Until(() => Session(id, 1) && !Game.Shown("Table/Connecting"), 10, "socket back in room 1");
        Game.Do("wait 1");
        Assert.Equal("0", Game.Text("Table/Money/TotalBet"));
        Assert.Equal("10000", Game.Text("Table/Money/Balance"));
    }

    [Fact]
    public void TenFailedSecondsOfferTheWayBackToTheLobby()
    {
        string mobile = ServerFixture.NewUser();
        Game.Login(mobile);
        EnterTable("FunGames", "FunTargetTimer");

        server.StopServer();
        try
        {
            Game.Until(() => Game.Shown("Table/Connecting"), 5, "Connecting shown");
            Game.UntilText("Table/Message/Text", "ReConnect Attempt failed, please check your network connection", 15);
            Assert.False(Game.Shown("Table/Connecting"));
            Game.Do("click Table/Message/Ok");
            Game.Until(() => Game.Shown("Canvas/Lobby") && !Game.Shown("Table"), 10, "back in the lobby");
        }
        finally
        {
            server.StartServer();
        }
    }

    [Fact]
    public void PleaseLoginAgainLogsInAndJoinsAgain()
    {
        string mobile = ServerFixture.NewUser();
        string id = UserId(mobile);
        Game.Login(mobile);
        EnterTable("FunGames", "FunTargetTimer");
        Game.Until(() => Session(id, 1), 5, "player in room 1");
        // A join within a second of the last one is dropped by design.
        Game.Do("wait 1.2");

        // The server lost the socket's session: it left the room and is told to log in again.
        ServerFixture.Api("/admin/loginAgain", "{\"mobile\":\"" + mobile + "\"}");
        Game.Until(() => Session(id, 1), 5, "logged in and in room 1 again");
    }

    [Fact]
    public void UpdateEventChangesTheBalanceInLobbyAndAtTable()
    {
        string mobile = ServerFixture.NewUser();
        string id = UserId(mobile);
        Game.Login(mobile);
        Game.Until(() => Session(id), 10, "socket logged in");
        ServerFixture.Api("/admin/updateUser", "{\"mobile\":\"" + mobile + "\",\"totalWallet\":12345}");
        Game.UntilText("Canvas/Lobby/Header/Balance", "12345", 5);

        EnterTable("FunGames", "FunTargetTimer");
        ServerFixture.Api("/admin/updateUser", "{\"mobile\":\"" + mobile + "\",\"totalWallet\":23456}");
        Game.UntilText("Table/Money/Balance", "23456", 5);
    }

    [Fact]
    public void RefusedSocketLoginBringsBackTheLoginScreen()
    {
        string mobile = ServerFixture.NewUser();
        Game.Login(mobile);
        EnterTable("FunGames", "FunTargetTimer");

        // At a table: the token is revoked, the app resumes, the socket login is refused.
        Revoke(PlayerDataManager.GetPlayerData().token);
        Game.Do("pause", "resume");
        Game.Until(() => Game.Shown("Canvas/Login/LoginPanel") && !Game.Shown("Table"), 10, "login screen from the table");
        // The refused rejoin's answers still come in and end in one more refused login, which shows
        // the login screen afresh; the player types after that.
        Game.Do("wait 1");

        // In the lobby: the token is revoked and the server restarts; the new socket's login is refused.
        Game.Do("type Canvas/Login/LoginPanel/UserName " + mobile, "type Canvas/Login/LoginPanel/Password pass123", "click Canvas/Login/LoginPanel/Login");
        Game.Until(() => !Game.Shown("Canvas/Login") && Game.Shown("Canvas/Lobby"), 10, "lobby after login");
        Revoke(PlayerDataManager.GetPlayerData().token);
        server.StopServer();
        server.StartServer();
        Game.Until(() => Game.Shown("Canvas/Login/LoginPanel"), 10, "login screen in the lobby");
        Assert.Null(PlayerDataManager.GetPlayerData().token);
    }

    static void Revoke(string token)
    {
        using HttpClient http = new HttpClient();
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, WebConstants.API_URL + "/auth/logout") { Content = new StringContent("{}") };
        request.Headers.Add("token", token);
        Assert.Contains("Logout successful", http.Send(request).Content.ReadAsStringAsync().Result);
    }
}
