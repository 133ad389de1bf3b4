public class SilentLoginData
{
    public string VallaraId;
    public string VallaraTicket;
}
