// Login jobs J1-J11 (issue 4): guide, phone, invite code, SMS code, gender, model, birthday, info, popups, back.
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests
{
    const string V = Game.View, L = V + "LoginView/", N = L + "NumberPanel/", I = L + "InfoPanel/";
    const string Models = L + "VisualizePanel/Bottom/Scroll View/Viewport/Content";
    /// <summary>
    /// The queue is static and shared across tests; tests in the assembly run one at a time, and
    /// Boot clears it.
    /// </summary>
    static readonly ConcurrentQueue<string> sent = new ConcurrentQueue<string>();

    // Boots with the server's request log ("USERID > ROUTE ARGS") kept in `sent`.
    static void Boot()
    {
        Game.Boot();
        sent.Clear();
        // Verbose turns on the server's per-request lines, which Sent matches against.
        Game.Server.Log = sent.Enqueue;
        Game.Server.Verbose = true;
    }

    // Closes the app and starts it again on the same data folder and server.
    static void Relaunch()
    {
        // The data folder and the running server are kept, so the saved token and the account
        // survive the restart; the static login state is cleared as it would be in a new process.
        string path = Player.DataPath;
        Player.Reset();
        Player.DataPath = path;
        StaticData.token = null;
        NetReconnect.IsLogin = false;
        Scenes.Register("127.0.0.1", Game.Server.TcpPort, Game.Server.HttpBase);
        Player.Start();
        Join();
    }

    /// <summary>
    /// Only the part after "&gt; " is matched, so a request counts whatever user id sent it.
    /// </summary>
    static bool Sent(string request) => sent.Any(l => l.EndsWith("> " + request));
    static void Show(string path) => Game.Until(() => Game.Shown(path.StartsWith(V) ? path : L + path));
    static void Join() { Show(V + "GuidePanel"); Tap(V + "GuidePanel/BtnJoin"); }
    static void Tap(string path) => Player.Tap(path.StartsWith(V) ? path : L + path);
    static void Type(string path, string text) => Player.Type(path.StartsWith(V) ? path : L + path, text);

    static void Listed() => Game.Until(() => Game.Find(Models)?.transform.childCount == 4);

    static void Number(string phone)
    {
        Type(N + "InputField", phone);
        Tap(N + "BtnNext");
    }

    static void Popup(string text)
    {
        Show(V + "PopViewCommon");
        Assert.Equal(text, Game.Text(V + "PopViewCommon/Txt"));
        Tap(V + "PopViewCommon/Btn");
    }

    static void Phone(string phone, bool tick = true)
    {
        Join();
        Show("NumberPanel");
        if (tick) Tap(N + "UserAgreement/Explain/Toggle");
        Number(phone);
    }

    // Types the SMS code the server printed last (a new one when `old` is given).
    static void Code(string phone, string old = null)
    {
        // Waiting for a code different from old makes sure a resend has arrived before it is
        // typed.
        Game.Until(() => Game.Shown(L + "VerificationPanel") && Game.Server.LastSmsCode(phone) is string c && c != old);
        Type("VerificationPanel/InputField", Game.Server.LastSmsCode(phone));
        Tap("VerificationPanel/BtnNext");
    }

    static void NewUser(string phone)
    {
        Phone(phone);
        Show("InviteCodePanel");
        // KL2024 is the code the server accepts; J3 shows another code refused.
        Type("InviteCodePanel/InputField", "KL2024");
        Tap("InviteCodePanel/BtnNext");
        Code(phone);
        // A number the server has not seen goes through the invite code, then the SMS code, and
        // lands on the gender panel.
        Show("GenderPanel");
    }

    static void SaveModel()
    {
        Listed();
        Tap("VisualizePanel/Bottom/BtnSave");
        Show("InfoPanel");
    }

    static void ToInfo(string phone)
    {
        NewUser(phone);
        Tap("GenderPanel/BtnSexMale");
        SaveModel();
    }

    static void PickBirthday()
    {
        Tap(I + "Birthdey/Button");
        Assert.True(Game.Shown(I + "TimePanel"));
        // The second lets the picker finish appearing before its sure button is tapped. Left
        // untouched, the picker gives its starting date, 2021.1.1.
        Player.Wait(1);
        Tap(I + "TimePanel/BottomTime/BtnSure");
        Game.Until(() => !Game.Shown(I + "TimePanel"));
    }

    [Fact]
    public void J1_GuideJoinOpensThePhonePanelOrLogsInWithTheSavedToken()
    {
        Boot();
        NewUser("13800000101");
        Relaunch();
        // The token login brings the new user back to the step they reached, after a tokenLogin
        // with the saved token and a phoneCheck.
        Show("GenderPanel");
        Assert.True(Sent("login/tokenLogin [\"13800000101\",\"" + PlayerPrefs.GetString("token") + "\"]"));
        Assert.True(Sent("login/phoneCheck [\"13800000101\"]"));
        Tap("GenderPanel/BtnSexFemale");
        Show("VisualizePanel");
        // After the gender is chosen, a restart resumes at the model panel.
        Relaunch();
        Show("VisualizePanel");
        Listed();

        Boot();
        Game.Login("13900000001");
        // A seeded user with a full profile goes straight to home after a restart, and the guide
        // stays hidden.
        Relaunch();
        Show(V + "HomeView");
        Assert.False(Game.Shown(V + "GuidePanel"));
        Assert.Equal(PlayerPrefs.GetString("token"), StaticData.token);
    }

    [Fact]
    public void J2_PhoneStepChecksTheNumberAndAsksTheServer()
    {
        Boot();
        Phone("1390000", tick: false);
        // With the agreement unticked, the agreement popup comes before any check of the number.
        Popup("请勾选同意用户协议");
        Tap(N + "UserAgreement/Explain/Toggle");
        Tap(N + "BtnNext");
        Popup("请输入正确的手机号");
        // The clear button shows while there is text, empties the field and then hides itself.
        Assert.True(Game.Shown(N + "InputField/Button"));
        Tap(N + "InputField/Button");
        Assert.Equal("", Game.Find(N + "InputField").GetComponent<InputField>().text);
        Assert.False(Game.Shown(N + "InputField/Button"));
        Number("23900000000");
        Popup("请输入正确的手机号");
        // This number passes the client's own check and is sent; the server refuses it with the
        // same popup.
        Assert.True(Sent("login/phoneCheck [\"23900000000\"]"));
        Number("13800000102");
        Show("InviteCodePanel");
        Tap("InviteCodePanel/BtnBack");
        Number("13900000001");
        Show("VerificationPanel");
        // The 7-digit number was refused on the client and never reached the server.
        Assert.DoesNotContain(sent, l => l.Contains("\"1390000\""));
    }

    [Fact]
    public void J3_InviteCodeIsCheckedBeforeTheCodePanel()
    {
        Boot();
        Phone("13800000103");
        Show("InviteCodePanel");
        Tap("InviteCodePanel/BtnNext");
        Popup("邀请码不能为空");
        Type("InviteCodePanel/InputField", "ABCDEF");
        Tap("InviteCodePanel/BtnNext");
        Popup("邀请码无效");
        Type("InviteCodePanel/InputField", "KL2024");
        Tap("InviteCodePanel/BtnNext");
        Show("VerificationPanel");
    }

    [Fact]
    public void J4_CodePanelSendsTheSmsAndCountsDownBeforeAResend()
    {
        Boot();
        Phone("13900000002");
        string again = L + "VerificationPanel/AgainText/Again";
        Game.Until(() => Sent("login/phoneCode [\"13900000002\",0]"));
        // Just after opening, the countdown shows 60 to 58, allowing for frame timing.
        Assert.Matches("^(60|59|58)s$", Game.Text(again + "/Text"));
        // A tap while counting down sends nothing; the Single assert at the end confirms only one
        // resend went out.
        Tap(again);
        Player.Wait(61);
        Assert.Equal("重新获取", Game.Text(again + "/Text"));
        Tap(again);
        Game.Until(() => Sent("login/phoneCode [\"13900000002\",1]"));
        Player.Wait(2);
        // Two seconds after the resend, the countdown reads 57 or 58.
        Assert.Matches("^5[78]s$", Game.Text(again + "/Text"));
        Assert.Single(sent, l => l.EndsWith(",1]") && l.Contains("phoneCode"));
    }

    [Fact]
    public void J5_CodeLoginSavesTheTokenAndOpensHome()
    {
        Boot();
        const string phone = "13900000002";
        Phone(phone);
        Game.Until(() => Game.Server.LastSmsCode(phone) != null);
        // Codes that are too short or too long, then a wrong six-digit code chosen so it never
        // equals the real one. Only one popup is read after all three are typed.
        foreach (string code in new[] { "12345", "1234567", Game.Server.LastSmsCode(phone) == "000000" ? "111111" : "000000" })
        {
            Type("VerificationPanel/InputField", code);
            Tap("VerificationPanel/BtnNext");
        }
        Popup("验证码错误");
        // The "12345 prefix also matches "1234567, so this checks that neither wrong-length code
        // was sent to login/login.
        Assert.DoesNotContain(sent, l => l.Contains("\"12345") && l.Contains("login/login"));
        Code(phone);
        Show(V + "HomeView");
        Assert.Equal(Game.Server.UserIdOf(phone), StaticData.userId);
        Assert.Equal("knight0", StaticData.modelId);
        Assert.Equal((StaticData.token, phone), (PlayerPrefs.GetString("token"), PlayerPrefs.GetString("userPhone")));
    }

    [Fact]
    public void J6_GenderButtonSetsTheSexAndOpensTheModels()
    {
        Boot();
        NewUser("13800000106");
        // The gender panel shows the sex picture and keeps the model node hidden.
        Assert.True(Game.Shown("SexObject") && !Game.Shown("ChatSceneModelNode"));
        Tap("GenderPanel/BtnSexMale");
        Show("VisualizePanel");
        Listed();
        // The male button sends field 0 with "1", then asks for the model list filtered by 0.
        Assert.True(Sent("user/updateUser [0,\"1\"]") && Sent("other/modelList [0]"));
    }

    [Fact]
    public void J7_ModelListLoadsTheChosenModelAndSaves()
    {
        Boot();
        NewUser("13800000107");
        Tap("GenderPanel/BtnSexMale");
        Listed();
        Assert.Equal(new[] { "默认男生", "默认女生", "芙蕾", "骑士" }, Enumerable.Range(0, 4).Select(i => Game.Text($"{Models}/{i}/Text")));
        Game.Until(() => Enumerable.Range(0, 4).All(i => Game.Find($"{Models}/{i}/Toggle/Background/RawImage")?.GetComponent<RawImage>().texture != null));
        Assert.True(Game.Find(Models + "/0/Toggle").GetComponent<Toggle>().isOn);
        Transform node = Game.Find("ChatSceneModelNode").transform;
        Game.Until(() => node.childCount == 1 && node.GetChild(0).name == "defaultMale(Clone)");
        Tap(Models + "/2/Toggle");
        // A model still loading shows the Load marker on its toggle.
        Assert.True(Game.Shown(Models + "/2/Toggle/Load"));
        // Cell 3 is chosen before cell 2 has finished, so the slower load must not win.
        Tap(Models + "/3/Toggle");
        Game.Until(() => !Game.Shown(Models + "/3/Toggle/Load") && node.childCount == 1 && node.GetChild(0).name == "Knight(Clone)");
        Player.Wait(1);
        // A second later there is still one child, so the load of the earlier choice did not add
        // its model.
        Assert.Equal(1, node.childCount);
        Tap("VisualizePanel/Bottom/BtnSave");
        Show("InfoPanel");
        Assert.True(Sent("user/updateUser [1,\"knight0\"]"));
        Assert.Equal("knight0", StaticData.modelId);
    }

    [Fact]
    public void J8_BirthdayPickerWritesTheDateIntoTheButton()
    {
        Boot();
        ToInfo("13800000108");
        PickBirthday();
        Assert.Equal("2021.1.1", Game.Text(I + "Birthdey/Button/Text"));
    }

    [Fact]
    public void J9_InfoChecksTheNameAndBirthdayThenOpensHome()
    {
        Boot();
        ToInfo("13800000109");
        Tap(I + "BtnJoin");
        Popup("生日不能为空");
        PickBirthday();
        // Three bad names in turn: one character is too short, thirteen are too long, and a symbol
        // is refused. Each popup is closed before the next try.
        foreach (var (name, message) in new[] { ("a", "昵称不能少于2个字"), ("abcdefghijklm", "昵称不能超过12个字"), ("ab!", "昵称中不能有特殊符号") })
        {
            Type(I + "Name/InputField", name);
            Tap(I + "BtnJoin");
            Popup(message);
        }
        Type(I + "Name/InputField", "小明2");
        Tap(I + "BtnJoin");
        Show(V + "HomeView");
        // The name goes as field 2 and the birthday as field 3 of updateUser.
        Assert.True(Sent("user/updateUser [2,\"小明2\"]") && Sent("user/updateUser [3,\"2021.1.1\"]"));
    }

    [Fact]
    public void J10_PrivacyAndAgreementPopupsOpenAndClose()
    {
        Boot();
        Join();
        Show("NumberPanel");
        foreach (var (page, button) in new[] { ("PopViewPrivacyPolicy", "BtnPrivacy"), ("PopViewUserAgreement", "BtnUserAgre") })
        {
            Assert.False(Game.Shown(V + page));
            Tap(N + "UserAgreement/UserAgreement/" + button);
            Assert.True(Game.Shown(V + page));
            Tap(V + page + "/TopDetails/BtnBack");
            Assert.False(Game.Shown(V + page));
            Tap(N + "UserAgreement/UserAgreement/" + button);
            // The back key closes an open page just as its back button does, and the number panel
            // stays underneath.
            Player.Back();
            Assert.False(Game.Shown(V + page));
            Assert.True(Game.Shown(N));
        }
    }

    [Fact]
    public void J11_BackButtonsAndBackKeyReturnToThePanelThatLedThere()
    {
        Boot();
        const string phone = "13800000111";
        NewUser(phone);
        Tap("GenderPanel/BtnSexMale");
        Show("VisualizePanel");
        Tap("VisualizePanel/Top/BtnBack");
        Show("GenderPanel");
        Tap("GenderPanel/Top/BtnBack");
        Show("VerificationPanel");
        Tap("VerificationPanel/BtnBack");
        Show("InviteCodePanel");
        Tap("InviteCodePanel/BtnNext");
        Show("VerificationPanel");
        Player.Back();
        Show("InviteCodePanel");
        Tap("InviteCodePanel/BtnBack");
        Show("NumberPanel");
        Tap(N + "UserAgreement/Explain/Toggle"); // the login cleared it
        Tap(N + "BtnNext");
        Show("VerificationPanel");
        Player.Back();
        Show("NumberPanel");
        // The last code is kept so Code waits for the one sent for this attempt.
        string old = Game.Server.LastSmsCode(phone);
        Tap(N + "BtnNext");
        Code(phone, old);
        // The gender is already saved, so the code login goes to the model panel.
        Show("VisualizePanel");
        SaveModel();
        // The back button and then the back key both lead from the info panel to the model panel.
        Tap(I + "Top/BtnBack");
        Show("VisualizePanel");
        SaveModel();
        Player.Back();
        Show("VisualizePanel");
        // The back key on the model panel returns to the gender panel.
        Player.Back();
        Show("GenderPanel");
        // A token login that lands on the gender panel has no back panel: back goes to the phone panel.
        Boot();
        NewUser("13800000112");
        Relaunch();
        Show("GenderPanel");
        Tap("GenderPanel/Top/BtnBack");
        Show("NumberPanel");
    }

    // J1 and J2 take tags 1 (guide) and 2 (login view); a reply with no asker goes nowhere.
    [Fact]
    public void Rules_PhoneCheckReplyGoesWhereItsStatusCodeSays()
    {
        Boot();
        Join();
        Show("NumberPanel");
        // Tag 0 belongs to neither the guide nor the login view, so the reply must change no
        // screen.
        MainSceneNetManager.GetInstance().SendPhoneCheck("13900000001", 0);
        Game.Until(() => Sent("login/phoneCheck [\"13900000001\"]"));
        Player.Wait(1);
        Assert.False(sent.Any(l => l.Contains("> room/roomList"))); // the guide's reply would open home
        Assert.False(Game.Shown(L + "VerificationPanel"));
        // PHONE_CHECK is back to 0 once the reply has been handled.
        Assert.Equal(0, MainSceneNetManager.StatusCode.PHONE_CHECK);
    }

    [Fact]
    public void Rules_UpdateRepliesMoveOnlyTheStepThatAsked()
    {
        Boot();
        ToInfo("13800000121");
        // Replies to tag 0 and tag 2 updates are not the info step's own, so the info panel must
        // stay open.
        MainSceneNetManager.GetInstance().SendUpdateUser(0, "1", 0);
        MainSceneNetManager.GetInstance().SendUpdateUser(2, "小明", 2);
        Game.Until(() => Sent("user/updateUser [2,\"小明\"]"));
        Player.Wait(1);
        Assert.True(Game.Shown(I) && !Game.Shown(V + "HomeView") && !Game.Shown(L + "VisualizePanel"));
    }
}
