using System.Text.RegularExpressions;

namespace Assets.Scripts
{
    /// <summary>
    /// Represents a player's username and ID.
    /// </summary>
    public class Gamertag
    {

        /// <summary>
        /// Regex for gamertag.
        /// Between 3 and 10 letters.
        /// '#' separator.
        /// 1 to 4 digits.
        /// </summary>
        public static Regex GamertagRegex = new Regex(@"(\w){3,10}#(\d){1,4}");

        public string Username { get; private set; }

        public int Usercode { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Gamertag"/> class.
        /// </summary>
        /// <param name="username">Username.</param>
        /// <param name="usercode">Usercode ie. player ID.</param>
        public Gamertag(string username, int usercode)
        {
            Username = username;
            Usercode = usercode;
        }

        /// <summary>
        /// Generates the full string representing the gamertag.
        /// </summary>
        /// <returns>The full gamertag string.</returns>
        public override string ToString()
        {
            return Username + '#' + Usercode;
        }

        /// <summary>
        /// Indicates whether the presumed gamertag is valid, in so it's assumable that all its previous fields
        /// are also valid.
        /// </summary>
        /// <returns><c>true</c> if is valid the specified presumedGamertag; otherwise, <c>false</c>.</returns>
        /// <param name="presumedGamertag">Presumed gamertag.</param>
        public static bool IsValid(string presumedGamertag)
        {
            return GamertagRegex.IsMatch(presumedGamertag);
        }
    }
}
