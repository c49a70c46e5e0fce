// Stand-in for the Best HTTP asset (namespaces BestHTTP and BestHTTP.JSON), replacing its Socket.IO
// API; the socket work is handed on to the NuGet package SocketIOClient (see SocketIO3.cs).
using System.Text.Json;

namespace BestHTTP.JSON
{
    public static class Json
    {
        /// <summary>
        /// JSON text to an object that SocketIOClient's System.Text.Json serializer writes back as the
        /// same JSON (a JsonElement); null when the text is not JSON, as Best HTTP returns.
        /// </summary>
        public static object Decode(string json)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return document.RootElement.Clone();
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
