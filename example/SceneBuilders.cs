// Registers one builder per scene name, as the scenes in Unity's build settings.
using System;
using CasinoGames;
using UnityEngine.SceneManagement;

public static class SceneBuilders
{
    public static void Register()
    {
        SceneManager.RegisterScene(Scenes.MainMenu.ToString(), LobbyScene.Build);
        foreach (Scenes scene in Enum.GetValues<Scenes>())
        {
            if (scene != Scenes.MainMenu) SceneManager.RegisterScene(scene.ToString(), () => TableScene.Build(scene));
        }
    }
}
