using UnityEngine;

namespace telvivik.fluffyfall.data
{
    /// <summary>
    /// Startup steps for the splash screen, apparently in execution order; Over marks completion.
    /// </summary>
    public enum SplashProcessState
    {
        InitData =0,
        InitAds = 1,
        InitFB = 2,
        InitIAP = 3,
        Authentication = 4,
        LoadSave = 5,
        Over = 6
    }
}
