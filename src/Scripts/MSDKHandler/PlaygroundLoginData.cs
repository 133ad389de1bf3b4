/// <summary>
/// Result of a Playground authentication (Ubisoft account, or Facebook through Playground)
/// </summary>
public class PlaygroundLoginData
{
    public bool IsLoggedIn;
    public string VallaraId;
    public string VallaraTicket;
    public string UserName;
    public bool IsFacebookAccount;
    public int ErrorCode;
    public string ErrorMessage;
}
