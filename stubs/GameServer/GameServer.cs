// Stands in for the app's game server (no real server code is available): NetMngr's wire over TCP (UTF-8, one JSON
// object per line), users, follows, likes, rooms, their people and messages in memory, the rest from data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
    class User
    {
        public string Id, Phone, Token, Name, Birthday, ModelId, Icon, AuditIcon = "", Position;
        public int Sex = -1, IconState;
        public bool OpenConsole;
        public Session Session;
        public Room Room;
    }

    class Room
    {
        public string Id;
        public JObject Data;
        public List<string> Points;
        public int Max;
        public List<User> People = new List<User>();
        public List<JObject> Messages = new List<JObject>();
        public int EndTimer;
        public bool Ending;
    }

    class Session
    {
        public TcpClient Tcp;
        public StreamWriter Writer;
        public User User;
        public List<string> Replies;
    }

    class Fail : Exception
    {
        public int Code;
        public Fail(string message, int code = 400) : base(message) { Code = code; }
    }

    delegate JObject Handler(Session s, JArray args, JObject request);

    readonly object gate = new object();
    readonly JObject data;
    readonly Dictionary<string, User> users = new Dictionary<string, User>();
    readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    readonly List<(string From, string To)> follows = new List<(string, string)>();
    readonly HashSet<(string From, string To)> likes = new HashSet<(string, string)>();
    readonly Dictionary<string, string> smsCodes = new Dictionary<string, string>();
    readonly Dictionary<string, string> invited = new Dictionary<string, string>();
    readonly List<JObject> buriedPoints = new List<JObject>();
    readonly List<Session> sessions = new List<Session>();
    readonly Dictionary<string, Handler> routes;
    readonly Random random = new Random();
    TcpListener tcp;
    int nextUserId = 100001, nextMsgId = 1;

    public int TcpPort { get; private set; }
    public int HttpPort { get; private set; }
    public string HttpBase => "http://127.0.0.1:" + HttpPort;
    public Action<string> Log { get; set; } = Console.WriteLine;
    public bool Verbose { get; set; }
    public double ReviewSeconds { get; set; } = 1;
    public double EndSeconds { get; set; } = 10;
    public string IconRejectReason { get; set; }
    public IReadOnlyList<JObject> BuriedPoints { get { lock (gate) return buriedPoints.ToList(); } }

    public GameServer(string dataFile = null)
    {
        data = JObject.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")));
        foreach (JObject r in data["rooms"])
        {
            var points = r["interactive"]["point"].Select(p => (string)p["id"]).ToList();
            rooms[(string)r["id"]] = new Room { Id = (string)r["id"], Data = r, Points = points, Max = Math.Min((int?)r["max"] ?? points.Count, points.Count) };
        }
        foreach (JObject u in data["users"] ?? new JArray())
        {
            var user = new User
            {
                Id = (string)u["id"], Phone = (string)u["phone"], Name = (string)u["name"], Birthday = (string)u["birthday"],
                Sex = (int?)u["sex"] ?? -1, ModelId = (string)u["modelId"], Icon = (string)u["icon"] ?? (string)data["defaultIcon"],
                OpenConsole = (bool?)u["openConsole"] ?? false,
            };
            users[user.Id] = user;
            if (u["room"] != null) Enter(user, rooms[(string)u["room"]]);
        }
        foreach (JObject u in data["users"] ?? new JArray())
            foreach (var to in u["follows"] ?? new JArray()) follows.Add(((string)u["id"], (string)to));
        routes = new Dictionary<string, Handler>
        {
            ["login/phoneCheck"] = PhoneCheck, ["login/phoneCode"] = PhoneCode, ["login/codeCheck"] = CodeCheck,
            ["login/login"] = Login, ["login/tokenLogin"] = TokenLogin, ["login/logout"] = Logout,
            ["user/updateUser"] = UpdateUser, ["user/userInfo"] = UserInfo, ["user/followUser"] = FollowUser, ["user/userFans"] = UserFans,
            ["other/modelList"] = ModelList, ["other/qqGroup"] = (s, a, q) => new JObject { ["groupList"] = data["qqGroups"] },
            ["other/buriedPoint"] = BuriedPoint,
            ["room/roomList"] = RoomList, ["room/joinRoom"] = JoinRoom, ["room/roomInfo"] = RoomInfo, ["room/sendMsg"] = SendMsg,
            ["room/sendVoice"] = SendVoice, ["room/withdrawMsg"] = WithdrawMsg, ["room/clickInteractive"] = ClickInteractive,
            ["room/doAction"] = DoAction, ["room/quitRoom"] = QuitRoom,
        };
    }

    public int Start(int tcpPort = 0, int httpPort = 0)
    {
        tcp = new TcpListener(IPAddress.Loopback, tcpPort);
        tcp.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        tcp.Start();
        TcpPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
        StartHttp(httpPort);
        new Thread(Accept) { IsBackground = true }.Start();
        return TcpPort;
    }

    public void Stop()
    {
        tcp?.Stop();
        StopHttp();
        lock (gate) foreach (var s in sessions.ToList()) s.Tcp.Close();
    }

    public string LastSmsCode(string phone)
    {
        lock (gate) return smsCodes.TryGetValue(phone, out var code) ? code : null;
    }

    public string UserIdOf(string phone)
    {
        lock (gate) return ByPhone(phone)?.Id;
    }

    void Accept()
    {
        try
        {
            while (true)
            {
                var client = tcp.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }
        catch (Exception) { }
    }

    void Serve(TcpClient client)
    {
        var stream = client.GetStream();
        var s = new Session { Tcp = client, Writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
        lock (gate) sessions.Add(s);
        try
        {
            var reader = new StreamReader(stream, new UTF8Encoding(false));
            string line;
            while ((line = reader.ReadLine()) != null)
                lock (gate) Handle(s, line);
        }
        catch (Exception) { }
        lock (gate)
        {
            sessions.Remove(s);
            if (s.User != null && s.User.Session == s) Unbind(s.User);
        }
        client.Close();
    }

    void Handle(Session s, string line)
    {
        JObject request;
        try { request = JObject.Parse(line); }
        catch (JsonException) { Log("bad line: " + line); return; }
        string route = (string)request["route"] ?? "";
        var args = request["args"] as JArray ?? new JArray();
        if (Verbose) Log((s.User?.Id ?? "-") + " > " + route + " " + args.ToString(Formatting.None));
        JObject reply;
        try
        {
            if (!routes.TryGetValue(route, out var handler)) throw new Fail("未知接口: " + route, 404);
            if (s.User == null && !route.StartsWith("login/") && route != "other/buriedPoint") throw new Fail("请先登录", 401);
            reply = Message(route, handler(s, args, request) ?? new JObject(), "成功");
        }
        catch (Fail f)
        {
            reply = new JObject { ["route"] = route, ["success"] = false, ["code"] = f.Code, ["message"] = f.Message };
        }
        Write(s, reply);
    }

    static JObject Message(string route, JObject result, string message) =>
        new JObject { ["route"] = route, ["success"] = true, ["code"] = 200, ["message"] = message, ["result"] = result };

    void Write(Session s, JObject message)
    {
        string text = message.ToString(Formatting.None);
        if (s?.Replies != null) s.Replies.Add(text);
        if (s?.Writer == null) return;
        try { s.Writer.WriteLine(text); }
        catch (Exception) { }
    }

    void Push(User u, string route, JObject result, string message = "推送")
    {
        if (u.Session != null) Write(u.Session, Message(route, result, message));
    }

    void PushRoom(Room r, string route, JObject result, User except = null)
    {
        foreach (var u in r.People.ToList())
            if (u != except) Push(u, route, (JObject)result.DeepClone());
    }

    // ---- helpers ----

    static string S(JArray a, int i) => i < a.Count && a[i].Type != JTokenType.Null ? a[i].ToString() : "";

    static int I(JArray a, int i) => double.TryParse(S(a, i), out double d) ? (int)d : -1;

    static JToken Echo(JArray a, int i) => i < a.Count ? a[i].DeepClone() : JValue.CreateNull();

    User ByPhone(string phone) => users.Values.FirstOrDefault(u => u.Phone == phone);

    User Target(string id) => users.TryGetValue(id, out var u) ? u : throw new Fail("用户不存在");

    Room InRoom(Session s) => s.User.Room ?? throw new Fail("不在房间中");

    string Url(string path)
    {
        if (string.IsNullOrEmpty(path) || !path.StartsWith("/")) return path ?? "";
        lock (listed) listed.Add(path);
        return HttpBase + path;
    }

    JObject Model(string id) => data["models"].Cast<JObject>().FirstOrDefault(m => (string)m["id"] == id);

    JObject UserModel(User u) => Model(u.ModelId ?? "") ??
        data["models"].Cast<JObject>().FirstOrDefault(m => (int?)m["sex"] == (u.Sex == 0 ? 0 : 1)) ?? (JObject)data["models"][0];

    string NameOf(User u) => u.Name ?? "用户" + u.Phone.Substring(Math.Max(0, u.Phone.Length - 4));

    bool Follows(User a, User b) => follows.Contains((a.Id, b.Id));

    JObject RoomUser(User u) => new JObject
    {
        ["id"] = u.Id, ["name"] = NameOf(u), ["icon"] = Url(u.Icon), ["modelKey"] = (string)UserModel(u)["key"],
        ["position"] = u.Position, ["sex"] = u.Sex,
    };

    static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

    // ---- sessions and rooms ----

    void Bind(Session s, User u)
    {
        if (s.User != null && s.User != u && s.User.Session == s) Unbind(s.User);
        if (u.Session != null && u.Session != s)
        {
            Push(u, "<dropLine>", new JObject { ["message"] = "您的账号已在其他设备登录" });
            Unbind(u);
        }
        u.Session = s;
        s.User = u;
    }

    void Unbind(User u)
    {
        if (u.Room != null) Leave(u);
        if (u.Session != null) u.Session.User = null;
        u.Session = null;
    }

    void Enter(User u, Room r)
    {
        string free = r.Points.FirstOrDefault(p => r.People.All(x => x.Position != p));
        if (free == null || r.People.Count >= r.Max) throw new Fail("房间已满");
        u.Room = r;
        u.Position = free;
        r.People.Add(u);
    }

    void Leave(User u)
    {
        var r = u.Room;
        r.People.Remove(u);
        u.Room = null;
        u.Position = null;
        PushRoom(r, "<userQuitRoom>", new JObject { ["id"] = u.Id, ["name"] = NameOf(u) });
    }

    JObject LoginResult(User u)
    {
        var result = new JObject
        {
            ["userId"] = u.Id, ["token"] = u.Token, ["phone"] = u.Phone, ["modelId"] = (string)UserModel(u)["id"], ["name"] = NameOf(u),
        };
        if (u.OpenConsole) result["openConsole"] = 1; // the flag is sent to console users only
        return result;
    }

    // ---- login ----

    JObject PhoneCheck(Session s, JArray a, JObject q)
    {
        string phone = S(a, 0);
        if (!Regex.IsMatch(phone, @"^1\d{10}$")) throw new Fail("请输入正确的手机号");
        var u = ByPhone(phone);
        return new JObject
        {
            ["phone"] = phone, ["isOk"] = u != null ? 1 : 0, ["sex"] = u != null && u.Sex >= 0 ? 1 : 0,
            ["model"] = u?.ModelId != null ? 1 : 0, ["info"] = u?.Name != null && u.Birthday != null ? 1 : 0,
        };
    }

    JObject PhoneCode(Session s, JArray a, JObject q)
    {
        string phone = S(a, 0);
        if (!Regex.IsMatch(phone, @"^1\d{10}$")) throw new Fail("请输入正确的手机号");
        string code = random.Next(0, 1000000).ToString("D6");
        smsCodes[phone] = code;
        Log("SMS code for " + phone + ": " + code);
        return new JObject { ["phone"] = phone, ["type"] = Echo(a, 1) };
    }

    JObject CodeCheck(Session s, JArray a, JObject q)
    {
        string code = S(a, 0);
        if (!data["inviteCodes"].Any(c => (string)c == code)) throw new Fail("邀请码无效");
        invited[S(a, 2)] = code;
        return new JObject { ["code"] = code, ["type"] = Echo(a, 1) };
    }

    JObject Login(Session s, JArray a, JObject q)
    {
        string phone = S(a, 0), invite = S(a, 2);
        if (!smsCodes.TryGetValue(phone, out string code) || code != S(a, 1)) throw new Fail("验证码错误");
        var u = ByPhone(phone);
        if (u == null)
        {
            if (invite == "") invited.TryGetValue(phone, out invite);
            if (!data["inviteCodes"].Any(c => (string)c == invite)) throw new Fail("邀请码无效");
            u = new User { Id = (nextUserId++).ToString(), Phone = phone, Icon = (string)data["defaultIcon"] };
            users[u.Id] = u;
            Log("registered " + phone + " as " + u.Id);
        }
        smsCodes.Remove(phone);
        u.Token = Guid.NewGuid().ToString("N");
        Bind(s, u);
        return LoginResult(u);
    }

    JObject TokenLogin(Session s, JArray a, JObject q)
    {
        var u = ByPhone(S(a, 0));
        if (u == null || u.Token == null || u.Token != S(a, 1)) throw new Fail("登录已失效，请重新登录");
        Bind(s, u);
        return LoginResult(u);
    }

    JObject Logout(Session s, JArray a, JObject q)
    {
        if (s.User == null) return null;
        var u = s.User;
        u.Token = null;
        Unbind(u);
        return null;
    }

    // ---- user ----

    JObject UpdateUser(Session s, JArray a, JObject q)
    {
        var u = s.User;
        string value = S(a, 1);
        switch (I(a, 0))
        {
            case 0:
                if (value != "0" && value != "1") throw new Fail("性别错误");
                u.Sex = int.Parse(value);
                break;
            case 1:
            case 4:
                if (Model(value) == null) throw new Fail("形象不存在");
                u.ModelId = value;
                break;
            case 2:
                value = value.Trim();
                if (value.Length < 2 || value.Length > 12) throw new Fail("昵称长度为2-12个字");
                u.Name = value;
                break;
            case 3:
                if (!DateTime.TryParseExact(value, "yyyy.M.d", null, System.Globalization.DateTimeStyles.None, out _)) throw new Fail("生日格式错误");
                u.Birthday = value;
                break;
            default:
                throw new Fail("未知的修改类型");
        }
        return new JObject { ["type"] = Echo(a, 0), ["value"] = value };
    }

    JObject UserInfo(Session s, JArray a, JObject q)
    {
        var me = s.User;
        var t = Target(S(a, 0));
        return new JObject
        {
            ["from"] = Echo(a, 1), ["targerUserId"] = t.Id,
            ["userInfo"] = new JObject
            {
                ["id"] = t.Id, ["name"] = NameOf(t), ["sex"] = t.Sex, ["birthday"] = t.Birthday ?? "",
                ["modelId"] = (string)UserModel(t)["id"], ["modelKey"] = (string)UserModel(t)["key"],
                ["icon"] = Url(t.Icon), ["auditIcon"] = Url(t.AuditIcon), ["iconState"] = t.IconState,
                ["followNumber"] = follows.Count(f => f.From == t.Id), ["fanNumber"] = follows.Count(f => f.To == t.Id),
                ["goodNumber"] = likes.Count(l => l.To == t.Id),
                ["isFollow"] = Follows(me, t) ? 1 : 0, ["isFans"] = Follows(t, me) ? 1 : 0, ["isGood"] = likes.Contains((me.Id, t.Id)) ? 1 : 0,
            },
        };
    }

    JObject FollowUser(Session s, JArray a, JObject q)
    {
        var me = s.User;
        var t = Target(S(a, 0));
        switch (I(a, 1))
        {
            case 0:
                if (t == me) throw new Fail("不能关注自己");
                if (!Follows(me, t)) follows.Add((me.Id, t.Id));
                break;
            case 1:
                follows.Remove((me.Id, t.Id));
                break;
            case 2:
                follows.Remove((t.Id, me.Id));
                break;
            case 3:
                if (t == me) throw new Fail("不能给自己点赞");
                likes.Add((me.Id, t.Id));
                break;
            case 4:
                likes.Remove((me.Id, t.Id));
                break;
            default:
                throw new Fail("未知的操作类型");
        }
        return new JObject
        {
            ["targetUserId"] = t.Id, ["type"] = Echo(a, 1), ["fromPage"] = Echo(a, 2),
            ["isFollow"] = Follows(me, t) ? 1 : 0, ["isGood"] = likes.Contains((me.Id, t.Id)) ? 1 : 0,
            ["fanNumber"] = follows.Count(f => f.To == t.Id), ["goodNumber"] = likes.Count(l => l.To == t.Id),
        };
    }

    JObject UserFans(Session s, JArray a, JObject q)
    {
        var me = s.User;
        int type = I(a, 0), page = Math.Max(1, I(a, 1)), size = Math.Max(1, I(a, 2));
        var list = Enumerable.Reverse(follows).Where(f => type == 0 ? f.To == me.Id : f.From == me.Id)
            .Select(f => users[type == 0 ? f.From : f.To]).ToList();
        var records = new JArray(list.Skip((page - 1) * size).Take(size).Select(u => new JObject
        {
            ["id"] = u.Id, ["name"] = NameOf(u), ["icon"] = Url(u.Icon), ["type"] = (type == 0 ? Follows(me, u) : Follows(u, me)) ? 1 : 0,
        }));
        return new JObject { ["type"] = Echo(a, 0), ["current"] = Echo(a, 1), ["size"] = size, ["total"] = list.Count, ["records"] = records };
    }

    // ---- other ----

    JObject ModelList(Session s, JArray a, JObject q)
    {
        int type = I(a, 0);
        if (type != 0 && type != 1) throw new Fail("未知的列表类型");
        var list = new JArray();
        foreach (JObject item in data[type == 0 ? "models" : "actions"])
        {
            var o = (JObject)item.DeepClone();
            o["icon"] = o["icon"] is JArray frames ? string.Join(",", frames.Select(f => Url((string)f))) : Url((string)o["icon"]);
            list.Add(o);
        }
        return new JObject { ["type"] = Echo(a, 0), ["models"] = list };
    }

    JObject BuriedPoint(Session s, JArray a, JObject q)
    {
        buriedPoints.Add(new JObject { ["userId"] = s.User?.Id, ["args"] = a.DeepClone(), ["time"] = Now() });
        return null;
    }

    // ---- rooms ----

    JObject RoomList(Session s, JArray a, JObject q)
    {
        var me = s.User;
        int page = Math.Max(1, I(a, 0)), size = Math.Max(1, I(a, 1));
        var list = new JArray(rooms.Values.Skip((page - 1) * size).Take(size).Select(r => new JObject
        {
            ["id"] = r.Id, ["name"] = r.Data["name"], ["des"] = r.Data["des"], ["info"] = r.Data["info"],
            ["icon"] = string.Join(",", r.Data["gif"].Select(f => Url((string)f))), ["fps"] = r.Data["fps"],
            ["img"] = Url((string)r.Data["sceneImg"]), ["key"] = r.Data["sceneName"],
            ["peopleNumber"] = r.People.Count + "/" + r.Max, ["friendNumber"] = r.People.Count(u => Follows(me, u)),
        }));
        return new JObject { ["current"] = Echo(a, 0), ["size"] = size, ["total"] = rooms.Count, ["roomList"] = list };
    }

    JObject JoinRoom(Session s, JArray a, JObject q)
    {
        var u = s.User;
        if (!rooms.TryGetValue(S(a, 0), out var r)) throw new Fail("房间不存在");
        if (r.Ending) throw new Fail("房间即将关闭");
        if (u.Room != r)
        {
            if (r.People.Count >= r.Max) throw new Fail("房间已满");
            if (u.Room != null) Leave(u);
            Enter(u, r);
            PushRoom(r, "<userJoinRoom>", RoomUser(u), u);
        }
        return new JObject
        {
            ["roomId"] = r.Id, ["name"] = r.Data["name"], ["interactive"] = r.Data["interactive"].ToString(Formatting.None),
            ["users"] = new JArray(r.People.Select(RoomUser)),
        };
    }

    JObject RoomInfo(Session s, JArray a, JObject q)
    {
        var me = s.User;
        if (!rooms.TryGetValue(S(a, 0), out var r)) throw new Fail("房间不存在");
        return new JObject
        {
            ["id"] = r.Id, ["name"] = r.Data["name"], ["des"] = r.Data["des"], ["info"] = r.Data["info"],
            ["number"] = r.People.Count, ["img"] = Url((string)r.Data["picture"]),
            ["banners"] = new JArray(r.Data["banners"].Select(b => Url((string)b))),
            ["users"] = new JArray(r.People.Select(u => new JObject
            {
                ["id"] = u.Id, ["name"] = NameOf(u), ["icon"] = Url(u.Icon), ["isFans"] = Follows(me, u) ? 1 : 0,
            })),
        };
    }

    JObject ChatMessage(User u, int type, string content)
    {
        return new JObject
        {
            ["msgId"] = (nextMsgId++).ToString(), ["msgType"] = type, ["userId"] = u.Id, ["nickName"] = NameOf(u),
            ["icon"] = Url(u.Icon), ["msgContent"] = content, ["time"] = Now(),
        };
    }

    JObject SendMsg(Session s, JArray a, JObject q)
    {
        var r = InRoom(s);
        string text = S(a, 0).Trim();
        if (text == "") throw new Fail("消息不能为空");
        var msg = ChatMessage(s.User, 0, text);
        r.Messages.Add(msg);
        PushRoom(r, "<chatMsgPush>", msg);
        return new JObject { ["msgId"] = msg["msgId"] };
    }

    JObject SendVoice(Session s, JArray a, JObject q)
    {
        var r = InRoom(s);
        string voice = (string)q["data"] ?? "";
        int length;
        try { length = Convert.FromBase64String(voice).Length; }
        catch (FormatException) { throw new Fail("语音数据错误"); }
        if (length == 0) throw new Fail("语音数据为空");
        var msg = ChatMessage(s.User, 2, "");
        msg["length"] = length;
        r.Messages.Add(msg);
        foreach (var u in r.People.Where(p => p.Session != null))
        {
            var push = Message("<chatMsgPush>", (JObject)msg.DeepClone(), "推送");
            push["byteData"] = voice;
            Write(u.Session, push);
        }
        return new JObject { ["msgId"] = msg["msgId"] };
    }

    JObject WithdrawMsg(Session s, JArray a, JObject q)
    {
        var r = InRoom(s);
        var msg = r.Messages.FirstOrDefault(m => (string)m["msgId"] == S(a, 0)) ?? throw new Fail("消息不存在");
        if ((string)msg["userId"] != s.User.Id) throw new Fail("只能撤回自己的消息");
        if (DateTime.Now - DateTime.ParseExact((string)msg["time"], "yyyy-MM-dd HH:mm:ss", null) > TimeSpan.FromMinutes(2)) throw new Fail("超过2分钟的消息不能撤回");
        r.Messages.Remove(msg);
        PushRoom(r, "<withdrawMsg>", new JObject { ["msgId"] = msg["msgId"], ["userId"] = s.User.Id, ["nickName"] = NameOf(s.User) });
        return new JObject { ["msgId"] = msg["msgId"] };
    }

    JObject ClickInteractive(Session s, JArray a, JObject q)
    {
        var r = InRoom(s);
        string point = S(a, 0);
        if (!r.Points.Contains(point)) throw new Fail("交互点不存在");
        if (r.People.Any(u => u != s.User && u.Position == point)) throw new Fail("该位置已有人");
        s.User.Position = point;
        PushRoom(r, "<clickInteractive>", new JObject { ["clickUser"] = s.User.Id, ["id"] = point });
        return new JObject { ["id"] = point };
    }

    JObject DoAction(Session s, JArray a, JObject q)
    {
        var r = InRoom(s);
        var action = data["actions"].Cast<JObject>().FirstOrDefault(x => (string)x["id"] == S(a, 0)) ?? throw new Fail("动作不存在");
        bool two = (int)action["type"] == 1;
        User target = null;
        if (two)
        {
            target = r.People.FirstOrDefault(u => u.Id == S(a, 1)) ?? throw new Fail("对方不在房间中");
            if (target == s.User) throw new Fail("不能和自己互动");
        }
        var push = new JObject
        {
            ["actionId"] = action["id"], ["oneUser"] = s.User.Id, ["twoUser"] = target?.Id ?? "",
            ["oneKey"] = action["key"], ["twoKey"] = two ? action["keyTwo"] : "",
        };
        foreach (var key in new[] { "oneOffsetPos", "oneOffsetRotate", "twoOffsetPos", "twoOffsetRotate" })
            if (two && action[key] != null) push[key] = action[key].DeepClone();
        PushRoom(r, "<doAction>", push);
        return new JObject { ["actionId"] = action["id"] };
    }

    JObject QuitRoom(Session s, JArray a, JObject q)
    {
        if (s.User.Room != null) Leave(s.User);
        return null;
    }

    void Later(double seconds, Action action)
    {
        Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ => { lock (gate) action(); });
    }

    void EndRoom(Room r)
    {
        r.Ending = false;
        r.EndTimer++;
        PushRoom(r, "<roomEndCountdown>", new JObject { ["type"] = 1, ["roomId"] = r.Id, ["message"] = "房间已关闭" });
        foreach (var u in r.People) { u.Room = null; u.Position = null; }
        r.People.Clear();
        r.Messages.Clear();
        Log("room " + r.Id + " closed");
    }

    void IconReview(User u, string url)
    {
        if (u.AuditIcon != url) return;
        string reason = IconRejectReason;
        if (reason == null) u.Icon = url;
        u.AuditIcon = "";
        u.IconState = 0;
        Push(u, "<userIconResult>", new JObject
        {
            ["success"] = reason == null ? 1 : 0, ["url"] = Url(u.Icon), ["reason"] = reason ?? "",
        });
        Log("head image of " + u.Id + (reason == null ? " passed" : " rejected: " + reason));
    }

    // ---- console ----

    public string Command(string line)
    {
        string[] p = (line ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = p.Length > 1 ? p[1].Trim() : "";
        string[] w = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string output;
        lock (gate)
        {
            switch (p.Length == 0 ? "" : p[0])
            {
                case "": output = ""; break;
                case "end": output = End(w); break;
                case "system": output = SystemMessage(w.Length > 0 ? w[0] : "", rest.Substring(Math.Min(rest.Length, (w.Length > 0 ? w[0].Length : 0))).Trim()); break;
                case "as": output = As(rest); break;
                case "review":
                    IconRejectReason = w.Length > 0 && w[0] == "reject" ? (w.Length > 1 ? rest.Substring(rest.IndexOf(' ') + 1) : "头像不符合规范") : null;
                    output = IconRejectReason == null ? "head images pass review" : "head images are rejected: " + IconRejectReason;
                    break;
                case "users":
                    output = string.Join("\n", users.Values.Select(u => u.Id + " " + u.Phone + " " + NameOf(u) + " model=" + (string)UserModel(u)["id"] +
                        (u.Room != null ? " room=" + u.Room.Id + " point=" + u.Position : "") + (u.Session != null ? " online" : "")));
                    break;
                case "rooms":
                    output = string.Join("\n", rooms.Values.Select(r => r.Id + " " + r.Data["name"] + " " + r.People.Count + "/" + r.Max + ": " +
                        string.Join(", ", r.People.Select(u => u.Id + "@" + u.Position))));
                    break;
                default:
                    output = "commands: end ROOMID [SECONDS] | system ROOMID TEXT | as USERID ROUTE [ARGS-JSON] | review pass | review reject [REASON] | users | rooms | quit";
                    break;
            }
        }
        if (output != "") Log(output);
        return output;
    }

    string End(string[] w)
    {
        if (w.Length == 0 || !rooms.TryGetValue(w[0], out var r)) return "no such room";
        if (r.Ending) { EndRoom(r); return "room " + r.Id + " ended"; }
        double seconds = w.Length > 1 && double.TryParse(w[1], out double d) ? d : EndSeconds;
        r.Ending = true;
        int timer = ++r.EndTimer;
        PushRoom(r, "<roomEndCountdown>", new JObject { ["type"] = 0, ["roomId"] = r.Id, ["seconds"] = seconds, ["message"] = "房间将在" + seconds + "秒后关闭" });
        Later(seconds, () => { if (r.Ending && r.EndTimer == timer) EndRoom(r); });
        return "room " + r.Id + " ends in " + seconds + " s (end " + r.Id + " again to end it now)";
    }

    string SystemMessage(string roomId, string text)
    {
        if (!rooms.TryGetValue(roomId, out var r)) return "no such room";
        foreach (var u in r.People)
        {
            var msg = ChatMessage(u, 5, text);
            msg["nickName"] = "系统消息";
            Push(u, "<chatMsgPush>", msg);
        }
        return "system message to room " + r.Id;
    }

    string As(string rest)
    {
        string[] p = rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length < 2 || !users.TryGetValue(p[0], out var u)) return "usage: as USERID ROUTE [ARGS-JSON]";
        JArray args;
        try { args = p.Length > 2 ? JArray.Parse(p[2]) : new JArray(); }
        catch (JsonException) { return "ARGS must be a JSON array, e.g. [\"hello\"]"; }
        var request = new JObject { ["route"] = p[1], ["args"] = args };
        var s = new Session { User = u, Replies = new List<string>() };
        Handle(s, request.ToString(Formatting.None));
        return string.Join("\n", s.Replies);
    }
}
