// The lobby after login: rooms by server and user, game-type buttons, opening each table,
// settings texts, creator panels, a blocked account and the app download screen.
using System.Collections.Generic;
using System.Linq;
using CasinoGames;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs in the "game" collection, sharing one server process and its state with the other table
/// tests.
/// </summary>
[Collection("game")]
public class LobbyTests
{
    /// <summary>
    /// Path prefixes for the lobby canvas and its header.
    /// </summary>
    const string Lobby = "Canvas/Lobby/";
    const string Header = "Canvas/Lobby/Header/";

    static void LoginAndWaitForRooms(string mobile)
    {
        Game.Login(mobile);
        // Waits for the loading panel to go, so room tiles are in place before any test reads
        // them.
        Game.Until(() => !Game.Shown(Lobby + "Loading"), 10, "rooms downloaded");
    }

    /// <summary>
    /// Opens the family and collects the names of the active children of Rooms in child order, so
    /// the assertions check order too. It then clicks Back, so each call starts and ends on the
    /// game-type buttons.
    /// </summary>
    static string[] ShownRooms(string family)
    {
        Game.Do("click " + Lobby + "GameTypes/" + family);
        Transform rooms = EngineHost.Find(Lobby + "Rooms").transform;
        List<string> shown = new List<string>();
        for (int i = 0; i < rooms.childCount; i++)
        {
            if (rooms.GetChild(i).gameObject.activeSelf) shown.Add(rooms.GetChild(i).name);
        }
        Game.Do("click " + Lobby + "Back");
        return shown.ToArray();
    }

    [Fact]
    public void GameTypeButtonsShowOnlyActiveRoomsTheUserMayEnter()
    {
        // Room 7 (GreenTable) is allowed but switched off on the server; room 4 is active but not allowed.
        string mobile = ServerFixture.NewUser("\"totalWallet\":10000,\"availableRoomIds\":[1,2,6,7]");
        LoginAndWaitForRooms(mobile);

        // Opening a family hides the type buttons and shows Back; Back reverses this and hides the
        // rooms list.
        Game.Do("click " + Lobby + "GameTypes/RouletteGames");
        Assert.False(Game.Shown(Lobby + "GameTypes"));
        Assert.True(Game.Shown(Lobby + "Back"));
        Game.Do("click " + Lobby + "Back");
        Assert.True(Game.Shown(Lobby + "GameTypes"));
        Assert.False(Game.Shown(Lobby + "Rooms"));

        // With rooms 1, 2, 6 and 7 allowed, only RouletteTimer (room 6) and the two fun rooms (1
        // and 2) show. The coming-soon card tiles show either way.
        Assert.Equal(new[] { "RouletteTimer" }, ShownRooms("RouletteGames"));
        Assert.Equal(new[] { "FunTargetTimer", "FunTarget" }, ShownRooms("FunGames"));
        Assert.Equal(new[] { "ComingSoon1", "ComingSoon2" }, ShownRooms("CardGames"));

        // An admin opens every room (-1): the pushed player data reaches the lobby.
        ServerFixture.Api("/admin/updateUser", "{\"mobile\":\"" + mobile + "\",\"availableRoomIds\":[-1]}");
        // The update arrives while logged in, so the test polls until five roulette tiles show;
        // each poll reopens and closes the family.
        Game.Until(() => ShownRooms("RouletteGames").Length == 5, 10, "all active roulette rooms");
        Assert.Equal(new[] { "RouletteTimer", "AmericanRoulette", "RouletteTimerManualMode", "FunCasino", "GoldenJackpot" },
            ShownRooms("RouletteGames"));
        // With every room open, AndarBahar now shows ahead of the coming-soon tiles.
        Assert.Equal(new[] { "AndarBahar", "ComingSoon1", "ComingSoon2" }, ShownRooms("CardGames"));
    }

    [Fact]
    public void EachRoomOpensItsTableSceneAndItsCloseReturnsToTheLobby()
    {
        (string family, GameTypes room, Scenes scene)[] tables =
        {
            ("RouletteGames", GameTypes.RouletteTimer, Scenes.RouletteTimer),
            ("RouletteGames", GameTypes.AmericanRoulette, Scenes.AmericanRoulette),
            ("RouletteGames", GameTypes.RouletteTimerManualMode, Scenes.RouletteTimer),
            ("RouletteGames", GameTypes.FunCasino, Scenes.FunCasino),
            ("RouletteGames", GameTypes.GoldenJackpot, Scenes.GoldenJackpot),
            ("FunGames", GameTypes.FunTargetTimer, Scenes.FunTargetTimer),
            ("FunGames", GameTypes.FunTarget, Scenes.FunTarget),
            ("FunGames", GameTypes.Spin2WinProTimer, Scenes.Spin2WinProTimer),
            ("FunGames", GameTypes.AB_Spin, Scenes.AB_Spin),
            ("CardGames", GameTypes.AndarBahar, Scenes.AndarBahar),
            ("RaceGames", GameTypes.BullRace, Scenes.BullRace),
            ("RaceGames", GameTypes.CarRace, Scenes.CarRace),
            ("RaceGames", GameTypes.PingPong, Scenes.PingPong),
        };
        LoginAndWaitForRooms(ServerFixture.NewUser());
        foreach ((string family, GameTypes room, Scenes scene) in tables)
        {
            // Tiles are named after the GameTypes value.
            string tile = Lobby + "Rooms/" + room;
            // Back in the lobby the rooms the user may enter come with the balance fetch; a user
            // who finds the list empty opens the family again.
            Game.Until(() =>
            {
                if (Game.Shown(Lobby + "Back")) Game.Do("click " + Lobby + "Back");
                Game.Do("click " + Lobby + "GameTypes/" + family);
                return Game.Shown(tile);
            }, 10, room + " tile");
            // The table's title names the scene. The manual-mode flag must be set only for
            // RouletteTimerManualMode, which shares the RouletteTimer scene.
            Game.Do("click " + tile);
            Game.UntilText("Table/Title", scene.ToString());
            Assert.Equal(room == GameTypes.RouletteTimerManualMode, GameManager.instance.GetCurrentRoomData().isManualMode);
            // Closing must bring back the game-type buttons and remove the Table object before the
            // next room is tried.
            Game.Do("click Table/Header/Close");
            Game.Until(() => Game.Shown(Lobby + "GameTypes") && !Game.Shown("Table"), 10, "lobby after closing " + scene);
        }
    }

    [Fact]
    public void HeaderAndFooterShowTheServersSettingsAndCloseQuits()
    {
        LoginAndWaitForRooms(ServerFixture.NewUser());
        Game.UntilText(Header + "HeaderText", "Deposits and withdrawals are processed within 24 hours.");
        Assert.EndsWith("Contact Us - 9999900000,support@casino.example", Game.Text(Lobby + "Footer/FooterText"));
        Assert.False(Game.Shown("Canvas/AppDownload"));
        // The finally block puts the default settings back, because the server's state lasts for
        // the whole run and other tests expect these texts.
        try
        {
            // New settings reach the header and footer without a new login.
            ServerFixture.Api("/admin/updateSettings", "{\"depositWithdrawMsg\":\"Withdrawals paused today\",\"email\":\"help@casino.example\"}");
            Game.UntilText(Header + "HeaderText", "Withdrawals paused today");
            Assert.EndsWith("Contact Us - 9999900000,help@casino.example", Game.Text(Lobby + "Footer/FooterText"));
        }
        finally
        {
            ServerFixture.Api("/admin/updateSettings", "{\"depositWithdrawMsg\":\"Deposits and withdrawals are processed within 24 hours.\",\"email\":\"support@casino.example\"}");
        }
        // The header's Close asks the app to quit.
        Game.Do("click " + Header + "Close");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void CreatorDecidesWalletAdminAgentAndInviteButtons()
    {
        // An Admin-created user gets the admin panel and invite but no wallet, quick cash or agent
        // panel; an Agent-created user gets the reverse. Each Login restarts the game first.
        Game.Login(ServerFixture.NewUser("\"createdBy\":\"Admin\""));
        Assert.True(Game.Shown(Header + "AdminPanel") && Game.Shown(Header + "Invite"));
        Assert.False(Game.Shown(Header + "Wallet") || Game.Shown(Lobby + "ExeUI/QuickCash") || Game.Shown(Header + "AgentPanel"));

        Game.Login(ServerFixture.NewUser("\"createdBy\":\"Agent\""));
        Assert.True(Game.Shown(Header + "AgentPanel") && Game.Shown(Header + "Wallet") && Game.Shown(Lobby + "ExeUI/QuickCash/Withdraw"));
        Assert.False(Game.Shown(Header + "AdminPanel") || Game.Shown(Header + "Invite"));
    }

    [Fact]
    public void BlockedUserGetsTheBlockedMessageAndItsOkQuits()
    {
        string mobile = ServerFixture.NewUser("\"isAccountBlock\":true");
        Game.Start();
        // Logs in by hand, because Game.Login waits for the lobby and a blocked user never reaches
        // it.
        Game.Do("type Canvas/Login/LoginPanel/UserName " + mobile, "type Canvas/Login/LoginPanel/Password pass123", "click Canvas/Login/LoginPanel/Login");
        Game.UntilText("Canvas/Message/Text", "Your account is blocked by admin, please contact with admin to unlock your account");
        Assert.False(Game.Shown("Canvas/Lobby"));
        Game.Do("click Canvas/Message/Ok");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void NewerVersionInSettingsOpensTheDownloadScreen()
    {
        try
        {
            // A settings version above the app's 1.0 must open the download screen, and Download
            // must open the settings' URL. The finally block restores 1.0 so later logins are not
            // sent to this screen.
            ServerFixture.Api("/admin/updateSettings", "{\"appVersion\":\"1.2\",\"appUrl\":\"http://127.0.0.1:3038/download-1.2\"}");
            Game.Login(ServerFixture.NewUser());
            Game.Until(() => Game.Shown("Canvas/AppDownload"), 10, "download screen");
            Assert.Contains("1.2", Game.Text("Canvas/AppDownload/Version"));
            Game.Do("click Canvas/AppDownload/Download");
            Assert.Contains("OpenURL: http://127.0.0.1:3038/download-1.2", EngineHost.Log);
        }
        finally
        {
            ServerFixture.Api("/admin/updateSettings", "{\"appVersion\":\"1.0\",\"appUrl\":\"http://127.0.0.1:3038/download\"}");
        }
    }
}
