/*
 * Holds one settable username string, with no validation or behaviour.
 */
namespace Assets.Scripts
{
    public class RcgUplayLoginInformation
    {
        public string username
        {
            get;
            set;
        }
    }
}
