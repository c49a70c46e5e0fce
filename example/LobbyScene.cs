// The "MainMenu" scene (the lobby), as its scene file holds it: the canvas with MainMenuController,
// one object per MainMenuScreens value with its script, the room tiles and game-type buttons, and
// each button's persistent onClick call. Screens are Canvas children in drawing order (a later
// sibling draws over an earlier one), so the login screen covers the lobby and the message popup
// covers everything.
using System.Collections.Generic;
using CasinoGames;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class LobbyScene
{
    /// <summary>The room tiles the lobby shows (every GameTypes value but Ludo) and their game family.</summary>
    private static readonly (GameTypes type, MainGameType family, string label)[] Rooms =
    {
        (GameTypes.RouletteTimer, MainGameType.RouletteGames, "Roulette Timer"),
        (GameTypes.AmericanRoulette, MainGameType.RouletteGames, "American Roulette"),
        (GameTypes.GreenTable, MainGameType.RouletteGames, "Green Table"),
        (GameTypes.RouletteTimerManualMode, MainGameType.RouletteGames, "Roulette Manual"),
        (GameTypes.FunCasino, MainGameType.RouletteGames, "Fun Casino"),
        (GameTypes.GoldenJackpot, MainGameType.RouletteGames, "Golden Jackpot"),
        (GameTypes.FunTargetTimer, MainGameType.FunGames, "Fun Target Timer"),
        (GameTypes.FunTarget, MainGameType.FunGames, "Fun Target"),
        (GameTypes.Spin2WinProTimer, MainGameType.FunGames, "Spin 2 Win Pro Timer"),
        (GameTypes.AB_Spin, MainGameType.FunGames, "AB Spin"),
        (GameTypes.AndarBahar, MainGameType.CardGames, "Andar Bahar"),
        (GameTypes.BullRace, MainGameType.RaceGames, "Bull Race"),
        (GameTypes.CarRace, MainGameType.RaceGames, "Car Race"),
        (GameTypes.PingPong, MainGameType.RaceGames, "Ping Pong"),
    };

    /// <summary>
    /// Indexed by (int)MainGameType below, so entry i labels the family whose value is i; a fifth
    /// MainGameType value would throw IndexOutOfRangeException while the scene builds.
    /// </summary>
    private static readonly string[] FamilyLabels = { "Roulette Games", "Fun Games", "Card Games", "Race Games" };

    /// <summary>
    /// Each preset is both the name and the label text of its button.
    /// </summary>
    private static readonly string[] PresetAmounts = { "100", "500", "1000", "2000", "5000" };

    public static void Build()
    {
        new GameObject("Main Camera").AddComponent<Camera>();

        GameObject canvasObj = Obj("Canvas");
        Canvas canvas = canvasObj.AddComponent<Canvas>();
        MainMenuController menu = canvasObj.AddComponent<MainMenuController>();
        Transform root = canvasObj.transform;

        // The login screen starts shown (its fields are ready from the first frame), the others
        // hidden; MainMenuController.Start then keeps the login screen or shows the lobby.
        GameObject lobby = Obj("Lobby", root, false);
        // Creation order is drawing order here: the lobby stays first, under every screen, and the
        // message popup stays last.
        GameObject login = BuildLogin(root);
        GameObject changePassword = BuildChangePassword(root, menu);
        GameObject appDownload = BuildAppDownload(root);
        GameObject addCash = BuildAddCash(root);
        GameObject withdraw = BuildWithdraw(root);
        GameObject referral = BuildReferral(root);
        // Built last, so the popup is the topmost Canvas child and covers every other screen.
        GameObject message = BuildMessage(root);

        Set(menu, "_canvas", canvas);
        Set(menu, "_rootObject", canvasObj);
        // This list only maps each MainMenuScreens value to its object; its order has no effect on
        // drawing, which follows the creation order above.
        Set(menu, "screens", new List<MainMenuController.Screens>
        {
            Screen(MainMenuScreens.Login, login),
            Screen(MainMenuScreens.Lobby, lobby),
            Screen(MainMenuScreens.ChangePassword, changePassword),
            Screen(MainMenuScreens.AppDownload, appDownload),
            Screen(MainMenuScreens.Message, message),
            Screen(MainMenuScreens.AddCash, addCash),
            Screen(MainMenuScreens.Withdraw, withdraw),
            Screen(MainMenuScreens.Referral, referral),
        });
        // Adds children only under the Lobby object, so running it after the screens leaves the
        // Canvas sibling order unchanged.
        BuildLobby(lobby.transform, menu);
    }

    private static MainMenuController.Screens Screen(MainMenuScreens name, GameObject screen)
    {
        return new MainMenuController.Screens { screenName = name, screenObject = screen };
    }

    private static void BuildLobby(Transform lobby, MainMenuController menu)
    {
        // Header: player, wallet dropdown, menu, close, admin/agent panels, invite.
        Transform header = Obj("Header", lobby).transform;
        Set(menu, "_userData", new MainMenuController.UserData
        {
            userName = Label("UserName", header),
            balanceText = Label("Balance", header),
        });
        Set(menu, "_headerText", Label("HeaderText", header));
        // The wallet button (hidden for players an admin created, as the deposit button) opens
        // its dropdown.
        Button wallet = Btn("Wallet", header, () => menu.OnClickOnButton("wallet"), "Wallet");
        menu._depositBtn = wallet.gameObject;
        // Parented to the wallet button, so hiding the deposit button also hides the dropdown; it
        // starts hidden until the wallet button opens it.
        Transform dropDown = Obj("WalletDropDown", wallet.transform, false).transform;
        Btn("Recharge", dropDown, () => menu.OnClickOnButton("recharge"), "Recharge");
        Btn("Withdraw", dropDown, () => menu.OnClickOnButton("withdraw"), "Withdraw");
        Btn("Referral", dropDown, () => menu.OnClickOnButton("referral"), "Referral");
        Set(menu, "walleteDropDownObj", dropDown.gameObject);
        menu.adminUserUi = Obj("AdminPanel", header, false);
        Label("Text", menu.adminUserUi.transform, "Admin");
        menu.agentUserUi = Obj("AgentPanel", header, false);
        Label("Text", menu.agentUserUi.transform, "Agent");
        menu.inviteButton = Btn("Invite", header, () => menu.OnClickOnButton("share"), "Invite").gameObject;
        menu.inviteButton.SetActive(false);
        Btn("Menu", header, () => menu.ToggleMenuScreen(true), "Menu");
        Btn("Close", header, menu.OnClickOnCloseButton, "Close");

        // Quick add cash / withdraw from the amount field: the desktop bar is the one in use; the
        // Android bar is the platform's own (its field is _amtField2) and stays hidden here.
        GameObject exeUI = Obj("ExeUI", lobby);
        Transform quickCash = Obj("QuickCash", exeUI.transform).transform;
        Set(menu, "_amtField", Field("AmountField", quickCash));
        // Both bars wire the same add-cash and withdraw handlers; they differ in the field stored
        // for each (_amtField here, _amtField2 below).
        Btn("AddCash", quickCash, menu.AddCashOnAndroid, "Add Cash");
        // Only this bar's Withdraw button and container are stored on the controller (withdrawBtn,
        // inputFieldAmt); the Android bar's are not stored.
        menu.withdrawBtn = Btn("Withdraw", quickCash, menu.OnSubmitWithdraw, "Withdraw").gameObject;
        menu.inputFieldAmt = quickCash.gameObject;
        Set(menu, "_exeUI", exeUI);

        GameObject androidUI = Obj("AndroidUI", lobby, false);
        Transform androidQuickCash = Obj("QuickCash", androidUI.transform).transform;
        Set(menu, "_amtField2", Field("AmountField", androidQuickCash));
        Btn("AddCash", androidQuickCash, menu.AddCashOnAndroid, "Add Cash");
        Btn("Withdraw", androidQuickCash, menu.OnSubmitWithdraw, "Withdraw");
        Set(menu, "_androidUI", androidUI);

        // Game families first; a family button (wired by OnRoomDetailsDownloaded) shows the rooms.
        GameObject gameTypes = Obj("GameTypes", lobby);
        List<MainGameUiData> families = new List<MainGameUiData>();
        // One button per MainGameType value, in value order, with onClick left empty here.
        foreach (MainGameType family in System.Enum.GetValues<MainGameType>())
        {
            families.Add(new MainGameUiData
            {
                gameType = family,
                interactableButon = Btn(family.ToString(), gameTypes.transform, null, FamilyLabels[(int)family]),
            });
        }
        Set(menu, "mainGameUiData", families);
        Set(menu, "_mainTypeContainer", gameTypes);

        GameObject rooms = Obj("Rooms", lobby, false);
        List<RoomUiData> allRooms = new List<RoomUiData>();
        foreach ((GameTypes type, MainGameType family, string label) in Rooms)
        {
            // Tile names are the GameTypes names; every tile starts hidden, as does the Rooms
            // container.
            Button tile = Btn(type.ToString(), rooms.transform, null, label);
            tile.gameObject.SetActive(false);
            allRooms.Add(new RoomUiData { gameType = type, mainGameType = family, parentObject = tile.gameObject, roomButton = tile });
        }
        Set(menu, "allRooms", allRooms);
        List<GameObject> dummyCardGames = new List<GameObject>();
        // Two hidden "Coming soon" placeholders, ComingSoon1 and ComingSoon2, follow the room
        // tiles.
        for (int i = 1; i <= 2; i++)
        {
            GameObject dummy = Obj("ComingSoon" + i, rooms.transform, false);
            Label("Text", dummy.transform, "Coming soon");
            dummyCardGames.Add(dummy);
        }
        Set(menu, "dummyCardGamesObject", dummyCardGames);
        Set(menu, "_container", rooms);

        // Back to the families: the scene's persistent calls to GameObject.SetActive.
        GameObject back = Obj("Back", lobby, false);
        // A plain Button rather than Btn, so its label is added by hand. Its listeners run in the
        // order added: hide the rooms, show the families, then hide the back button itself.
        Button backButton = back.AddComponent<Button>();
        Label("Text", back.transform, "Back");
        backButton.onClick.AddListener(() => rooms.SetActive(false));
        backButton.onClick.AddListener(() => gameTypes.SetActive(true));
        backButton.onClick.AddListener(() => back.SetActive(false));
        Set(menu, "_backButton", back);

        // Footer with the settings text and the scrolling marquee.
        Transform footer = Obj("Footer", lobby).transform;
        Set(menu, "_footerText", Label("FooterText", footer));
        GameObject marquee = Obj("Marquee", footer);
        ((RectTransform)marquee.transform).sizeDelta = new Vector2(1200f, 40f);
        menu.maskArea = (RectTransform)marquee.transform;
        menu.messageText = Label("MessageText", marquee.transform, "Welcome! Pick a game family, then a room to play.");

        // Menu: change password, share the invite link, log out.
        GameObject menuScreen = Obj("MenuPanel", lobby, false);
        Btn("ChangePassword", menuScreen.transform, menu.OpenChangePasswordScreen, "Change Password");
        Btn("Share", menuScreen.transform, () => menu.OnClickOnButton("share"), "Share");
        Button logout = Btn("Logout", menuScreen.transform, () => menu.OnClickOnButton("logout"), "Logout");
        // A second listener: it runs after the logout call, so the menu panel closes after
        // OnClickOnButton("logout").
        logout.onClick.AddListener(() => menu.ToggleMenuScreen(false));
        Btn("CloseMenu", menuScreen.transform, () => menu.ToggleMenuScreen(false), "Close");
        Set(menu, "menuScreen", menuScreen);

        // Drawn last in the lobby so it covers it until the rooms arrive.
        GameObject loading = Obj("Loading", lobby, false);
        Label("Text", loading.transform, "Loading...");
        Set(menu, "loadingScreen", loading);
    }

    private static GameObject BuildLogin(Transform root)
    {
        GameObject screen = Obj("Login", root);
        LoginUiManager login = screen.AddComponent<LoginUiManager>();

        Transform loginPanel = Obj("LoginPanel", screen.transform).transform;
        Set(login, "_userName", Field("UserName", loginPanel));
        Set(login, "_password", Field("Password", loginPanel));
        Button remember = Btn("RememberMe", loginPanel, login.OnClickOnRemember, "Remember me");
        // The tick is a child of the remember button and starts hidden.
        Set(login, "_rememberMeIcon", Obj("Tick", remember.transform, false));
        Btn("Login", loginPanel, login.OnClickOnLogin, "Login");
        // The sign-up panel below starts hidden. This button and its "Back to Login" button pass
        // "signUpScreen" and "loginScreen".
        Btn("SignUp", loginPanel, () => login.OnClickOnButton("signUpScreen"), "Sign Up");
        Set(login, "errorText", Label("Error", loginPanel));
        Set(login, "LoginScreen", loginPanel.gameObject);

        Transform signUpPanel = Obj("SignUpPanel", screen.transform, false).transform;
        Set(login, "usernameInputField_signup", Field("Mobile", signUpPanel));
        Set(login, "passwordInputField_signup", Field("Password", signUpPanel));
        Set(login, "confirmPassInputField_signup", Field("ConfirmPassword", signUpPanel));
        Btn("SignUp", signUpPanel, login.OnClickOnSignUp, "Sign Up");
        Btn("Login", signUpPanel, () => login.OnClickOnButton("loginScreen"), "Back to Login");
        Set(login, "errorText_signup", Label("Error", signUpPanel));
        Set(login, "SignUpScreen", signUpPanel.gameObject);
        return screen;
    }

    private static GameObject BuildChangePassword(Transform root, MainMenuController menu)
    {
        GameObject screen = Obj("ChangePassword", root, false);
        ChangePasswordUiManager changePassword = screen.AddComponent<ChangePasswordUiManager>();
        // These fields are public and assigned directly; Set is used only for fields named by
        // string.
        changePassword.OldPasswordField = Field("OldPassword", screen.transform);
        changePassword.NewPasswordField = Field("NewPassword", screen.transform);
        changePassword.ConfirmPasswordField = Field("ConfirmPassword", screen.transform);
        changePassword.MessageText = Label("Message", screen.transform);
        Btn("Submit", screen.transform, () => changePassword.OnClickEvent("submit"), "Submit");
        Btn("Close", screen.transform, () => changePassword.OnClickEvent("close"), "Close");
        return screen;
    }

    private static GameObject BuildAppDownload(Transform root)
    {
        GameObject screen = Obj("AppDownload", root, false);
        AppUpdateManager appUpdate = screen.AddComponent<AppUpdateManager>();
        Set(appUpdate, "_versionText", Label("Version", screen.transform));
        // The download button goes to AppUpdateManager with onClick empty.
        Set(appUpdate, "_downloadButton", Btn("Download", screen.transform, null, "Download"));
        return screen;
    }

    private static GameObject BuildAddCash(Transform root)
    {
        GameObject screen = Obj("AddCash", root, false);
        PaymentUiManager payment = screen.AddComponent<PaymentUiManager>();

        // Step 1: the amount, typed or picked from the presets (their listeners are set in OnEnable).
        Transform amountStep = Obj("AmountStep", screen.transform).transform;
        Set(payment, "addAmountInputField", Field("Amount", amountStep));
        Transform presets = Obj("Presets", amountStep).transform;
        Button[] presetButtons = new Button[PresetAmounts.Length];
        for (int i = 0; i < PresetAmounts.Length; i++)
        {
            // Parallel to PresetAmounts: button i carries PresetAmounts[i] as its name and label,
            // with no listener here.
            presetButtons[i] = Btn(PresetAmounts[i], presets, null, PresetAmounts[i]);
        }
        Set(payment, "predefineAddCashBtns", presetButtons);
        Btn("Add", amountStep, () => payment.OnClickOnButton("add"), "Add");
        Btn("Cancel", amountStep, () => payment.OnClickOnButton("cancel"), "Cancel");
        Set(payment, "addCashScreenObj", amountStep.gameObject);

        // Step 2: pay to the UPI id or QR, then the reference number and the screenshot.
        Transform paymentStep = Obj("PaymentStep", screen.transform, false).transform;
        Set(payment, "addCashText", Label("AmountText", paymentStep));
        Set(payment, "upiText", Label("UpiId", paymentStep));
        Btn("Copy", paymentStep, () => payment.OnClickOnButton("copy"), "Copy");
        Set(payment, "_QRImage", Img("QRImage", paymentStep));
        Set(payment, "referralInputField", Field("RefNo", paymentStep));
        Btn("UploadScreenshot", paymentStep, payment.LoadImageFromGallary, "Upload Screenshot");
        GameObject uploaded = Obj("Uploaded", paymentStep, false);
        Label("Text", uploaded.transform, "Screenshot attached");
        Btn("Remove", uploaded.transform, payment.RemoveUploadedImage, "Remove");
        Set(payment, "RemoveIndication", uploaded);
        Btn("Confirm", paymentStep, () => payment.OnClickOnButton("confirm"), "Confirm");
        Btn("Close", paymentStep, () => payment.OnClickOnButton("closePayment"), "Close");
        Set(payment, "paymentScreenObj", paymentStep.gameObject);
        return screen;
    }

    private static GameObject BuildWithdraw(Transform root)
    {
        GameObject screen = Obj("Withdraw", root, false);
        WithdrawUiManager withdraw = screen.AddComponent<WithdrawUiManager>();
        Transform t = screen.transform;
        withdraw.totalBalance = Label("TotalBalance", t);
        withdraw.txtFee = Label("Fee", t);
        withdraw.WithdrawAmtField = Field("Amount", t);
        // The listener ignores the new text. OnAmountChange runs on every change to the field,
        // including text set from code.
        withdraw.WithdrawAmtField.onValueChanged.AddListener(_ => withdraw.OnAmountChange());
        withdraw.NetWithdrawField = Field("NetAmount", t);
        withdraw.NetWithdrawField.interactable = false;
        withdraw.UPIField = Field("UpiId", t);
        withdraw.AccountHolderName = Field("AccountHolder", t);
        withdraw.AccNoField = Field("AccountNo", t);
        withdraw.IfscField = Field("Ifsc", t);
        Btn("Submit", t, () => withdraw.OnClickEvent("submit"), "Submit");
        Btn("Close", t, () => withdraw.OnClickEvent("close"), "Close");
        return screen;
    }

    private static GameObject BuildReferral(Transform root)
    {
        GameObject screen = Obj("Referral", root, false);
        ReferralScript referral = screen.AddComponent<ReferralScript>();
        referral.TxtAmount = Label("Points", screen.transform);
        Btn("Claim", screen.transform, () => referral.OnClickEvent("submit"), "Claim");
        Btn("Close", screen.transform, () => referral.OnClickEvent("closeScreen"), "Close");
        return screen;
    }

    private static GameObject BuildMessage(Transform root)
    {
        GameObject screen = Obj("Message", root, false);
        AddMessagePopUp(screen);
        return screen;
    }

    /// <summary>The message popup of both scenes: its text and the Ok, Yes and No buttons.</summary>
    public static void AddMessagePopUp(GameObject screen)
    {
        MessageScript message = screen.AddComponent<MessageScript>();
        Set(message, "_messageText", Label("Text", screen.transform));
        // Field names come from the button name: "Ok" gives _okButton and _okButtonText, and "No"
        // gives _noButton and _noButtonText.
        foreach (string name in new[] { "Ok", "Yes", "No" })
        {
            Button button = Btn(name, screen.transform, null, name);
            Set(message, "_" + name.ToLower() + "Button", button);
            // Passing includeInactive as true finds the label even while the popup object is
            // hidden, as it is when built.
            Set(message, "_" + name.ToLower() + "ButtonText", button.GetComponentInChildren<Text>(true));
        }
    }
}
