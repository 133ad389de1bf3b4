using System;

namespace Assets.Scripts.NetworkClasses
{
    public enum NOSEC
    {
        UNKNOWN = 1,
        /// <summary>
        /// Unable to decode response data.
        /// </summary>
        BAD_DATA = 16781313, // 0x01001001
        CONNECTION_DOWN = 16781329, // 0x01001011
        /// <summary>
        /// No connection could be established.
        /// </summary>
        CONNECTION_ISSUE = 16781330, // 0x01001012
        /// <summary>
        /// Request is canceled by either the client or the server.
        /// </summary>
        REQUEST_CANCELED = 16781345, // 0x01001021
        /// <summary>
        /// Request caused an exception (client).
        /// </summary>
        REQUEST_EXCEPTION = 16781346, // 0x01001022
        /// <summary>
        /// Communication timeout.
        /// </summary>
        TIMEOUT = 16781361, // 0x01001031
        /// <summary>
        /// Login failed.
        /// </summary>
        US_LOGIN_FAILED = 16781377, // 0x01001041
        /// <summary>
        /// Logout failed.
        /// </summary>
        US_LOGOUT_FAILURE = 16781378, // 0x01001042
        /// <summary>
        /// Token refresh failed.
        /// </summary>
        US_REFRESH_FAILED = 16781379, // 0x01001043
        /// <summary>
        /// TickerEvents query failed.
        /// </summary>
        US_EVENTS_FAILURE = 16781380, // 0x01001044
        /// <summary>
        /// VallaraServices generic failure.
        /// </summary>
        UBISERVICES_GENERIC_FAILURE = 16781381, // 0x01001045
        /// <summary>
        /// Build manifest not approved for client.
        /// </summary>
        BM_NOT_APPROVED = 16781393, // 0x01001051
        /// <summary>
        /// This is quests version, during reset the reset didnt happen.
        /// </summary>
        QUESTS_RESET_WASNT_DONE = 16781409, // 0x01001061
        /// <summary>
        /// This is missions version, during reset the reset didnt happen.
        /// </summary>
        MISSIONS_RESET_WASNT_DONE = 16781410, // 0x01001062
        /// <summary>
        /// Deck payload could not be parsed.
        /// </summary>
        INVALID_DECK_CONTENT = 16785409, // 0x01002001
        /// <summary>
        /// Deck is unknown to the server.
        /// </summary>
        INVALID_DECK_ID = 16785410, // 0x01002002
        /// <summary>
        /// Failed to open dynamic store.
        /// </summary>
        DYNAMIC_STORE_ISSUE = 16785425, // 0x01002011
        /// <summary>
        /// Server doesn't find the trade offer.
        /// </summary>
        UNKNOWN_TRADE = 16785426, // 0x01002012
        /// <summary>
        /// Server doesn't find the price in the trade offer.
        /// </summary>
        INVALID_TRADE_PRICE = 16785427, // 0x01002013
        /// <summary>
        /// Server doesn't find the source id store in the trade offer.
        /// </summary>
        UNKNOWN_TRADE_SOURCE_ITEM = 16785428, // 0x01002014
        /// <summary>
        /// Not enough items for the trade.
        /// </summary>
        INSUFFICIENT_TRADE_SOURCE_ITEM = 16785429, // 0x01002015
        /// <summary>
        /// Server doesn't find the result id store in the trade offer.
        /// </summary>
        UNKNOWN_TRADE_RESULT_ITEM = 16785430, // 0x01002016
        /// <summary>
        /// Client houston env doesn't match location data.
        /// </summary>
        HOUSTON_ENV_MISMATCH = 16785431, // 0x01002017
        /// <summary>
        /// Client houston env doesn't match requested store (beta, prod, ...)
        /// </summary>
        HOUSTON_ENV_INVALID = 16785432, // 0x01002018
        /// <summary>
        /// Purchase Report has not correctly been initialized before attempting purchase.
        /// </summary>
        PURCHASE_REPORT_NOT_INITIALIZED = 16785433, // 0x01002019
        /// <summary>
        /// Choosen console purchase report does not match the purchased package.
        /// </summary>
        PURCHASE_REPORT_MISMATCH = 16785434, // 0x0100201A
        /// <summary>
        /// Starter pack offer has already been consumed and is therefore not available anymore.
        /// </summary>
        STARTER_PACK_ALREADY_CONSUMED = 16785435, // 0x0100201B
        /// <summary>
        /// Not a valid card id.
        /// </summary>
        INVALID_ID = 16785441, // 0x01002021
        /// <summary>
        /// Metadata could not be parsed.
        /// </summary>
        BAD_METADATA = 16785457, // 0x01002031
        /// <summary>
        /// Claim provided is invalid and profile has no active claims.
        /// </summary>
        INVALID_REWARD_CLAIM = 16785473, // 0x01002041
        /// <summary>
        /// Missing or invalid parameter in the input json from the client.
        /// </summary>
        UNABLE_TO_VALIDATE_PURCHASE = 16785489, // 0x01002051
        /// <summary>
        /// Store address asked to be acked, but it is not reserved.
        /// </summary>
        PURCHASE_ALREADY_DONE = 16785490, // 0x01002052
        /// <summary>
        /// This is quests version, during reset it says that it should not be resetted yet.
        /// </summary>
        QUESTS_SHOULD_NOT_BE_RESET_YET = 16785505, // 0x01002061
        /// <summary>
        /// This is missions version, during reset it says that it should not be resetted yet.
        /// </summary>
        MISSIONS_SHOULD_NOT_BE_RESET_YET = 16785506, // 0x01002062
        /// <summary>
        /// Insufficient booster count.
        /// </summary>
        INSUFFICIENT_BOOSTER_COUNT = 16785521, // 0x01002071
        /// <summary>
        /// Insufficient crafting currency.
        /// </summary>
        INSUFFICIENT_CRAFT_CURRENCY = 16785537, // 0x01002081
        /// <summary>
        /// Player doesn't own this card.
        /// </summary>
        UNOWNED_CARD = 16785553, // 0x01002091
        /// <summary>
        /// Card is free.
        /// </summary>
        FREE_CARD = 16785554, // 0x01002092
        /// <summary>
        /// A mandatory argument is missing in the request or header.
        /// </summary>
        MISSING_PARAM = 33554433, // 0x02000001
        /// <summary>
        /// A mandatory child argument of the body is missing.
        /// </summary>
        MISSING_SUB_PARAM = 33554434, // 0x02000002
        /// <summary>
        /// The body of the request is empty,.
        /// </summary>
        MISSING_BODY = 33554435, // 0x02000003
        /// <summary>
        /// An argument has a wrong format in the request or header.
        /// </summary>
        INVALID_PARAM = 33554436, // 0x02000004
        /// <summary>
        /// The ubiservices session doesn't have the permission to access requested resource.
        /// </summary>
        NOT_AUTHORIZED = 33554437, // 0x02000005
        UNAVAILABLE = 33554438, // 0x02000006
        /// <summary>
        /// Json params cannot be parsed.
        /// </summary>
        BAD_JSON_PARAMS = 33554449, // 0x02000011
        /// <summary>
        /// Json command db object cannot be parsed.
        /// </summary>
        BAD_JSON_COMMAND = 33554450, // 0x02000012
        /// <summary>
        /// Json node db object cannot be parsed.
        /// </summary>
        BAD_JSON_NODE_DATA = 33554451, // 0x02000013
        /// <summary>
        /// Json profile db object cannot be parsed.
        /// </summary>
        BAD_JSON_PROFILE_DATA = 33554452, // 0x02000014
        /// <summary>
        /// Json session db object cannot be parsed.
        /// </summary>
        BAD_JSON_SESSION = 33554453, // 0x02000015
        /// <summary>
        /// Json task db object cannot be parsed.
        /// </summary>
        BAD_JSON_TASK = 33554454, // 0x02000016
        /// <summary>
        /// Json manifest cannot be parsed.
        /// </summary>
        BAD_JSON_MANIFEST = 33554455, // 0x02000017
        /// <summary>
        /// Connection is closing after this task because the time since the last message is too long.
        /// </summary>
        CLOSING_CONNECTION = 33554465, // 0x02000021
        /// <summary>
        /// Token has invalid content.
        /// </summary>
        INVALID_TOKEN = 33554481, // 0x02000031
        /// <summary>
        /// Token has expired.
        /// </summary>
        EXPIRED_TOKEN = 33554482, // 0x02000032
        /// <summary>
        /// Invalid UplayId received.
        /// </summary>
        INVALID_UPLAYID = 33554497, // 0x02000041
        /// <summary>
        /// Invalid VallaraTicket received.
        /// </summary>
        INVALID_UBITICKET = 33554498, // 0x02000042
        /// <summary>
        /// Invalid Profile ID received.
        /// </summary>
        INVALID_PROFILEID = 33554499, // 0x02000043
        /// <summary>
        /// Player profile is already logged in.
        /// </summary>
        PROFILE_ALREADY_LOGGEDIN = 33554500, // 0x02000044
        /// <summary>
        /// Cross profile merge required confirmation.
        /// </summary>
        MIGRATION_CONFIRMATION_REQUIRED = 33554503, // 0x02000047
        /// <summary>
        /// Target profile is the same as source profile.
        /// </summary>
        MIGRATION_SAME_PROFILE = 33554504, // 0x02000048
        /// <summary>
        /// Can't verify UplayId, or database corrupted.
        /// </summary>
        CANNOT_VERIFY_UPLAYID = 33554505, // 0x02000049
        /// <summary>
        /// Init required for profile before it can be used.
        /// </summary>
        PROFILE_INIT_REQUIRED = 33554513, // 0x02000051
        /// <summary>
        /// Client requested a profile migration but there are conflicting data, client needs to request data upload.
        /// </summary>
        PROFILE_MERGE_REQUIRED = 33554514, // 0x02000052
        /// <summary>
        /// Session version does not match.
        /// </summary>
        SESSION_VERSION_MISMATCH = 33554529, // 0x02000061
        /// <summary>
        /// Referee slot (node) already taken.
        /// </summary>
        SESSION_SLOT_TAKEN_REFEREE = 33554530, // 0x02000062
        /// <summary>
        /// Player A slot (node) already taken.
        /// </summary>
        SESSION_SLOT_TAKEN_PLAYERA = 33554531, // 0x02000063
        /// <summary>
        /// Player B slot (node) already taken.
        /// </summary>
        SESSION_SLOT_TAKEN_PLAYERB = 33554532, // 0x02000064
        /// <summary>
        /// Session not found.
        /// </summary>
        SESSION_NOT_FOUND = 33554533, // 0x02000065
        /// <summary>
        /// Session is over.
        /// </summary>
        SESSION_IS_OVER = 33554534, // 0x02000066
        /// <summary>
        /// No data available for the requested timestamps.
        /// </summary>
        NO_DATA_FROM_DB = 33554545, // 0x02000071
        /// <summary>
        /// No profile server available.
        /// </summary>
        NO_PROFILE_SERVER_AVAILABLE = 33554546, // 0x02000072
        /// <summary>
        /// No game server available.
        /// </summary>
        NO_GAME_SERVER_AVAILABLE = 33554547, // 0x02000073
        /// <summary>
        /// Manifest requested from an unknown region.
        /// </summary>
        INVALID_REGION = 33554561, // 0x02000081
        /// <summary>
        /// Manifest requested for an unknown client version.
        /// </summary>
        UNKNOWN_VERSION = 33554562, // 0x02000082
        /// <summary>
        /// Client doesn't match server environment.
        /// </summary>
        UNSUITABLE_BUILD_ENV = 33554563, // 0x02000083
        /// <summary>
        /// Requested store is unknown to server.
        /// </summary>
        FARM_NOT_FOUND = 33554564, // 0x02000084
        /// <summary>
        /// Client patch manifest doesn't match version of the game store (can be a region issue).
        /// </summary>
        INVALID_PATCH_MANIFEST = 33554565, // 0x02000085
        /// <summary>
        /// Client is not approved.
        /// </summary>
        GAME_VERSION_MISMATCH = 33554566, // 0x02000086
        /// <summary>
        /// Client data version do not match server data.
        /// </summary>
        DATA_VERSION_MISMATCH = 33554567, // 0x02000087
        /// <summary>
        /// Missing one or more optionnal keys in sku (for exemple, build env).
        /// </summary>
        MISSING_KEY = 33554577, // 0x02000091
        /// <summary>
        /// Used an invalid key in sku (for exemple license).
        /// </summary>
        INVALID_KEY = 33554578, // 0x02000092
        /// <summary>
        /// License already used.
        /// </summary>
        USED_KEY = 33554579, // 0x02000093
        /// <summary>
        /// Lock on lockid generic error.
        /// </summary>
        LOCK_NOT_OWNED = 33554593, // 0x020000A1
        /// <summary>
        /// Maintenance is running, wait until it is finished to reconnect.
        /// </summary>
        MAINTENANCE = 33554609, // 0x020000B1
        /// <summary>
        /// Maintenance starting soon, but connection is still possible while not blocked at next connection.
        /// </summary>
        PREMAINTENANCE = 33554610, // 0x020000B2
        /// <summary>
        /// Increment the number causes an integer overflow.
        /// </summary>
        NUMBER_INCREMENT_EXCEPTION = 33554625, // 0x020000C1
        /// <summary>
        /// If all CBT are up to date in the application profile is out of date, it should be updated by ProfileService before using it.
        /// </summary>
        PROFILE_SEASON_UPDATE_REQUIRED = 33554626, // 0x020000C2
        /// <summary>
        /// A friend request already exist between 2 players.
        /// </summary>
        FRIEND_REQUEST_ALREADY_MADE = 33554641, // 0x020000D1
        /// <summary>
        /// Used the function AddFriend() with a invalid player in the request.
        /// </summary>
        BAD_FRIEND_REQUEST_EMITTER = 33554642, // 0x020000D2
        /// <summary>
        /// Used the function AddFriend() or AcceptFriendRequest() with a invalid player in the request.
        /// </summary>
        BAD_FRIEND_REQUEST_RECEIVER = 33554643, // 0x020000D3
        /// <summary>
        /// Used the function AcceptFriendRequest() with a invalid player in the request.
        /// </summary>
        BAD_FRIEND_REQUEST_ACCEPTER = 33554644, // 0x020000D4
        /// <summary>
        /// Unknow madeFriendRequestId in the friend list of the accepter.
        /// </summary>
        UNKOWN_FRIEND_REQUEST = 33554645, // 0x020000D5
        /// <summary>
        /// AddFriend() not possible with yourself.
        /// </summary>
        CANNOT_BE_FRIEND_WITH_YOURSELF = 33554646, // 0x020000D6
        /// <summary>
        /// Exception when trying to store the new friend in database.
        /// </summary>
        FRIEND_ADD_FAILURE = 33554647, // 0x020000D7
        /// <summary>
        /// The player trying to add a friend is already in the friend list of the receiver.
        /// </summary>
        ALREADY_FRIEND = 33554648, // 0x020000D8
        /// <summary>
        /// The link to a facebook ID was not containing a valid ID.
        /// </summary>
        INVALID_FACEBOOK_ID = 33554649, // 0x020000D9
        /// <summary>
        /// The requested facebook ID is already linked to a profile.
        /// </summary>
        FACEBOOK_ID_ALREADY_TAKEN = 33554650, // 0x020000DA
        /// <summary>
        /// The requested facebook ID is already linked to the requester.
        /// </summary>
        FACEBOOK_ID_TAKEN_BY_REQUESTER = 33554651, // 0x020000DB
        /// <summary>
        /// The requested facebook ID is not linked to the requested player.
        /// </summary>
        FACEBOOK_ID_NOT_LINKED_TO_YOU = 33554652, // 0x020000DC
        /// <summary>
        /// Cannot remove this friend request because of bad status, bad sender or bad receiver.
        /// </summary>
        CANNOT_REMOVE_FACEBOOK_FRIEND = 33554653, // 0x020000DD
        /// <summary>
        /// Failed to load flash card.
        /// </summary>
        FLASHCARD_LOAD_FAILURE = 33554657, // 0x020000E1
        /// <summary>
        /// Failed to check if flash card are loaded.
        /// </summary>
        FLASHCARD_ISLOADED_FAILURE = 33554658, // 0x020000E2
        /// <summary>
        /// Failed to store flash card.
        /// </summary>
        FLASHCARD_STORE_FAILURE = 33554659, // 0x020000E3
        /// <summary>
        /// Failed to build a flash card.
        /// </summary>
        FLASHCARD_BUILD_FAILURE = 33554660, // 0x020000E4
        /// <summary>
        /// The client sent a gamertag that is unknown on server side.
        /// </summary>
        UNKNOWN_GAMERTAG = 33554673, // 0x020000F1
        /// <summary>
        /// Not able to generate a gamertag.
        /// </summary>
        UNABLE_TO_GENERATE_GAMERTAG = 33554674, // 0x020000F2
        /// <summary>
        /// Username not found in active usernames list.
        /// </summary>
        USERNAME_NOT_FOUND = 33554675, // 0x020000F3
        /// <summary>
        /// The username is too short.
        /// </summary>
        USERNAME_TOO_SHORT = 33554689, // 0x02000101
        /// <summary>
        /// The username is too long.
        /// </summary>
        USERNAME_TOO_LONG = 33554690, // 0x02000102
        /// <summary>
        /// The username contains no letter.
        /// </summary>
        USERNAME_TOO_COMMON = 33554691, // 0x02000103
        /// <summary>
        /// The username is in the list of bad words.
        /// </summary>
        USERNAME_IS_OFFENSIVE = 33554692, // 0x02000104
        /// <summary>
        /// Duel not possible, player is busy.
        /// </summary>
        PLAYER_IS_BUSY = 33554705, // 0x02000111
        /// <summary>
        /// InviteDuel() called with an emitter player not valid.
        /// </summary>
        BAD_DUEL_EMITTER = 33554706, // 0x02000112
        /// <summary>
        /// InviteDuel() Or AcceptDuel() called with a receiver player not valid.
        /// </summary>
        BAD_DUEL_RECEIVER = 33554707, // 0x02000113
        /// <summary>
        /// AcceptDuel() or RefuseDuel() called with an accepter player not valid.
        /// </summary>
        BAD_DUEL_ACCEPTER = 33554708, // 0x02000114
        /// <summary>
        /// duelId not found in the accepter list of duel.
        /// </summary>
        UNKOWN_DUEL = 33554709, // 0x02000115
        /// <summary>
        /// It is not possible to duel with youself.
        /// </summary>
        CANNOT_DUEL_YOURSELF = 33554710, // 0x02000116
        /// <summary>
        /// Unable to store a duel DBO in database.
        /// </summary>
        DUEL_STORE_FAILURE = 33554711, // 0x02000117
        /// <summary>
        /// Unable to remove a duel DBO from database.
        /// </summary>
        DUEL_REMOVE_FAILURE = 33554712, // 0x02000118
        /// <summary>
        /// Cannot update the DBO, wait for ongoing request completion.
        /// </summary>
        DUEL_UPDATE_FAILURE = 33554713, // 0x02000119
        /// <summary>
        /// The player received by GetBattleReports() does not exist.
        /// </summary>
        BAD_PLAYER = 33554714, // 0x0200011A
        /// <summary>
        /// Generic error while loading sync data.
        /// </summary>
        DB_LOAD_EXCEPTION_SYNC_DATA = 33558529, // 0x02001001
        /// <summary>
        /// Generic error while loading a command.
        /// </summary>
        DB_LOAD_EXCEPTION_COMMANDS = 33558530, // 0x02001002
        /// <summary>
        /// Generic error while loading a node.
        /// </summary>
        DB_LOAD_EXCEPTION_NODES = 33558532, // 0x02001004
        /// <summary>
        /// Generic error while loading a profile.
        /// </summary>
        DB_LOAD_EXCEPTION_PROFILES = 33558533, // 0x02001005
        /// <summary>
        /// Generic error while loading a token.
        /// </summary>
        DB_LOAD_EXCEPTION_TOKENS = 33558534, // 0x02001006
        /// <summary>
        /// Generic error while loading a uplayid.
        /// </summary>
        DB_LOAD_EXCEPTION_UPLAYIDS = 33558535, // 0x02001007
        /// <summary>
        /// Generic error while loading a session.
        /// </summary>
        DB_LOAD_EXCEPTION_SESSIONS = 33558536, // 0x02001008
        /// <summary>
        /// Generic error while loading a task.
        /// </summary>
        DB_LOAD_EXCEPTION_TASK = 33558537, // 0x02001009
        /// <summary>
        /// Generic error while loading a task list.
        /// </summary>
        DB_LOAD_EXCEPTION_TASK_LIST = 33558538, // 0x0200100A
        /// <summary>
        /// Generic error while loading a leaderboard.
        /// </summary>
        DB_LOAD_EXCEPTION_LB = 33558539, // 0x0200100B
        /// <summary>
        /// Generic error while loading an username.
        /// </summary>
        DB_LOAD_EXCEPTION_USERNAME = 33558540, // 0x0200100C
        /// <summary>
        /// Generic error while loading keys.
        /// </summary>
        DB_LOAD_EXCEPTION_KEYS = 33558541, // 0x0200100D
        /// <summary>
        /// Generic error while loading maintenance.
        /// </summary>
        DB_LOAD_EXCEPTION_MAINTENANCE = 33558542, // 0x0200100E
        /// <summary>
        /// Generic error while loading faulty connections that needs throttling.
        /// </summary>
        DB_LOAD_EXCEPTION_CONNECTIONS = 33558543, // 0x0200100F
        /// <summary>
        /// Generic error while loading the id of the cbt lock.
        /// </summary>
        DB_LOAD_EXCEPTION_LOCKID = 33558544, // 0x02001010
        /// <summary>
        /// Generic error while loading offset iso data.
        /// </summary>
        DB_LOAD_EXCEPTION_OFFSET_DATA = 33558545, // 0x02001011
        /// <summary>
        /// Generic error while loading notifications.
        /// </summary>
        DB_LOAD_EXCEPTION_NOTIFICATIONS = 33558546, // 0x02001012
        /// <summary>
        /// Generic error while loading gamertags.
        /// </summary>
        DB_LOAD_EXCEPTION_GAMERTAGS = 33558547, // 0x02001013
        /// <summary>
        /// Generic error while loading history.
        /// </summary>
        DB_LOAD_EXCEPTION_HISTORY = 33558548, // 0x02001014
        /// <summary>
        /// Generic error while loading flag.
        /// </summary>
        DB_LOAD_EXCEPTION_FLAG = 33558549, // 0x02001015
        /// <summary>
        /// Generic error while loading a counter.
        /// </summary>
        DB_LOAD_EXCEPTION_COUNTER = 33558550, // 0x02001016
        /// <summary>
        /// Generic error while storing sync data.
        /// </summary>
        DB_STORE_EXCEPTION_SYNC_DATA = 33562625, // 0x02002001
        /// <summary>
        /// Generic error while storing a single command.
        /// </summary>
        DB_STORE_EXCEPTION_COMMAND = 33562626, // 0x02002002
        /// <summary>
        /// Generic error while storing a commandGroup.
        /// </summary>
        DB_STORE_EXCEPTION_COMMAND_GROUP = 33562627, // 0x02002003
        /// <summary>
        /// Generic error while storing a node.
        /// </summary>
        DB_STORE_EXCEPTION_NODE = 33562628, // 0x02002004
        /// <summary>
        /// Generic error while storing a profile.
        /// </summary>
        DB_STORE_EXCEPTION_PROFILE = 33562629, // 0x02002005
        /// <summary>
        /// Generic error while storing a token.
        /// </summary>
        DB_STORE_EXCEPTION_TOKEN = 33562630, // 0x02002006
        /// <summary>
        /// Generic error while storing an uplayid.
        /// </summary>
        DB_STORE_EXCEPTION_UPLAYID = 33562631, // 0x02002007
        /// <summary>
        /// Generic error while storing a session.
        /// </summary>
        DB_STORE_EXCEPTION_SESSION = 33562632, // 0x02002008
        /// <summary>
        /// Generic error while storing a single task.
        /// </summary>
        DB_STORE_EXCEPTION_TASK = 33562633, // 0x02002009
        /// <summary>
        /// Generic error while storing a facebookId.
        /// </summary>
        DB_STORE_EXCEPTION_FACEBOOK_ID = 33562634, // 0x0200200A
        /// <summary>
        /// Generic error while storing a leaderboard entry.
        /// </summary>
        DB_STORE_EXCEPTION_LB_ENTRY = 33562635, // 0x0200200B
        /// <summary>
        /// Generic error while storing keys.
        /// </summary>
        DB_STORE_EXCEPTION_KEYS = 33562637, // 0x0200200D
        /// <summary>
        /// Generic error while storing maintenance.
        /// </summary>
        DB_STORE_EXCEPTION_MAINTENANCE = 33562638, // 0x0200200E
        /// <summary>
        /// Generic error while storing connections.
        /// </summary>
        DB_STORE_EXCEPTION_CONNECTION = 33562639, // 0x0200200F
        /// <summary>
        /// Generic error while storing the id of the cbt lock.
        /// </summary>
        DB_STORE_EXCEPTION_LOCKID = 33562640, // 0x02002010
        /// <summary>
        /// Generic error while storing offset iso data.
        /// </summary>
        DB_STORE_EXCEPTION_OFFSET_DATA = 33562641, // 0x02002011
        /// <summary>
        /// Generic error while storing history.
        /// </summary>
        DB_STORE_EXCEPTION_HISTORY = 33562644, // 0x02002014
        /// <summary>
        /// Generic error while storing flag.
        /// </summary>
        DB_STORE_EXCEPTION_FLAG = 33562645, // 0x02002015
        /// <summary>
        /// Generic error while storing a counter.
        /// </summary>
        DB_STORE_EXCEPTION_COUNTER = 33562646, // 0x02002016
        /// <summary>
        /// Generic error while storing an ExportRefereeDataRequest object.
        /// </summary>
        DB_STORE_EXCEPTION_REFEREE_REQUEST = 33563137, // 0x02002201
        /// <summary>
        /// Generic error while locking on cbt.
        /// </summary>
        DB_LOCK_EXCEPTION_COMMAND = 33566722, // 0x02003002
        /// <summary>
        /// Generic error while locking on cbt.
        /// </summary>
        DB_LOCK_EXCEPTION_COMMAND_GROUP = 33566723, // 0x02003003
        /// <summary>
        /// Generic error while locking on cbt.
        /// </summary>
        DB_LOCK_EXCEPTION_SESSION = 33566728, // 0x02003008
        /// <summary>
        /// Generic error while locking on cbt.
        /// </summary>
        DB_LOCK_EXCEPTION_TASK_LIST = 33566730, // 0x0200300A
        /// <summary>
        /// Could not push a new command, most likely a server issue.
        /// </summary>
        DB_PUBLISH_EXCEPTION_COMMAND = 33570818, // 0x02004002
        /// <summary>
        /// Could not push a new command group, most likely a server issue.
        /// </summary>
        DB_PUBLISH_EXCEPTION_COMMAND_GROUP = 33570819, // 0x02004003
        /// <summary>
        /// Could not push a new task.
        /// </summary>
        DB_PUBLISH_EXCEPTION_TASK = 33570825, // 0x02004009
        /// <summary>
        /// Could not push match in matchmaking table.
        /// </summary>
        DB_PUBLISH_EXCEPTION_MATCHMAKING = 33571073, // 0x02004101
        /// <summary>
        /// Could not push ExportRefereeDataRequest in table.
        /// </summary>
        DB_PUBLISH_EXCEPTION_REFEREE_REQUEST = 33571329, // 0x02004201
        /// <summary>
        /// Generic error while removing a profile.
        /// </summary>
        DB_REMOVE_EXCEPTION_PROFILE = 33574917, // 0x02005005
        /// <summary>
        /// Generic error while removing a token.
        /// </summary>
        DB_REMOVE_EXCEPTION_TOKEN = 33574918, // 0x02005006
        /// <summary>
        /// Generic error while removing an uplayid.
        /// </summary>
        DB_REMOVE_EXCEPTION_UPLAYID = 33574919, // 0x02005007
        /// <summary>
        /// Could not remove single task, most likely a server issue.
        /// </summary>
        DB_REMOVE_EXCEPTION_TASK = 33574921, // 0x02005009
        DB_REMOVE_EXCEPTION_OFFSET_DATA = 33574929, // 0x02005011
        /// <summary>
        /// Generic error while cleaning up tokens.
        /// </summary>
        DB_CLEANUP_EXCEPTION_TOKENS = 33579014, // 0x02006006
        /// <summary>
        /// Generic error while cleaning up uplayids.
        /// </summary>
        DB_CLEANUP_EXCEPTION_UPLAYIDS = 33579015, // 0x02006007
        /// <summary>
        /// Generic error while cleaning up connections.
        /// </summary>
        DB_CLEANUP_EXCEPTION_CONNECTIONS = 33579023, // 0x0200600F
        /// <summary>
        /// Error while reading the database to count faulty connections.
        /// </summary>
        DB_COUNT_EXCEPTION_CONNECTIONS = 33583119, // 0x0200700F
        /// <summary>
        /// Error while reading the matchmaking database to check profile is not already waiting for a match.
        /// </summary>
        DB_COUNT_EXCEPTION_MATCHMAKING = 33583361, // 0x02007101
        DB_INSERT_EXCEPTION_HISTORY = 33587220, // 0x02008014
        /// <summary>
        /// Could not append a history object, most likely a server issue.
        /// </summary>
        DB_APPEND_EXCEPTION_HISTORY = 33591316, // 0x02009014
        /// <summary>
        /// Trailer hash doesn't match content.
        /// </summary>
        HASH_MISMATCH = 50331649, // 0x03000001
        /// <summary>
        /// Trailer signature doesn't match hash.
        /// </summary>
        SIGNATURE_MISMATCH = 50331650, // 0x03000002
        /// <summary>
        /// Match not found.
        /// </summary>
        MATCHMAKING_MATCH_NOT_FOUND = 67108865, // 0x04000001
        /// <summary>
        /// Matchmaking request cancelled before request issue.
        /// </summary>
        MATCHMAKING_REQUEST_CANCELLED = 67108866, // 0x04000002
        /// <summary>
        /// Deserialization error.
        /// </summary>
        MATCHMAKING_DESERIALIZATION_ERROR = 67108867, // 0x04000003
    }
}
