// Placeholder: the lobby scene builder is being written.
public static class LobbyScene
{
    public static void Build() { }
}
