using System;
using quarefen.core.remote;

namespace telvivik.fluffyfall.remote
{
    /// <summary>
    /// Remote switch for the GDPR consent popup; off until remote values turn it on.
    /// </summary>
    [Serializable]
    public class GDPRRemoteData : RemoteModel
    {
        public bool activateGDPRPopup;
    }
}
