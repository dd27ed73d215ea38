namespace telvivik.fluffyfall.ui
{
    /// <summary>
    /// Start-up popup asking consent to the data use, shown when the remote GDPR flag is on and
    /// the terms were accepted earlier. It works as the terms popup does.
    /// </summary>
    public class GDPRPopup : ConsentPopup
    {
    }
}
