// Test helpers: the server stand-in with short rounds for the whole run, and the game driven by
// the host's own commands.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class ServerFixture : IDisposable
{
    public static readonly string Root = FindRoot();
    static readonly HttpClient http = new HttpClient();
    static string ServerHost => new Uri(Environment.GetEnvironmentVariable("GAME_SERVER_URL")).Host;
    readonly string stateFile = Path.Combine(Path.GetTempPath(), "casino-state-" + Guid.NewGuid().ToString("N") + ".json");
    Process server;

    public ServerFixture()
    {
        // A run may pick another loopback address (GAME_SERVER_URL=http://127.0.0.2) to run beside another.
        if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null) Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1");
        string home = Path.Combine(Path.GetTempPath(), "casino-home-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(home);
        Environment.SetEnvironmentVariable("HOME", home);
        StartServer();
    }

    /// <summary>The checkout this file was built from (tests/ is one level below it).</summary>
    static string FindRoot([CallerFilePath] string file = "") => Path.GetDirectoryName(Path.GetDirectoryName(file));

    public void StartServer()
    {
        ProcessStartInfo info = new ProcessStartInfo("node", Path.Combine(Root, "stubs", "server", "server.js"))
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        info.Environment["BETTING_SECONDS"] = "8";
        info.Environment["STOP_SECONDS"] = "1";
        info.Environment["RESULT_SECONDS"] = "5";
        info.Environment["STATE_FILE"] = stateFile;
        info.Environment["HOST"] = ServerHost;
        server = Process.Start(info);
        server.ErrorDataReceived += (s, e) => { };
        server.BeginErrorReadLine();
        string line;
        while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("ready")) { }
        Assert.NotNull(line);
        Process running = server;
        new Thread(() => { while (running.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();
    }

    /// <summary>Stops the server as an operator would (SIGTERM); it keeps its state in the state file.</summary>
    public void StopServer()
    {
        Process.Start("kill", "-TERM " + server.Id).WaitForExit();
        server.WaitForExit(5000);
    }

    /// <summary>Calls a path of the server stand-in's HTTP API without a token (sign-up, log-in and the test-only /admin/ paths).</summary>
    public static string Api(string path, string json = null)
    {
        HttpResponseMessage response = json == null
            ? http.GetAsync("http://" + ServerHost + ":3038" + path).Result
            : http.PostAsync("http://" + ServerHost + ":3038" + path, new StringContent(json, Encoding.UTF8, "application/json")).Result;
        return response.Content.ReadAsStringAsync().Result;
    }

    /// <summary>The server's whole state (users, rooms, requests, sockets) from its test-only path.</summary>
    public static JToken State() => JObject.Parse(Api("/admin/state"))["data"];

    public static JToken User(string mobile) => State()["users"].First(u => (string)u["mobile"] == mobile);

    static long nextMobile = 8000000000L + Environment.ProcessId % 100000 * 10000;

    /// <summary>Signs up a new user through the server's API and gives it these fields; returns its mobile.</summary>
    public static string NewUser(string fields = "\"totalWallet\":10000")
    {
        string mobile = (nextMobile++).ToString();
        Api("/auth/signup", "{\"mobile\":\"" + mobile + "\",\"deviceId\":\"test\",\"password\":\"pass123\",\"confirmPassword\":\"pass123\",\"referralCode\":\"\"}");
        Api("/admin/updateUser", "{\"mobile\":\"" + mobile + "\"," + fields + "}");
        return mobile;
    }

    public void Dispose()
    {
        if (!server.HasExited) server.Kill();
        File.Delete(stateFile);
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<ServerFixture> { }

/// <summary>Drives the game as its user does, through the host's commands.</summary>
public static class Game
{
    public static void Start() => Host.Start();

    public static void Do(params string[] commands)
    {
        foreach (string command in commands) Host.Execute(command);
    }

    public static void Until(Func<bool> condition, float seconds = 10f, string what = "condition")
    {
        Assert.True(EngineHost.RunUntil(condition, seconds), what + " not reached; screen:\n" + EngineHost.DumpScreen());
    }

    public static string Text(string path)
    {
        GameObject go = EngineHost.Find(path);
        if (go == null) return null;
        InputField field = go.GetComponent<InputField>();
        return field != null ? field.text : go.GetComponent<Text>()?.text;
    }

    /// <summary>Logs in from the login screen, after a fresh start unless the game is already on it.</summary>
    public static void Login(string mobile, string password = "pass123", bool start = true)
    {
        if (start) Start();
        Do("type Canvas/Login/LoginPanel/UserName " + mobile, "type Canvas/Login/LoginPanel/Password " + password, "click Canvas/Login/LoginPanel/Login");
        Until(() => !Shown("Canvas/Login") && Shown("Canvas/Lobby"), 10, "lobby after login");
    }

    public static bool Shown(string path) => EngineHost.Find(path) != null;

    public static void UntilText(string path, string expected, float seconds = 10f)
    {
        Until(() => Text(path) == expected, seconds, path + " == \"" + expected + "\"");
    }
}
