// Stand-in for the Unity engine (UnityEngine.Networking): only the namespace is imported by the game
// (its HTTP goes through System.Net.Http), so one type keeps `using UnityEngine.Networking;` compiling.
namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
