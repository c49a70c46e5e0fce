// The public helpers (Ludo validations and text helpers, CasinoGames.JsonUtility,
// BetUtility's bet payload), each rule checked once from what it is meant to do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CasinoGames;
using LitJson;
using Ludo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Json = CasinoGames.JsonUtility;

/// <summary>
/// Checks the static helpers directly on engine objects built in the test. It is not in the "game"
/// collection, so it runs without the shared server fixture.
/// </summary>
public class HelperRulesTests
{
    /// <summary>
    /// Runs the check on each text and fails on the first text it accepts, naming that text in the
    /// message. With no texts it passes without checking anything.
    /// </summary>
    static void Rejects(Func<string, bool> check, params string[] texts)
    {
        foreach (string text in texts) Assert.False(check(text), "accepted \"" + text + "\"");
    }

    /// <summary>
    /// Creates an empty GameObject with this name, parents it under the given transform and returns
    /// it so calls can nest. For example, Child(Child(roulette, "Split"), "1_2") builds a two-level
    /// path in one line.
    /// </summary>
    static Transform Child(Transform parent, string name)
    {
        Transform child = new GameObject(name).transform;
        child.SetParent(parent);
        return child;
    }

    [Fact]
    public void ChecksAcceptValidInputAndRejectEachKindOfInvalidInput()
    {
        // A valid address leaves the out error empty. The same variable is reused so the failing
        // call below can be checked for its message.
        Assert.True(ValidationsScript.IsValidUPI("ravi@okbank", out string error));
        Assert.Equal("", error);
        Assert.False(ValidationsScript.IsValidUPI("ravi.okbank", out error));
        Assert.Equal("Please enter valid VPA", error);
        Rejects(t => ValidationsScript.IsValidUPI(t, out _), "a@", "a@b@c", "@okbank", "ravi@");
        // The one-argument overload is held to a different rule than the out overload: a
        // six-character text without '@' passes and a five-character one fails.
        Assert.True(ValidationsScript.IsValidUPI("abcdef"));
        Rejects(ValidationsScript.IsValidUPI, "abcde");

        // Each check pins one boundary around a valid sample. For the 12-digit sample, 11 digits,
        // 13 digits and a trailing letter are each rejected.
        Assert.True(ValidationsScript.IsValidAdharNo("123456789012"));
        Rejects(ValidationsScript.IsValidAdharNo, "12345678901", "1234567890123", "12345678901A");
        Assert.True(ValidationsScript.IsValidPanNo("ABCDE1234F"));
        Rejects(ValidationsScript.IsValidPanNo, "ABCDE1234", "ABCDE1234FG", "ABCD12345F", "ABCDEF123G");
        Assert.True(ValidationsScript.IsValidAccountNo("123456"));
        Rejects(ValidationsScript.IsValidAccountNo, "12345", "12345X");
        Assert.True(ValidationsScript.IsValidIFSC("SBIN0001234"));
        Rejects(ValidationsScript.IsValidIFSC, "SBIN0", "SBIN00012345");
        Assert.True(ValidationsScript.IsValidAccountHolderName("Ravi K"));
        Rejects(ValidationsScript.IsValidAccountHolderName, "Ravi ");
        Assert.True(ValidationsScript.IsValidBannkName("X"));
        Rejects(ValidationsScript.IsValidBannkName, "");
        Assert.True(ValidationsScript.IsValidbankAddress("Pune1"));
        Rejects(ValidationsScript.IsValidbankAddress, "Pune");
        Assert.True(ValidationsScript.IsValidPassword("abc"));
        Rejects(ValidationsScript.IsValidPassword, "ab");
        Assert.True(ValidationsScript.IsValidUserName("Ravi"));
        Rejects(ValidationsScript.IsValidUserName, "", "Ravi K", "Ravi1");
        Assert.True(ValidationsScript.IsValidMobileNo("9876543210"));
        Rejects(ValidationsScript.IsValidMobileNo, "987654321", "+919876543210", "98765 4321");

        // The rejected list covers one case each: a missing '@', two '@', an empty local part, no
        // dot in the domain, a space, a double dot, a dot just before '@', a dot just after '@'
        // and a trailing dot.
        Assert.True(ValidationsScript.IsValidEmailId("ravi.k_1@mail.co.in"));
        Rejects(ValidationsScript.IsValidEmailId, "ravi.mail.com", "ravi@x@mail.com", "@mail.com", "ravi@mailcom",
            "ravi k@mail.com", "ravi..k@mail.com", "ravi.@mail.com", "ravi@.mail.com", "ravi@mail.com.");

        Assert.True(1.IsEnabled());
        Assert.False(0.IsEnabled());
    }

    [Fact]
    public void FormattingHelpersWriteTheMeantText()
    {
        // Sets the current thread's culture so the group separator and decimal point below do not
        // depend on the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // AddComma drops the fraction instead of rounding, so 1234567.9 gives "1,234,567". With a
        // width argument it pads with zeros, so 45 becomes "0045".
        Assert.Equal("1,234,567", 1234567.9.AddComma());
        Assert.Equal("123", 123.0.AddComma());
        Assert.Equal("0045", 45.0.AddComma(4));
        // MakeString writes whole values without decimals and other values with two, so 5.257
        // rounds to "5.26".
        Assert.Equal("5", 5.0.MakeString());
        Assert.Equal("5.26", 5.257.MakeString());
        Assert.Equal("5.00", ValidationsScript.ParseFloatIntoString(5f));
        Assert.Equal("<color=#FF0000>Won</color>", "Won".ApplyColor("#FF0000"));

        // Days lead the text, with "Day" for one and "Days" otherwise. Zero days leaves only
        // hh:mm:ss.
        Assert.Equal("1 Day 02:03:04", new TimeSpan(1, 2, 3, 4).ConvertToStringTime());
        Assert.Equal("2 Days 10:00:59", new TimeSpan(2, 10, 0, 59).ConvertToStringTime());
        Assert.Equal("00:45:00", new TimeSpan(0, 0, 45, 0).ConvertToStringTime());

        // AddSpaceInWords splits camel case and lowercases the words after the first. Already
        // spaced text stays the same, and null gives an empty string, not null.
        Assert.Equal("Play with friends", "PlayWithFriends".AddSpaceInWords());
        Assert.Equal("Play With", "Play With".AddSpaceInWords());
        Assert.Equal("", ((string)null).AddSpaceInWords());
        // Only letters and digits survive; the dash, the space and the '!' are all removed.
        Assert.Equal("Ab12", "Ab-1 2!".RemoveSpecialCharacters());

        // In computer mode the text ignores the ids. The other modes show the table and room ids
        // joined by '-' and the win amount. A fractional amount such as 12.5 is written with two
        // decimals ("12.50"), while 250 has none.
        MatchDetails match = new MatchDetails { tableId = "T7", roomId = "R3", winnigAmount = 250 };
        match.gameMode = GameMode.PlAY_WITH_COMPUTER;
        Assert.Equal("Vs Computer", UtilityScript.GetTableIdText(match));
        match.gameMode = GameMode.PlAY_WITH_FRIENDS;
        Assert.Equal("Private Table Online T7-R3  Win Amount : 250", UtilityScript.GetTableIdText(match));
        match.gameMode = GameMode.TOURNAMENT;
        match.isQuickMode = true;
        match.winnigAmount = 12.5;
        Assert.Equal("Tournament Fast T7-R3  Win Amount : 12.50", UtilityScript.GetTableIdText(match));

        // 3 wins and 2 losses are 34 points: level 1 and 9 of the next 25.
        float[] level = ValidationsScript.GetUserLevel(3, 2);
        Assert.Equal(new[] { 1f, 0.36f }, level);
        // Taken with the case above, these pin a win at 10 points and a loss at 2. Five wins are
        // 50 points, exactly two levels of 25, so the fraction is 0.
        Assert.Equal(new[] { 2f, 0f }, ValidationsScript.GetUserLevel(5, 0));
        // Wins are expected from columns 0 and 1 of rows 1 to 3, losses from columns 2 and 3. Row
        // 0 holds 1000s, so a sum that wrongly included it would show at once. The powers of two
        // make each cell's presence readable in the total.
        int[,] matches = { { 1000, 1000, 1000, 1000 }, { 1, 2, 4, 8 }, { 16, 32, 64, 128 }, { 256, 512, 1024, 2048 } };
        Assert.Equal(1 + 2 + 16 + 32 + 256 + 512, ValidationsScript.GetTotalWinMatches(matches));
        Assert.Equal(4 + 8 + 64 + 128 + 1024 + 2048, ValidationsScript.GetTotalLoseMatches(matches));

        // The order id is the prefix, then the user id set here, then a random tail. The length
        // counts the whole id: 12 leaves 7 characters after "ORD42" (2 digits, then 5 lowercase
        // letters), 7 leaves 2 letters, and no length gives no tail.
        PlayerDataManager.SetPlayerData(new PlayerPersonalData { userId = "42" });
        string orderId = ValidationsScript.GetOrderId("ORD", 12);
        Assert.Matches("^ORD42[0-9]{2}[a-z]{5}$", orderId);
        Assert.Matches("^ORD42[a-z]{2}$", ValidationsScript.GetOrderId("ORD", 7));
        Assert.Equal("ORD42", ValidationsScript.GetOrderId("ORD"));
    }

    [Fact]
    public void VersionCompareDecidesWhetherTheAppIsUpToDate()
    {
        // Spaces around each part are tolerated; a letter or blank text makes the version invalid.
        Assert.True(" 1. 2 ".IsValidVersion());
        Assert.False("1.2a".IsValidVersion());
        Assert.False("   ".IsValidVersion());

        // The engine stand-in's Application.version is "1.0".
        Assert.True(UtilityScript.IsAppUpToDate("0.9"));
        // A higher minor or patch version means the app is out of date, while "1.0.0" counts as
        // equal. A letter-prefixed text like "v1.2" is reported up to date even though 1.2 is
        // above 1.0.
        Assert.False(UtilityScript.IsAppUpToDate("1.1"));
        Assert.True(UtilityScript.IsAppUpToDate("1.0.0"));
        Assert.False(UtilityScript.IsAppUpToDate("1.0.1"));
        Assert.True(UtilityScript.IsAppUpToDate("v1.2"));
    }

    [Fact]
    public void PlacedBetsGoToTheServerFormAndBack()
    {
        EngineHost.Init();
        // The manager is needed because the payload's roomId comes from the room data set on it
        // below.
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();

        // Builds a roulette table from names alone: group transforms (Straight, Split,
        // SpecialBets) with one leaf per spot. The initializer makes one BetData per leaf, in
        // hierarchy order.
        Transform roulette = new GameObject("RouletteTable").transform;
        Transform straight = Child(roulette, "Straight");
        Child(straight, "17");
        Child(straight, "37");
        Child(Child(roulette, "Split"), "1_2");
        Transform special = Child(roulette, "SpecialBets");
        Child(special, "1_2_3_4_5_6_7_8_9_10_11_12");
        Child(special, "RedColor");
        List<BetData> spots = BetUtility.InitialiszeRouletteTable(roulette);
        // Both straight spots share one type index, and the list follows child order.
        Assert.Equal(new[] { "0", "0", "4", "7", "31" }, spots.Select(s => s.betTypeIndex));
        // Two chips on 17 add up to 15, shown as {"17":15}. The split goes out with its number
        // list [1,2], and the special types go out as plain amounts. Straight 37 has no chip and
        // is left out of the payload.
        spots[0].OnClickOnPlaceBet(10);
        spots[0].OnClickOnPlaceBet(5);
        spots[2].OnClickOnPlaceBet(20);
        spots[3].OnClickOnPlaceBet(50);
        spots[4].OnClickOnPlaceBet(30);
        manager.SetCurrentRoomData(new RoomData { roulleteRoomId = 6 });
        // The caller passes the total, 115 = 10 + 5 + 20 + 50 + 30; the payload writes it as a
        // double (115.0).
        string payload = spots.ParseBetIntoServerReadableForm(Scenes.RouletteTimer, 115);
        Assert.Equal("{\"roomId\":6,\"totalBetAmount\":115.0,\"bets\":{\"0\":[{\"17\":15}],\"4\":[{\"20\":[1,2]}],\"7\":50,\"31\":30}}", payload);
        // Parsing the payload's bets back must give the same spot-and-amount pairs that were
        // placed.
        AssertSameBets(spots, BetUtility.ParseServerGivenBetData(JsonMapper.ToObject(payload)["bets"]));

        // Two spots of one outside type go out as that type's one amount: the two added up.
        Transform twelves = Child(new GameObject("Twelves").transform, "SpecialBets");
        Child(twelves, "1_2_3_4_5_6_7_8_9_10_11_12");
        Child(twelves, "1st Twelve");
        // The initializer is given the table root, the parent of SpecialBets, as with the roulette
        // table above.
        List<BetData> dozens = BetUtility.InitialiszeRouletteTable(twelves.parent);
        dozens[0].OnClickOnPlaceBet(50);
        dozens[1].OnClickOnPlaceBet(25);
        Assert.Equal("{\"roomId\":6,\"totalBetAmount\":75.0,\"bets\":{\"7\":75}}", dozens.ParseBetIntoServerReadableForm(Scenes.RouletteTimer, 75));

        // Four fun-table spots, each with a BetButtonScript. The callback passed in receives the
        // clicked spot's number as a string.
        Transform funTable = new GameObject("FunTable").transform;
        for (int i = 1; i <= 4; i++) Child(funTable, "B" + i).gameObject.AddComponent<BetButtonScript>();
        string clicked = null;
        List<BetData> numbers = BetUtility.InitializeFunTargetTimerTable(funTable, n => clicked = n, null);
        EngineHost.Click("FunTable/B3");
        Assert.Equal("3", clicked);
        numbers[1].OnClickOnPlaceBet(10);
        // Setting the amount directly, without a click, still puts spot 4 in the payload. All fun
        // bets go under key "0" as a list of {number: amount} in table order.
        numbers[3].totalBetAmt = 25;
        manager.SetCurrentRoomData(new RoomData { roulleteRoomId = 1 });
        payload = numbers.ParseBetIntoServerReadableForm(Scenes.FunTargetTimer, 35);
        Assert.Equal("{\"roomId\":1,\"totalBetAmount\":35.0,\"bets\":{\"0\":[{\"2\":10},{\"4\":25}]}}", payload);
        AssertSameBets(numbers, BetUtility.ParseServerGivenBetData(JsonMapper.ToObject(payload)["bets"]));
    }

    /// <summary>
    /// Compares only spots with a positive amount against the parsed history, as sorted
    /// "number=amount" strings. Order and empty spots therefore do not matter.
    /// </summary>
    static void AssertSameBets(List<BetData> placed, List<BetHistory> back)
    {
        Assert.Equal(placed.Where(b => b.totalBetAmt > 0).Select(b => b.betNumber + "=" + b.totalBetAmt).OrderBy(s => s),
            back.Select(b => b.betPosition + "=" + b.betAmount).OrderBy(s => s));
    }

    [Fact]
    public void JsonAndEngineObjectHelpers()
    {
        EngineHost.Init();
        // An answer wrapped in an array is read from its first object.
        JsonData answer = Json.ParseIntoJsonObject("[{\"success\":1,\"message\":\"ok\",\"data\":{\"n\":7}}]");
        Assert.True(answer.IsSuccess());
        Assert.Equal("ok", answer.GetMessage());
        Assert.Equal("7", answer.ExtractData()["n"].ToString());
        JsonData two = Json.ParseIntoJsonObject("{\"success\":2,\"message\":\"\"}");
        // IsSuccess holds only for success 1. A value of 2 still passes IsSuccessValueAtLeastOne,
        // while 0 fails both. Empty text parses to null.
        Assert.False(two.IsSuccess());
        Assert.True(two.IsSuccessValueAtLeastOne());
        Assert.False(Json.ParseIntoJsonObject("{\"success\":0}").IsSuccessValueAtLeastOne());
        Assert.Null(Json.ParseIntoJsonObject(""));
        // Outer array brackets are stripped; a bare object is returned unchanged.
        Assert.Equal("{\"n\":7}", "[{\"n\":7}]".RemoveJsonBrackets());
        Assert.Equal("{\"n\":7}", "{\"n\":7}".RemoveJsonBrackets());
        Assert.True(" [1]".IsValidJson());
        Assert.False("Invalid token".IsValidJson());
        Assert.Equal(6, Json.ParseIntoObject<RoomData>(new RoomData { roulleteRoomId = 6 }.ParseIntoString()).roulleteRoomId);
        Assert.Equal(new[] { "a", "b" }, Json.ParseCollectionIntoArray(new List<string> { "a", "b" }));
        Assert.Null(Json.ParseCollectionIntoArray(null));

        // ShuffleList empties the source list and returns a new list holding the same elements, so
        // the original must not be reused afterwards.
        List<int> deck = Enumerable.Range(1, 10).ToList();
        List<int> shuffled = deck.ShuffleList();
        Assert.Empty(deck);
        Assert.Equal(Enumerable.Range(1, 10), shuffled.OrderBy(n => n));

        // The longer side is scaled down to 50 and the aspect is kept: 200x100 gives 50x25 and
        // 60x120 gives 25x50. A texture already within 50 is left at 20x10, not enlarged.
        Texture2D wide = new Texture2D(200, 100);
        Texture2D resized = wide.ResizeTexture(50);
        Assert.Equal((50, 25), (resized.width, resized.height));
        resized = new Texture2D(60, 120).ResizeTexture(50);
        Assert.Equal((25, 50), (resized.width, resized.height));
        resized = new Texture2D(20, 10).ResizeTexture(50);
        Assert.Equal((20, 10), (resized.width, resized.height));

        // DuplicateTexture must put back whatever RenderTexture.active held before the call. The
        // test sets a known one, checks it is the same afterwards, then clears it to null.
        RenderTexture before = new RenderTexture(1, 1, 0);
        RenderTexture.active = before;
        Texture2D copy = new Texture2D(2, 1).DuplicateTexture();
        Assert.Same(before, RenderTexture.active);
        RenderTexture.active = null;

        // A named sprite covers the whole 2x1 texture. Without a name it is called "sprite" plus a
        // number from 1 to 99, and a null texture gives null.
        Sprite sprite = copy.ConvertIntoSprite("avatar");
        Assert.Equal(("avatar", 2f, 1f), (sprite.name, sprite.rect.width, sprite.rect.height));
        Assert.Matches("^sprite[1-9][0-9]?$", copy.ConvertIntoSprite().name);
        Assert.Null(((Texture2D)null).ConvertIntoSprite());

        Transform parent = new GameObject("Parent").transform;
        for (int i = 0; i < 3; i++) Child(parent, "C" + i);
        // Keeps the first child and removes the rest. The Tick lets the deferred destruction run
        // before the children are counted.
        parent.DestroyAllChild(1);
        EngineHost.Tick();
        Assert.Equal("C0", parent.GetChild(0).name);
        Assert.Equal(1, parent.childCount);

        Image image = new GameObject("Image").AddComponent<Image>();
        image.color = new Color(1f, 0f, 0f, 1f);
        // Only alpha changes; red, green and blue are kept.
        image.SetAlpha(0.5f);
        Assert.Equal(new Color(1f, 0f, 0f, 0.5f), image.color);
    }
}
