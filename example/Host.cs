// The host's part: what the Unity player does when it loads the game's scripts. It registers the
// scene builders, makes the persistent object, loads the lobby and answers the commands below.
using System;
using System.Globalization;
using System.IO;
using CasinoGames;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
    public static void Start()
    {
        EngineHost.Init();
        SceneBuilders.Register();
        GameObject persistent = new GameObject("GameManager");
        persistent.AddComponent<GameManager>();
        persistent.AddComponent<SocketController>();
        persistent.AddComponent<WebServices>();
        persistent.AddComponent<SoundManager>();
        SceneManager.LoadScene(Scenes.MainMenu.ToString());
        EngineHost.Tick();
    }

    /// <summary>
    /// Runs one command line: screen, click PATH, rclick PATH, type PATH TEXT, key KEYCODE [SECONDS],
    /// wait SECONDS, pick FILE, pause, resume, quit. Returns what the command prints.
    /// </summary>
    public static string Execute(string line)
    {
        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        string arg = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "screen":
                return EngineHost.DumpScreen();
            case "click":
                EngineHost.Click(arg);
                break;
            case "rclick":
                EngineHost.Click(arg, true);
                break;
            case "type":
                int cut = arg.IndexOf(' ');
                EngineHost.Type(cut < 0 ? arg : arg.Substring(0, cut), cut < 0 ? "" : arg.Substring(cut + 1));
                break;
            case "key":
                string[] keyArgs = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                KeyCode key = Enum.Parse<KeyCode>(keyArgs[0], true);
                EngineHost.PressKey(key, keyArgs.Length > 1 ? float.Parse(keyArgs[1], CultureInfo.InvariantCulture) : 0.1f);
                break;
            case "wait":
                EngineHost.RunFor(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "pick":
                NativeFunctionalityIntegration.SharedInstance.OnPhotoPicked(File.ReadAllBytes(arg));
                break;
            case "pause":
                EngineHost.Pause(true);
                break;
            case "resume":
                EngineHost.Pause(false);
                break;
            case "quit":
                EngineHost.QuitRequested = true;
                break;
            default:
                return "unknown command: " + parts[0];
        }
        EngineHost.Tick();
        return "";
    }
}
