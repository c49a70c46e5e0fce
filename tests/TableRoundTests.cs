// A table follows the server's rounds (countdown, betting closes, the result on the scene's
// animator, win or lose, history, close), at a wheel table, FunTarget, AndarBahar and a race table.
using System;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ServerFixture;

/// <summary>The table as its user reaches it from the lobby, and the server's view of it (shared with BetTests).</summary>
public static class TableDriver
{
    public static double Wallet(string mobile) => (double)User(mobile)["totalWallet"];

    public static JToken Room(int roomId) => State()["rooms"].First(r => (int)r["roomId"] == roomId);

    /// <summary>What the server holds for this user in the room (bets, stake, lastWin, pendingWin).</summary>
    public static JToken Player(string mobile, int roomId)
    {
        JToken state = State();
        string userId = (string)state["users"].First(u => (string)u["mobile"] == mobile)["userId"];
        return state["rooms"].First(r => (int)r["roomId"] == roomId)["players"][userId];
    }

    public static int CountDown() => int.TryParse(Game.Text("Table/CountDown"), out int n) ? n : -1;

    /// <summary>A fresh user logs in, picks the game family and the room in the lobby and waits for the table.</summary>
    public static string Enter(string family, string room, string fields = "\"totalWallet\":10000", Func<bool> joinWhen = null)
    {
        string mobile = ServerFixture.NewUser(fields);
        Game.Login(mobile);
        Game.Until(() => !Game.Shown("Canvas/Lobby/Loading"), 10, "rooms downloaded");
        // A user takes a moment in the lobby: the game drops a join sent within its first second
        // (SocketController.SendJoiningRequest), and the host's clock starts at Game.Start.
        Game.Do("wait 1");
        if (joinWhen != null) Game.Until(joinWhen, 20, "time to join");
        Game.Do("click Canvas/Lobby/GameTypes/" + family, "click Canvas/Lobby/Rooms/" + room);
        Game.Until(() => !string.IsNullOrEmpty(Game.Text("Table/Money/Balance")), 10, room + " table");
        return mobile;
    }

    /// <summary>Waits for a betting window with at least this many seconds left.</summary>
    public static void UntilBetting(int seconds) => Game.Until(() => CountDown() >= seconds, 20, "betting with " + seconds + " s left");

    /// <summary>Waits for the server's result of the round and returns its number.</summary>
    public static string ServerResult(int roomId)
    {
        JToken room = null;
        Game.Until(() => (string)(room = Room(roomId))["state"] == "result", 12, "server result");
        return (string)room["match"]["number"];
    }
}

[Collection("game")]
public class TableRoundTests
{
    const string Won = "Congratulations!!! you won.";

    /// <summary>
    /// Opens the room from the lobby, checks the countdown runs down a second at a time, puts a chip
    /// of 10 on each of the spots (Submit when asked) and follows the round: the lock text, the
    /// server's result on the animator's text, then the win or the minimum-bet text with the
    /// server's balance, and the result at the head of the last results. Returns the user and the result.
    /// </summary>
    static (string mobile, string number) PlayRound(string family, string room, int roomId, int positions,
        (string path, string number)[] bets, bool submit, string lockText, string resultPath, string minBetText)
    {
        string mobile = TableDriver.Enter(family, room);
        TableDriver.UntilBetting(6);
        int first = TableDriver.CountDown();
        Game.Until(() => TableDriver.CountDown() == first - 1, 2, "countdown " + (first - 1));
        Stopwatch tick = Stopwatch.StartNew();
        Game.Until(() => TableDriver.CountDown() == first - 2, 2, "countdown " + (first - 2));
        Assert.InRange(tick.Elapsed.TotalSeconds, 0.7, 1.3);

        if (bets.Length > 0) Game.Do("click Table/ChipSelector/10");
        foreach (var bet in bets) Game.Do("click " + bet.path);
        if (submit) Game.Do("click Table/Buttons/Submit");
        if (bets.Length > 0) Game.UntilText("Table/TableText", "Bet Submited", 8);

        Game.UntilText("Table/TableText", lockText, 10);
        // The count ends with the window (after a mid-round join it runs up to a second behind the server).
        Assert.InRange(TableDriver.CountDown(), 0, 2);
        if (bets.Length > 0)
        {
            // Betting is closed once the count is out: another chip changes nothing.
            Game.Until(() => TableDriver.CountDown() == 0, 3, "countdown 0");
            string balance = Game.Text("Table/Money/Balance");
            Game.Do("click " + bets[0].path);
            Assert.Equal(balance, Game.Text("Table/Money/Balance"));
        }
        string previous = Game.Text("Table/LastResults/1");
        string number = TableDriver.ServerResult(roomId);
        double stake = 10 * bets.Length;
        double win = bets.Any(b => b.number == number) ? 10 * positions : 0;
        // Andar Bahar deals until the open card's rank turns up: a long deal outlasts the 5 s result.
        // A race keeps the previous history row until it has run.
        Game.Until(() =>
        {
            if (Game.Shown("Table/Race/Running")) Assert.Equal(previous, Game.Text("Table/LastResults/1"));
            return Game.Text(resultPath) == number;
        }, 12, resultPath + " == " + number);
        Game.UntilText("Table/TableText", win > 0 ? Won : minBetText, 5);
        // A lost round's minimum-bet text comes back with the result, not with the next betting window.
        if (win == 0) Assert.Equal("result", (string)TableDriver.Room(roomId)["state"]);
        Assert.Equal(10000 - stake + win, TableDriver.Wallet(mobile));
        Assert.Equal((10000 - stake + win).ToString(), Game.Text("Table/Money/Balance"));
        if (win > 0) Assert.Equal(win.ToString(), Game.Text("Table/Money/Win"));
        Game.UntilText("Table/LastResults/1", number, 10);
        return (mobile, number);
    }

    static void CloseToLobby()
    {
        Game.Do("click Table/Header/Close");
        Game.Until(() => Game.Shown("Canvas/Lobby") && !Game.Shown("Table"), 10, "lobby after close");
    }

    [Fact]
    public void WheelTableRoundOnEveryNumberWinsAndItsHistoryRowShowsBetAndWin()
    {
        var bets = Enumerable.Range(1, 10).Select(i => ("Table/Layout/" + i, i.ToString())).ToArray();
        (_, string number) = PlayRound("FunGames", "FunTargetTimer", 1, 10, bets, true, "No More Bet", "Table/Wheel/LastWin", "Minimum Bet is 1");
        // The player's own rounds: the panel opens once betting is open again.
        TableDriver.UntilBetting(3);
        Game.Do("click Table/Header/History");
        Assert.Equal(number + "  Bet 100  Win 100", Game.Text("Table/History/Rows/Row(Clone)"));
        Game.Do("click Table/History/Close");
        CloseToLobby();
    }

    [Fact]
    public void TakeBetTableRoundWithoutBetsClearsLockTextAndShowsItsMinimumBetAgain()
    {
        // FunTarget has its own texts: none at the lock and "Your Minimum Bet Is 1".
        PlayRound("FunGames", "FunTarget", 2, 10, new (string, string)[0], false, "", "Table/Wheel/LastWin", "Your Minimum Bet Is 1");
        CloseToLobby();
    }

    [Fact]
    public void AndarBaharRoundOnBothSidesShowsTheWinningSideAndPaysIt()
    {
        var bets = new[] { ("Table/Layout/SpecialButtons/Andar", "18"), ("Table/Layout/SpecialButtons/Bahar", "19") };
        PlayRound("CardGames", "AndarBahar", 11, 2, bets, false, "No More Bet", "Table/Cards/ResultNumber", "Minimum Bet is 1");
        CloseToLobby();
    }

    [Fact]
    public void RaceTableSendsAnUnsubmittedBetAtTwoSecondsAndPaysOrLosesIt()
    {
        // No Submit: the race table sends the bet by itself two seconds before the lock.
        PlayRound("RaceGames", "BullRace", 12, 10, new[] { ("Table/Layout/7", "7") }, false, "No More Bet", "Table/Race/Result", "Minimum Bet is 1");
        CloseToLobby();
    }

    [Fact]
    public void TableButtonsOpenTheirPanelsAndGoldenJackpotShowsTheWinPanel()
    {
        TableDriver.Enter("RouletteGames", "GoldenJackpot");
        TableDriver.UntilBetting(4);
        foreach (var (button, panel) in new[] { ("Info", "InfoScreen"), ("Rules", "Rules"), ("History", "History") })
        {
            Game.Do("click Table/Header/" + button);
            Assert.True(Game.Shown("Table/" + panel), panel);
            Game.Do("click Table/" + panel + "/Close");
            Assert.False(Game.Shown("Table/" + panel), panel);
        }
        Game.Do("click Table/Header/Zoom");
        Assert.True(Game.Shown("Table/ZoomEffect"));
        Game.Do("click Table/Header/Zoom");
        Assert.False(Game.Shown("Table/ZoomEffect"));
        // Betting closed (the count, up to a second behind the server after a join, is out): the buttons open nothing.
        Game.Until(() => TableDriver.CountDown() == 0, 12, "countdown 0");
        Game.Do("click Table/Header/Info", "click Table/Header/Rules", "click Table/Header/History", "click Table/Header/Zoom");
        Assert.DoesNotContain(new[] { "InfoScreen", "Rules", "History", "ZoomEffect" }, p => Game.Shown("Table/" + p));

        // After the wheel the panel shows the number's roulette properties (37 is zero: none of them).
        int n = int.Parse(TableDriver.ServerResult(10));
        Game.Until(() => Game.Shown("Table/JackpotWin"), 8, "jackpot win panel");
        bool zero = n == 37;
        bool red = new[] { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 }.Contains(n);
        string[] expected = { zero ? "0" : n.ToString(), zero ? "" : n % 2 == 0 ? "Even" : "Odd", zero ? "" : n <= 18 ? "1-18" : "19-36",
            zero ? "" : n <= 12 ? "1-12" : n <= 24 ? "13-24" : "25-36", zero ? "" : "Col " + (n % 3 == 0 ? 3 : n % 3) };
        Assert.Equal(expected, new[] { "NumberText", "OddEventText", "Result", "Result (1)", "Col" }.Select(t => Game.Text("Table/JackpotWin/" + t)));
        Assert.Equal(zero ? Color.green : red ? Color.red : Color.black, EngineHost.Find("Table/JackpotWin/ColorImg").GetComponent<Image>().color);
    }

    [Fact]
    public void JoiningLateInTheResultShowsTheServersBalance()
    {
        // Past the result's first two seconds no wheel plays: the table shows the wallet at once.
        TableDriver.Enter("RouletteGames", "GoldenJackpot", joinWhen: () => TableDriver.Room(10) is JToken r
            && (string)r["state"] == "result" && (int)r["remainingTime"] == 2);
        Game.Until(() => Game.Text("Table/Header/HandId") != "", 3, "join handled");
        Game.Do("wait 0.2");
        Assert.Equal("result", (string)TableDriver.Room(10)["state"]);
        Assert.Equal("10000", Game.Text("Table/Money/Balance"));
    }

    [Fact]
    public void MaintenanceSetByTheServerShowsAtRoundEndAndItsOkQuits()
    {
        TableDriver.Enter("FunGames", "FunTargetTimer");
        try
        {
            // The settings reach the table through update-event; the notice waits for the round's end.
            ServerFixture.Api("/admin/updateSettings", "{\"isAppUnderMaintenance\":true,\"maintenanceModeDesc\":\"Back in an hour\"}");
            Game.UntilText("Table/Message/Text", "Back in an hour", 25);
            Game.Do("click Table/Message/Ok");
            Assert.True(UnityEngine.EngineHost.QuitRequested);
        }
        finally
        {
            ServerFixture.Api("/admin/updateSettings", "{\"isAppUnderMaintenance\":false,\"maintenanceModeDesc\":\"\"}");
        }
    }
}
