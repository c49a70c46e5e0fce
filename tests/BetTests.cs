// Bets at a FunTargetTimer and a RouletteTimer table (place, limits, remove, undo, clear,
// double, submit, repeat), the take-bet room's held win and the manual roulette's spin.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("game")]
public class BetTests
{
    static void Money(string balance, string totalBet)
    {
        Assert.Equal(balance, Game.Text("Table/Money/Balance"));
        Assert.Equal(totalBet, Game.Text("Table/Money/TotalBet"));
    }

    static void Strip(string message) => Assert.Equal(message, Game.Text("Table/Strip/Text"));

    [Theory]
    // FunTargetTimer keeps the chips until Submit; RouletteTimer sends each change (updateBet).
    [InlineData("FunGames", "FunTargetTimer", 1, "Table/Layout/3", "Table/Layout/4", 0)]
    [InlineData("RouletteGames", "RouletteTimer", 6, "Table/Layout/Straight/17", "Table/Layout/Straight/18", 2000)]
    public void ChipsMoveBetweenBalanceAndTotalBetWithinTheLimits(string family, string room, int roomId, string spotA, string spotB, double serverStake)
    {
        string mobile = TableDriver.Enter(family, room, "\"totalWallet\":2500");
        TableDriver.UntilBetting(5);
        Game.Do("click Table/ChipSelector/10", "click " + spotA);
        Money("2490", "10");
        Game.Do("rclick " + spotA);
        Money("2500", "0");
        Game.Do("click " + spotA, "click " + spotB, "click Table/Buttons/Undo");
        Money("2490", "10");
        Game.Do("click Table/Buttons/DoubleUp");
        Money("2480", "20");
        Assert.Equal("20", Game.Text("Table/Chips/Chip(Clone)/Text"));
        Game.Do("click Table/Buttons/Clear");
        Money("2500", "0");
        Assert.False(Game.Shown("Table/Chips/Chip(Clone)"));

        Game.Do("click Table/ChipSelector/1000", "click " + spotA, "click " + spotA);
        Money("500", "2000");
        Game.Do("click Table/ChipSelector/500", "click " + spotA);
        Strip("Maximum Bet is 2000");
        Money("500", "2000");
        Game.Do("click Table/ChipSelector/1000", "click " + spotB);
        Strip("You don't have enough chips to bet");
        Money("500", "2000");
        Game.Until(() => (double)TableDriver.Player(mobile, roomId)["stake"] == serverStake, 3, "server stake " + serverStake);
    }

    [Theory]
    [InlineData("FunGames", "FunTargetTimer", 1, "Table/Layout/3", "Table/Layout/4", "3", "4")]
    [InlineData("RouletteGames", "RouletteTimer", 6, "Table/Layout/Straight/17", "Table/Layout/Straight/18", "17", "18")]
    public void SubmitSendsTheBetsAndNextRoundsRepeatPutsThemBack(string family, string room, int roomId, string spotA, string spotB, string numberA, string numberB)
    {
        string mobile = TableDriver.Enter(family, room);
        TableDriver.UntilBetting(4);
        Game.Do("click Table/ChipSelector/10", "click " + spotA, "click " + spotB, "click Table/Buttons/Submit");
        Game.UntilText("Table/TableText", "Bet Submited", 3);
        Assert.Equal((string)TableDriver.Room(roomId)["handId"], Game.Text("Table/Header/HandId"));
        var held = TableDriver.Player(mobile, roomId);
        Assert.Equal(20, (double)held["stake"]);
        Assert.Equal(new[] { numberA, numberB }, held["bets"]["0"].Select(o => ((JObject)o).Properties().Single().Name).OrderBy(n => n));

        // After the result the next betting window offers the round's bets again.
        Game.Until(() => Game.Shown("Table/Buttons/PrevBet"), 25, "repeat button");
        double wallet = TableDriver.Wallet(mobile);
        Game.Do("click Table/Buttons/PrevBet");
        Money((wallet - 20).ToString(), "20");
        Transform chips = EngineHost.Find("Table/Chips").transform;
        Assert.Equal(new[] { "10", "10" }, Enumerable.Range(0, chips.childCount).Select(i => chips.GetChild(i).Find("Text").GetComponent<Text>().text));
    }

    /// <summary>Right-clicks take the chips back from these spots; no chip may be left elsewhere.</summary>
    static void TakeBack(params int[] spots)
    {
        foreach (int n in spots) Game.Do("rclick Table/Layout/" + n);
        Money("10000", "0");
        Assert.False(Game.Shown("Table/Chips/Chip(Clone)"));
    }

    [Fact]
    public void ShortcutButtonsAndNumberKeysPlaceChips()
    {
        string mobile = TableDriver.Enter("FunGames", "FunTargetTimer");
        TableDriver.UntilBetting(6);
        // The join's player object (it sets the balance) comes a moment after the countdown.
        Game.Do("wait 0.5", "click Table/ChipSelector/10");
        // A chip of 10 on each number of the group (BetHandller: upper 1-6, lower 7-10, colours red 1,3,7,9, green 5,10, black 2,4,6,8).
        var groups = new (string button, int[] spots)[]
        {
            ("Odd", new[] { 1, 3, 5, 7, 9 }), ("Even", new[] { 2, 4, 6, 8, 10 }), ("Upper", new[] { 1, 2, 3, 4, 5, 6 }), ("Lower", new[] { 7, 8, 9, 10 }),
            ("Red", new[] { 1, 3, 7, 9 }), ("Green", new[] { 5, 10 }), ("Black", new[] { 2, 4, 6, 8 }),
        };
        foreach (var (button, spots) in groups)
        {
            Game.Do("click Table/Buttons/" + button);
            Money((10000 - 10 * spots.Length).ToString(), (10 * spots.Length).ToString());
            TakeBack(spots);
        }
        // Keys 3 and 0 (spot 10); clear last takes spot 10 back, once; undo then takes back the chip on 3.
        Game.Do("key Alpha3", "wait 0.3", "key Alpha0", "wait 0.3");
        Money("9980", "20");
        Game.Do("click Table/Buttons/ClearLast", "click Table/Buttons/ClearLast");
        Money("9990", "10");
        Game.Do("click Table/Buttons/Undo");
        TakeBack();
        // Enter submits what is on the table.
        Game.Do("key Alpha3", "wait 0.3", "key Return", "wait 0.3");
        Game.Until(() => (double)TableDriver.Player(mobile, 1)["stake"] == 10, 3, "server stake 10");
        Assert.Equal("3", ((JObject)TableDriver.Player(mobile, 1)["bets"]["0"].Single()).Properties().Single().Name);
    }

    [Fact]
    public void TakeBetRoomHoldsTheWinUntilTakeCreditsIt()
    {
        string mobile = TableDriver.Enter("FunGames", "FunTarget");
        TableDriver.UntilBetting(4);
        // A chip on every number always wins: 10 x 10 back for 100 staked. Each chip goes to the
        // server at once, with the total charged for the whole group.
        Game.Do("click Table/ChipSelector/10", "click Table/Buttons/Upper", "click Table/Buttons/Lower");
        Game.Until(() => (double?)TableDriver.Player(mobile, 2)["totalBetAmount"] == 100, 3, "the server's total 100");
        // While the wheel turns the stake is off the balance once.
        TableDriver.ServerResult(2);
        Assert.Equal("9900", Game.Text("Table/Money/Balance"));
        Game.UntilText("Table/TableText", "Congratulations!!! you won.", 25);
        Assert.True(Game.Shown("Table/Buttons/TakeBet"));
        Assert.Equal("100", Game.Text("Table/Money/Win"));
        Assert.Equal("9900", Game.Text("Table/Money/Balance"));
        Assert.Equal(100, (double)TableDriver.Player(mobile, 2)["pendingWin"]);

        // The held win blocks new bets in the next round until it is taken.
        Game.Until(() => (string)TableDriver.Room(2)["state"] == "betting", 10, "next betting");
        Game.Do("wait 0.5", "click Table/Layout/ChipsBg/1");
        Assert.Equal("9900", Game.Text("Table/Money/Balance"));

        Game.Do("click Table/Buttons/TakeBet");
        Game.UntilText("Table/Money/Balance", "10000", 5);
        Assert.Equal("+100", Game.Text("Table/Money/WinAnim"));
        Assert.Equal(10000, TableDriver.Wallet(mobile));
        Assert.Equal(0, (double)TableDriver.Player(mobile, 2)["pendingWin"]);
    }

    [Fact]
    public void ManualRouletteSpinPlaysAResultAtOnce()
    {
        string mobile = TableDriver.Enter("RouletteGames", "RouletteTimerManualMode");
        Game.Do("click Table/ChipSelector/10", "click Table/Layout/Straight/17");
        Money("9990", "10");
        Game.Do("click Table/Buttons/Spin");
        string number = TableDriver.ServerResult(36);
        string local = number == "37" ? "0" : number;
        Game.UntilText("Table/Wheel/LastWin", local, 8);
        Assert.Equal(number == "17" ? "Congratulations!!! you won." : "Minimum Bet is 1", Game.Text("Table/TableText"));
        Assert.Equal(number == "17" ? 10360 : 9990, TableDriver.Wallet(mobile));
        Assert.Equal(TableDriver.Wallet(mobile).ToString(), Game.Text("Table/Money/Balance"));
    }
}
