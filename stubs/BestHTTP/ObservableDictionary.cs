// Stand-in for the Best HTTP asset's PlatformSupport.Collections.ObjectModel.ObservableDictionary,
// used only to hold the socket handshake query (see SocketIO3.cs, handed on to SocketIOClient).
using System.Collections.Generic;

namespace PlatformSupport.Collections.ObjectModel
{
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public ObservableDictionary()
        {
        }

        public ObservableDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }
    }
}
