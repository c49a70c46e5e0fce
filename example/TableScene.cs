// The table scenes: one builder for every Scenes value but MainMenu, as the table scene files hold
// them. A scene differs only in its betting layout (what its BetUtility initialiser reads) and in
// its result animator.
using System;
using System.Collections.Generic;
using System.Linq;
using CasinoGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class TableScene
{
    /// <summary>
    /// Each amount becomes a selector button named and labelled by its ToString(): 1 gives "1", and
    /// 1000 gives "1000".
    /// </summary>
    private static readonly double[] ChipAmounts = { 1, 5, 10, 50, 100, 500, 1000 };
    /// <summary>
    /// The red numbers of a roulette board; the Black outside bet is every number from 1 to 36 not
    /// listed here.
    /// </summary>
    private static readonly int[] RedNumbers = { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };

    public static void Build(Scenes scene)
    {
        bool roulette = CommonUtility.IsRouletteScene(scene);
        // For example, FunTarget is neither roulette nor one of the four excluded scenes, so it
        // gets a wheel and, below, the numbered buttons; AndarBahar gets neither.
        bool wheel = scene != Scenes.AndarBahar && scene != Scenes.BullRace && scene != Scenes.CarRace && scene != Scenes.PingPong;
        // Tables whose spots are the numbers 1..10: odd, even, upper, lower and the colour buttons.
        bool numbered = !roulette && scene != Scenes.Spin2WinProTimer && scene != Scenes.AndarBahar;

        Obj("Main Camera").AddComponent<Camera>();
        // The prefab assets the scene refers to, kept under an inactive root.
        Transform prefabs = Obj("Prefabs", null, false).transform;
        GameObject chipPrefab = Img("Chip", prefabs).gameObject;
        Label("Text", chipPrefab.transform);
        Text rowPrefab = Label("Row", prefabs);

        GameObject root = Obj("Table");
        Transform table = root.transform;
        Canvas canvas = root.AddComponent<Canvas>();
        InGameManager inGameManager = root.AddComponent<InGameManager>();
        InGameUiManager ui = root.AddComponent<InGameUiManager>();
        BetHandller bets = root.AddComponent<BetHandller>();
        HistoryUiManager history = root.AddComponent<HistoryUiManager>();

        Label("Title", table, scene.ToString());
        Transform header = Obj("Header", table).transform;
        Text userName = Label("UserName", header);
        Text dateTime = Label("DateTime", header);
        Text handId = Label("HandId", header);
        Btn("Info", header, () => ui.HandleClickEvent("info"), "Info");
        Btn("Rules", header, () => ui.HandleClickEvent("rules"), "Rules");
        // "playHistory" asks the wheel whether it spins, so only wheel tables have the button.
        if (wheel) Btn("History", header, () => ui.HandleClickEvent("playHistory"), "History");
        Btn("Zoom", header, () => ui.HandleClickEvent("toggleZoom"), "Zoom");
        Btn("Close", header, () => ui.HandleClickEvent("close"), "Close");

        CountDownUiManager countDown = Obj("CountDown", table).AddComponent<CountDownUiManager>();
        Set(countDown, "_countDownText", countDown.gameObject.AddComponent<Text>());
        TMP_Text resultCountDown = Obj("ResultCountDown", table).AddComponent<TextMeshProUGUI>();
        Text tableText = Label("TableText", table);

        Transform money = Obj("Money", table).transform;
        BalaneUi balance = new BalaneUi
        {
            balanceText = Label("Balance", money),
            totalBetText = Label("TotalBet", money),
            winAmountText = Label("Win", money),
            winAmtAnimText = Label("WinAnim", money),
        };

        // Andar Bahar hides this row during the result (InGameManager.andarBaharHistoryObj).
        GameObject lastResults = Obj("LastResults", table);
        // Ten labels named "1" to "10", in that order, under the row that Andar Bahar hides during
        // the result.
        Set(history, "_historyTexts", Enumerable.Range(1, 10).Select(i => Label(i.ToString(), lastResults.transform)).ToList());
        Set(history, "_historyScrollRect", lastResults.AddComponent<ScrollRect>());
        Set(history, "_localHistoryRowPrefab", rowPrefab);

        Transform layout = Obj("Layout", table).transform;
        BuildLayout(scene, layout);
        Transform chipsParent = Obj("Chips", table).transform;
        // Only roulette layouts get a BetClickDetector on the bet parent; for all others it stays
        // null.
        Set(bets, "_bettingPlaceData", new BetHandller.BettingPlaceData
        {
            betParentTransform = layout,
            betClickDetector = roulette ? layout.gameObject.AddComponent<BetClickDetector>() : null,
            chipsSpawnParent = chipsParent,
            chipsPrefab = chipPrefab,
        });

        Transform selector = Obj("ChipSelector", table).transform;
        AmountChipsData chips = new AmountChipsData();
        foreach (double amount in ChipAmounts)
        {
            chips.chips.Add(new AmountChip { button = Btn(amount.ToString(), selector, null, amount.ToString()), amount = amount });
        }
        chips.selectedMark = Obj("Selected", selector, false).transform;

        // ButtonsUI, AmountChipsData and ManualModeUI add their own listeners at Start.
        Transform buttons = Obj("Buttons", table).transform;
        ButtonsUI buttonsUI = new ButtonsUI
        {
            submitBetButton = Btn("Submit", buttons, null, "Submit"),
            doubleUpButton = Btn("DoubleUp", buttons, null, "Double"),
            prevBetButton = Btn("PrevBet", buttons, null, "Repeat"),
            takeBetButton = Btn("TakeBet", buttons, null, "Take"),
            clearButton = Btn("Clear", buttons, null, "Clear"),
            clearLastBetButton = Btn("ClearLast", buttons, null, "Clear Last"),
            removeBetButton = Btn("Remove", buttons, null, "Remove"),
            undoButton = Btn("Undo", buttons, null, "Undo"),
        };
        // Only numbered tables get these. Elsewhere oddButton to lowerButton stay null and no
        // colour buttons exist. PlaceBetColorWise takes 0 for red, 1 for green and 2 for black.
        if (numbered)
        {
            buttonsUI.oddButton = Btn("Odd", buttons, null, "Odd");
            buttonsUI.evenButton = Btn("Even", buttons, null, "Even");
            buttonsUI.upperButton = Btn("Upper", buttons, null, "Upper");
            buttonsUI.lowerButton = Btn("Lower", buttons, null, "Lower");
            Btn("Red", buttons, () => bets.PlaceBetColorWise(0), "Red");
            Btn("Green", buttons, () => bets.PlaceBetColorWise(1), "Green");
            Btn("Black", buttons, () => bets.PlaceBetColorWise(2), "Black");
        }
        ManualModeUI manualMode = new ManualModeUI();
        // Manual spin buttons exist only on RouletteTimer; every other scene gets an empty
        // ManualModeUI.
        if (scene == Scenes.RouletteTimer)
        {
            manualMode.spinButton = Btn("Spin", buttons, null, "Spin");
            manualMode.autoSpinButton = Btn("AutoSpin", buttons, null, "Auto Spin");
            manualMode.autoSpinText = manualMode.autoSpinButton.transform.Find("Text").GetComponent<Text>();
        }

        PositionChangeData positionChange = new PositionChangeData();
        List<ChipsSpriteData> chipSprites = new List<ChipsSpriteData>();
        if (scene == Scenes.Spin2WinProTimer || scene == Scenes.AndarBahar)
        {
            // Here the chips sit on the spots themselves, drawn by their total.
            positionChange.buttonsParent = layout;
            // Each sprite path appends the amount's ToString(): 1 loads "Chips/Chip1" and 1000
            // loads "Chips/Chip1000". Resources.Load returns null for a missing asset.
            foreach (double amount in new double[] { 1, 10, 100, 1000 })
            {
                chipSprites.Add(new ChipsSpriteData { amt = amount, spirte = Resources.Load<Sprite>("Chips/Chip" + amount) });
            }
        }
        if (wheel) BuildWheel(table, roulette);
        switch (scene)
        {
            case Scenes.AndarBahar:
                BuildCards(table, prefabs);
                Set(inGameManager, "andarBaharHistoryObj", lastResults);
                break;
            case Scenes.BullRace:
                BuildRace<BullRaceAnimationManager>(table, "Race");
                break;
            case Scenes.CarRace:
                BuildRace<CarRaceAnimationController>(table, "Race");
                break;
            case Scenes.PingPong:
                BuildRace<PingPongResultUiManager>(table, "Rally");
                break;
            case Scenes.GoldenJackpot:
                // The board moves aside while the wheel spins; the win panel shows after it.
                positionChange.movingObject = layout;
                positionChange.targetPosition = new Vector3(0f, -400f, 0f);
                Transform panel = Obj("JackpotWin", table, false).transform;
                foreach (string name in new[] { "NumberText", "OddEventText", "Result", "Result (1)", "Col" }) Label(name, panel);
                Img("ColorImg", panel);
                Set(bets, "winningScreenPanel", panel.gameObject);
                break;
        }

        // InGameUiManager.screens: one panel per InGameScreens value.
        List<Screens> screens = new List<Screens>();
        // One panel per InGameScreens value, in the enum's value order, each starting hidden.
        foreach (InGameScreens screenName in Enum.GetValues<InGameScreens>())
        {
            GameObject panel = Obj(screenName.ToString(), table, false);
            screens.Add(new Screens { screenName = screenName, screenObject = panel });
            switch (screenName)
            {
                case InGameScreens.Connecting:
                    Label("Text", panel.transform, "Connecting...");
                    break;
                case InGameScreens.Loading:
                    Label("Text", panel.transform, "Loading...");
                    break;
                case InGameScreens.InfoScreen:
                    Label("Text", panel.transform, "Pick a chip, place it on the table and submit before the time runs out.");
                    break;
                case InGameScreens.Rules:
                    Label("Text", panel.transform, "A winning bet pays its stake times the spots on the table divided by the numbers it covers, rounded down.");
                    break;
                case InGameScreens.History:
                    Set(history, "_localHistoryParent", Obj("Rows", panel.transform).transform);
                    break;
                case InGameScreens.Message:
                    LobbyScene.AddMessagePopUp(panel);
                    break;
            }
            // Connecting, Loading and Message get no Close button; Message has its own Ok, Yes and
            // No buttons.
            if (screenName != InGameScreens.Connecting && screenName != InGameScreens.Loading && screenName != InGameScreens.Message)
            {
                // panel is declared inside the loop body, so each Close button captures its own
                // panel rather than the last one.
                Btn("Close", panel.transform, () => panel.SetActive(false), "Close");
            }
        }

        GameObject winPopUp = Obj("WinPopUp", table, false);
        GameObject warning = Obj("Warning", table, false);
        GameObject strip = Obj("Strip", table, false);
        Text stripText = Label("Text", strip.transform);
        if (scene == Scenes.AndarBahar)
        {
            // Andar Bahar shows these in place of the strip text (InGameUiManager.WaitAndShowStripMessage).
            Label("nomorebets", strip.transform, "No more bets").gameObject.SetActive(false);
            Label("nobalance", strip.transform, "Not enough balance").gameObject.SetActive(false);
        }
        GameObject zoomEffect = Obj("ZoomEffect", table, false);

        Set(inGameManager, "_countDownUiManagerScript", countDown);
        Set(inGameManager, "_handIdText", handId);
        Set(inGameManager, "_resultCountDownText", resultCountDown);

        Set(ui, "_canvas", canvas);
        Set(ui, "_rootObject", root);
        Set(ui, "screens", screens);
        Set(ui, "userName", userName);
        // PingPong stores the header clock in a field of its own; every other scene uses
        // dateTimeText.
        Set(ui, scene == Scenes.PingPong ? "_pingPongDateTimeText" : "dateTimeText", dateTime);
        Set(ui, "_winningPopUP", new WinningPopUP { parentPopUp = winPopUp, winAmountText = Label("Amount", winPopUp.transform), bonusText = Label("Bonus", winPopUp.transform) });
        Set(ui, "_warningPopUP", new WarningPopUP { popUP = warning, messageText = Label("Text", warning.transform) });
        Set(ui, "_manualMode", manualMode);
        Set(ui, "zoomDeactivateEffect", zoomEffect);
        Set(ui, "messageStripObj", strip);
        Set(ui, "stripText", stripText);

        Set(bets, "_balanceUI", balance);
        Set(bets, "_buttonsUI", buttonsUI);
        Set(bets, "_amountChipsData", chips);
        Set(bets, "_chipsSpriteData", chipSprites);
        Set(bets, "_positionChangeData", positionChange);
        Set(bets, "tableText", tableText);
    }

    /// <summary>The spots under the bet parent, as the scene's BetUtility initialiser reads them.</summary>
    private static void BuildLayout(Scenes scene, Transform layout)
    {
        switch (scene)
        {
            case Scenes.AmericanRoulette:
            case Scenes.RouletteTimer:
            case Scenes.FunCasino:
            case Scenes.GoldenJackpot:
                BuildRouletteLayout(layout, scene);
                break;
            case Scenes.FunTarget:
                NumberSpots(Obj("ChipsBg", layout).transform);
                break;
            case Scenes.Spin2WinProTimer:
                NumberSpots(Obj("ChipsPlaceArea", layout).transform);
                // The initialiser reads object names under the layout, so these names must stay
                // exactly as written.
                Transform options = Obj("SpeiclButtons", layout).transform;
                foreach (string name in new[] { "RedColor", "GreenColor", "PurpleColor" }) Obj(name, options).AddComponent<BetButtonScript>();
                break;
            case Scenes.AndarBahar:
                Transform special = Obj("SpecialButtons", layout).transform;
                Obj("Andar", special).AddComponent<BetButtonScript>();
                Obj("Bahar", special).AddComponent<BetButtonScript>();
                break;
            default:
                NumberSpots(layout);
                break;
        }
    }

    /// <summary>Spots 1..10, each with the "Highlight" child shown while it is the winning number.</summary>
    private static void NumberSpots(Transform parent)
    {
        for (int i = 1; i <= 10; i++)
        {
            GameObject spot = Obj(i.ToString(), parent);
            spot.AddComponent<BetButtonScript>();
            Obj("Highlight", spot.transform, false);
        }
    }

    /// <summary>
    /// Roulette groups (the group's name gives the bet type; spots are named by their numbers, zero
    /// is "37" and double zero "38") and the outside bets, each named by the numbers it covers.
    /// </summary>
    private static void BuildRouletteLayout(Transform layout, Scenes scene)
    {
        Transform straight = Obj("Straight", layout).transform;
        // Spots run from 1 to 37, where 37 is zero; AmericanRoulette adds 38, double zero. The
        // object name keeps the spot number, and the label shows CommonUtility's local value.
        for (int n = 1; n <= (scene == Scenes.AmericanRoulette ? 38 : 37); n++)
        {
            Text spot = Label(n.ToString(), straight, CommonUtility.ConvertWheelNumberIntoLocalValue(n.ToString(), scene));
            Obj("Highlight", spot.transform, false);
        }

        Transform split = Obj("Split", layout).transform;
        Transform street = Obj("Street", layout).transform;
        Transform corner = Obj("Corner", layout).transform;
        Transform line = Obj("Line", layout).transform;
        for (int n = 1; n <= 36; n++)
        {
            if (n <= 33) Spot(split, n, n + 3);
            if (n % 3 != 0) Spot(split, n, n + 1);
            if (n % 3 == 1) Spot(street, n, n + 1, n + 2);
            if (n % 3 != 0 && n <= 32) Spot(corner, n, n + 1, n + 3, n + 4);
            if (n % 3 == 1 && n <= 31) Spot(line, n, n + 1, n + 2, n + 3, n + 4, n + 5);
        }

        Transform specials = Obj("Specials", layout).transform;
        int[] all = Enumerable.Range(1, 36).ToArray();
        var outside = new (string label, IEnumerable<int> numbers)[]
        {
            ("1st 12", all.Where(n => n <= 12)), ("2nd 12", all.Where(n => n > 12 && n <= 24)), ("3rd 12", all.Where(n => n > 24)),
            ("1 to 18", all.Where(n => n <= 18)), ("19 to 36", all.Where(n => n > 18)),
            ("Even", all.Where(n => n % 2 == 0)), ("Odd", all.Where(n => n % 2 == 1)),
            ("Red", all.Where(n => RedNumbers.Contains(n))), ("Black", all.Where(n => !RedNumbers.Contains(n))),
            ("2 to 1 (1)", all.Where(n => n % 3 == 1)), ("2 to 1 (2)", all.Where(n => n % 3 == 2)), ("2 to 1 (3)", all.Where(n => n % 3 == 0)),
        };
        // Outside bets are named by their numbers joined with "_": "1st 12" becomes "1_2_..._12"
        // and "2 to 1 (1)" becomes "1_4_..._34". The label keeps the bet's text.
        foreach (var bet in outside) Label(string.Join("_", bet.numbers), specials, bet.label);
    }

    private static void Spot(Transform group, params int[] numbers)
    {
        // For example, Spot(corner, 1, 2, 4, 5) adds an object named "1_2_4_5".
        Obj(string.Join("_", numbers), group);
    }

    private static void BuildWheel(Transform table, bool roulette)
    {
        GameObject wheelObject = Obj("Wheel", table);
        Transform t = wheelObject.transform;
        FunTargetTimerWheelController wheel = wheelObject.AddComponent<FunTargetTimerWheelController>();
        // Three turns over 3 s. The mini wheel below uses the same count and time, with the
        // opposite sign on its axis.
        wheel._rotationProperties = new WheelController.RotationProperties
        {
            wheel = Obj("Disc", t).transform,
            totalRotationTime = 3f,
            numberOfWheelRotaion = 3,
            rotationAngle = new Vector3(0f, 0f, -1f),
            // The roulette wheels take their number order from the script, the others are 1..10.
            isPickWheelNumbersFromScript = roulette,
            wheelNumbers = roulette ? new string[0] : Enumerable.Range(1, 10).Select(i => i.ToString()).ToArray(),
        };
        Transform miniWheel = Obj("MiniWheel", t).transform;
        Set(wheel, "_lastWinWheelUI", new LastWinWheelUI
        {
            wheel = miniWheel,
            ballParent = Obj("Ball", miniWheel).transform,
            lastWinText = Label("LastWin", t),
            rotationAngle = new Vector3(0f, 0f, 1f),
            numberOfRotation = 3,
            rotationDuration = 3f,
        });
        Set(wheel, "numberHighLight", Label("Number", Obj("HighLight", t, false).transform));
        Set(wheel, "_wheelOverlay", Obj("Overlay", t, false));
        Text bonus = Label("Bonus", t);
        bonus.gameObject.SetActive(false);
        Set(wheel, "_bonusAnimation", bonus.gameObject);
        Set(wheel, "_bonusText", bonus);
    }

    private static void BuildCards(Transform table, Transform prefabs)
    {
        GameObject cards = Obj("Cards", table);
        Transform t = cards.transform;
        CardScroller scroller = cards.AddComponent<CardScroller>();
        GameObject cardPrefab = Img("Card", prefabs).gameObject;
        Label("Text", cardPrefab.transform);
        Image openCard = Img("OpenCard", t);
        scroller._scrollData = new AndarBaharScrollData { resultNumberText = Label("ResultNumber", t) };
        scroller._cardDistributionData = new AndarBaharCardDistributionData
        {
            andarContainer = Obj("Andar", t).transform,
            baharContainer = Obj("Bahar", t).transform,
            cardPrefab = cardPrefab,
            openCardImage = openCard,
            openCardText = Label("Text", openCard.transform),
            character = Obj("Dealer", t, false),
        };
        CardSpriteData cardSprites = new CardSpriteData();
        // Thirteen sprites, "Cards/1" to "Cards/13", so list index i holds "Cards/" + (i + 1).
        for (int i = 1; i <= 13; i++) cardSprites.cardSprites.Add(Resources.Load<Sprite>("Cards/" + i));
        Set(scroller, "_cardSpriteData", cardSprites);
    }

    /// <summary>The race and rally animators: a running object shown while it plays, then the result text.</summary>
    private static void BuildRace<T>(Transform table, string name) where T : ResultAnimation
    {
        GameObject race = Obj(name, table);
        T animator = race.AddComponent<T>();
        Set(animator, "_animationObject", Obj("Running", race.transform, false));
        Set(animator, "_resultText", Label("Result", race.transform));
    }
}
