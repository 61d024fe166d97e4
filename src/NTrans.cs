/// <summary>
/// Collects string constants used as short keys or coded values, grouped by name prefix: generic
/// result and payload keys, login and social-account outcomes, identity fields, save flags, store
/// types, client messages, player data, in-app purchase fields and errors, gifts, asset bundles,
/// security tokens, feature flags and timings, metrics, den scores and user images. There are only
/// constants, so the class holds no state and needs no call order. Because each value is const,
/// callers compile the literal in: renaming a constant changes no key, but changing a value changes
/// every key built from it.
/// </summary>
public class NTrans {
        /// <summary>
        /// SUCCESS and FAIL are single letters, and FAIL_REASON, ERROR_NUMBER and ERROR_STRING
        /// carry the detail. A lookup must match the whole string, so "f" and "fR" are separate
        /// keys.
        /// </summary>
        public const string SUCCESS = "s";
        public const string FAIL = "f";
        public const string FAIL_REASON = "fR";
        public const string ERROR_NUMBER = "eN";
        public const string ERROR_STRING = "eS";

        public const string NEW_CLIENT_AVAILABLE = "ncA";

        /// <summary>
        /// Login and account-lookup outcome codes, separate from the social-account login failures
        /// further down.
        /// </summary>
        public const string CREATE_ACCOUNT_NOT_AVAILABLE = "cAnA";
        public const string LOGIN_USER_NOT_FOUND = "loUnF";
        public const string ACCOUNT_NOT_FOUND = "acnF";

        /// <summary>
        /// "sEr" is a prefix of "sErC", so a prefix test on SECURITY_ERROR would also match
        /// SECURITY_ERROR_CODE.
        /// </summary>
        public const string SECURITY_ERROR = "sEr";
        public const string SECURITY_ERROR_CODE = "sErC";

        public const string VISIT_BUDDY_ERROR = "vbEr";

        public const string APP_URL = "aU";

        /// <summary>
        /// General payload keys, mostly one or two letters. KEY "k" and PLAYER_KEY "pk", and TIME
        /// "t" and TIMESTAMP "ts", are separate entries, so each value must be read under its own
        /// exact key.
        /// </summary>
        public const string BINARY = "b";
        public const string JSON = "j";
        public const string DATA = "d";
        public const string COMMAND = "c";
        public const string KEY = "k";
        public const string PLAYER_KEY = "pk";
        public const string RESULT = "r";
        public const string TIMESTAMP = "ts";
        public const string TIME = "t";
        public const string BUDDIES = "bud";
        public const string BUDDY_NO_DATA = "bNd";
        public const string PLAYERID = "pId";
        public const string PLAYER_NAME = "pN";

        /// <summary>
        /// The IDENTITY_, DELTA_ and GIFTS_ groups below have their own keys for a social account
        /// type and id; they do not reuse these two.
        /// </summary>
        public const string SOCIAL_ACCOUNT_TYPE = "sNet";
        public const string SOCIAL_ID = "sId";
        public const string IS_FIRST_LOGIN = "isFl";
        public const string IS_SESSION_LOGIN = "isSl";

        /// <summary>
        /// Three global-state keys built on the "gS" stem.
        /// </summary>
        public const string GLOBAL_STATE = "gS";
        public const string GLOBAL_STATE_TS = "gSts";
        public const string GLOBAL_STATE_ID = "gSid";

        public const string PLAYER_DATA_OBJ = "pdO";

        /// <summary>
        /// ASSET_VERSIONS "aV" and APP_VERSION "appV" stay distinct from APP_URL "aU" above.
        /// </summary>
        public const string ASSET_VERSIONS = "aV";
        public const string APP_VERSION = "appV";

        public const string QUERY_ID = "qId";
        public const string DEVICE_TYPE = "dt";

        public const string DEVICE_STORE_TYPE = "dst";

        public const string CONSEC_ONLINE_SAVES = "cOs";
        public const string MULTIPLE_DEVICE_WARNING = "mDw";

        public const string DEBUG_MESSAGE_BODY = "dMb";
        public const string DEBUG_MESAGE_TITLE = "dMt";

        public const string VISIT_RANDOM_BURROW_USERNAME = "vRbU";

        public const string FORCE_CLIENT_CHOOSE_SERVER_STATE = "fc2cSs";

        public const string NUMBER_OF_SESSIONS = "numSesh";

        public const string IS_LOCAL_PLAYER = "iLp";

        /// <summary>
        /// The four LOCAL_PLAYER_TIE_ values share the "lpT" stem and differ only in their suffix.
        /// LOCAL_PUSH_NOTIFICATIONS_FLAG_ACTIVE "lpNfA" also starts with "lp", so only the full
        /// value identifies a key.
        /// </summary>
        public const string ANONYMOUS_LOGIN_RETURN = "aliR";
        public const string LOCAL_PLAYER_HAS_STATE = "lpHs";
        public const string LOCAL_PLAYER_FORCE_NEW_ACCOUNT = "lpFn";

        public const string LOCAL_PLAYER_TIE_ACCOUNT = "lpTa";
        public const string LOCAL_PLAYER_TIE_FAIL_NOT_FOUND = "lpTfNf";
        public const string LOCAL_PLAYER_TIE_FAIL_ALREADY_USED = "lpTfAu";
        public const string LOCAL_PLAYER_TIE_SUCCESS = "lpTs";

        /// <summary>
        /// SOCIAL_ACCOUNT_ keys use the "sA" stem, which the SOCIAL_AWARD_ group below also uses.
        /// For example, "sAssS" and "sAaE" are told apart only by their full value.
        /// </summary>
        public const string SOCIAL_ACCOUNT_ALIASES = "sAUsAccAl";
        public const string SOCIAL_ACCOUNT_ALREADY_EXISTS = "sAaE";
        public const string SOCIAL_ACCOUNT_NONE_FOUND = "sAnE";

        public const string SOCIAL_ACCOUNT_TYPE_UNLINKED = "sAtUn";
        public const string SOCIAL_ACCOUNT_TRANSFORMED_TO_LOCAL = "sAtTloc";
        public const string SOCIAL_ACCOUNT_NEW_LOCAL_ACCOUNT = "sAtnLoc";
        public const string SOCIAL_ACCOUNT_UNLINKED_FROM = "sAUnlFr";

        /// <summary>
        /// Link failures share the "sALif" stem and login failures share the "sALogF" stem. The
        /// ACCOUNT_NOT_FOUND_VISIT_BUDDY value is the ACCOUNT_NOT_FOUND value "sALogFAnF" with "vb"
        /// appended.
        /// </summary>
        public const string SOCIAL_ACCOUNT_LINK_FAIL_ALREADY_EXISTS = "sALifAe";
        public const string SOCIAL_ACCOUNT_LINK_FAIL_SYSTEM_FAILURE = "sALifsF";
        public const string SOCIAL_ACCOUNT_LINK_FAIL_USER_NOT_FOUND = "sALifuNf";
        public const string SOCIAL_ACCOUNT_LINK_FAIL_REQUEST_MALFORMED = "sALifRmalF";

        public const string SOCIAL_ACCOUNT_LOGIN_FAIL_UNLINKED_PROFILE = "sALogFUnlP";
        public const string SOCIAL_ACCOUNT_LOGIN_FAIL_ACCOUNT_NOT_FOUND = "sALogFAnF";
        public const string SOCIAL_ACCOUNT_LOGIN_FAIL_ACCOUNT_NOT_FOUND_VISIT_BUDDY = "sALogFAnFvb";

        public const string SOCIAL_AWARD_SCREEN_SHOT_SHARE = "sAssS";
        public const string SOCIAL_AWARD_WINDOW_STARTED = "sAsWs";
        public const string SOCIAL_AWARD_SECONDS_UNTIL_NEXT_AWARD = "sAsUnA";
        public const string SOCIAL_AWARD_BONUS_INCREMENTOR = "sABi";

        /// <summary>
        /// IDENTITY_DEVICE_ID_FOR_ADVERTISING is IDENTITY_DEVICE_ID's "idDid" plus "FA".
        /// IDENTITY_OLD_LOCAL_USER_ID is the only value in this group written out in full.
        /// </summary>
        public const string IDENTITY_SOCIAL_ACCOUNT_TYPE = "idSn";
        public const string IDENTITY_SOCIAL_ID = "idSid";
        public const string IDENTITY_SOCIAL_ALIAS = "idSA";
        public const string IDENTITY_TT_ID = "idTtId";
        public const string IDENTITY_DEVICE_ID = "idDid";
        public const string IDENTITY_DEVICE_ID_FOR_ADVERTISING = "idDidFA";
        public const string IDENTITY_GAME_CENTER_ID = "idGcId";
        public const string IDENTITY_FACEBOOK_ID = "idFbId";
        public const string IDENTITY_LAST_DEVICE_ID = "idLdId";
        public const string IDENTITY_OLD_LOCAL_USER_ID = "oldLocalUserId";
        public const string IDENTITY_SOCIAL_ACCOUNTS = "idSAccs";

        /// <summary>
        /// Save-data flags built on "sd", the same text as CTrans.SAVE_BINARY_DATA. The two classes
        /// are separate, so this causes no clash.
        /// </summary>
        public const string SAVE_DATA_IS_QUITTING_APP = "sdQ";
        public const string SAVE_DATA_STOMP_FLAG = "sdS";
        public const string SAVE_DATA_LAST_SAVE_ONLINE = "sdO";
        public const string SAVE_DATA_AM_RESUMING = "sdR";

        public const string RESET_CHEATER = "rCh";
        public const string RESET_QA = "rQa";

        /// <summary>
        /// One value per store, kept beside DEVICE_STORE_TYPE "dst". All four start with "st", as
        /// do the SECURITY_TOKEN_ keys, so a prefix alone does not identify them.
        /// </summary>
        public const string DEVICE_STORE_TYPE_IOS = "sti";
        public const string DEVICE_STORE_TYPE_GOOGLE = "stg";
        public const string DEVICE_STORE_TYPE_AMAZON = "sta";
        public const string DEVICE_STORE_TYPE_EDITOR = "ste";

        /// <summary>
        /// CLIENT_MESSAGES is the bare "cM" stem, and every other key here extends it. Matching is
        /// case-sensitive, which is the only thing separating CLIENT_MESSAGES_SKIP "cMS" from
        /// CLIENT_MESSAGES_SYSTEM_PROPERTIES "cMsP", and CLIENT_MESSAGES_BONUS_LEVEL "cMBl" from
        /// the gift blacklist key "cMgBl".
        /// </summary>
        public const string CLIENT_MESSAGES_SKIP = "cMS";
        public const string CLIENT_MESSAGES = "cM";
        public const string CLIENT_MESSAGES_LOGIN = "cMl";
        public const string CLIENT_MESSAGES_SYSTEM_PROPERTIES = "cMsP";
        public const string CLIENT_MESSAGES_TYPE = "cMt";
        public const string CLIENT_MESSAGES_GIFT_BLACKLIST = "cMgBl";
        public const string CLIENT_MESSAGES_MESSAGE = "cMm";
        public const string CLIENT_MESSAGES_TIME_REWARDS = "cMtR";
        public const string CLIENT_MESSAGES_NUM_STARS = "cMnS";
        public const string CLIENT_MESSAGES_BONUS_LEVEL = "cMBl";
        public const string CLIENT_MESSAGES_ASSET_BUNDLES = "cMaS";
        public const string CLIENT_MESSAGES_UPDATE_AVAILABLE = "cMuP";

        /// <summary>
        /// These keys share the "pd" stem with PLAYER_DATA_OBJ "pdO" above.
        /// </summary>
        public const string PLAYER_DATA_LEVEL = "pdL";
        public const string PLAYER_DATA_STARS = "pdS";
        public const string PLAYER_DATA_GEMS = "pdG";
        public const string PLAYER_DATA_EXPERIENCE = "pdE";
        public const string PLAYER_DATA_TUTORIAL = "pdT";

        /// <summary>
        /// Purchase fields followed by error kinds, all on the "iap" stem. IAPP_HTTP_ERROR "iapE"
        /// is a prefix of IAPP_ERROR_CODE "iapEc".
        /// </summary>
        public const string IAPP_PRODUCT_ID = "iapPd";
        public const string IAPP_TRANSACTION_ID = "iapTid";
        public const string IAPP_ITEM_ID = "iapIid";
        public const string IAPP_RECEIPT = "iapR";
        public const string IAPP_SANDBOX = "iapS";
        public const string IAPP_PAST_SUCCESS = "iapPs";

        public const string IAPP_ERROR_CODE = "iapEc";
        public const string IAPP_APPLE_ERROR = "iapAe";
        public const string IAPP_HTTP_ERROR = "iapE";
        public const string IAPP_PLAYER_NAME_ERROR = "iapNe";
        public const string IAPP_GENERIC_ERROR = "iapGe";

        /// <summary>
        /// GIFTS is the single letter "g". GIFTS_VERIFY "gVe", GIFTS_VERIFIED "gVd" and
        /// GIFTS_VERIFY_RESULTS "gVr" all extend GIFTS_VALUE "gV".
        /// </summary>
        public const string GIFTS = "g";
        public const string GIFTS_TO_SOCIAL_NETWORK = "gToNet";
        public const string GIFTS_TO_SOCIAL_ID = "gToSid";
        public const string GIFTS_FROM_SOCIAL_ACCOUNT_TYPE = "gFrSat";
        public const string GIFTS_FROM_SOCIAL_ID = "gFrSid";
        public const string GIFTS_TYPE = "gT";
        public const string GIFTS_VALUE = "gV";
        public const string GIFTS_MESSAGE = "gM";
        public const string GIFTS_DUPLICATE = "gD";
        public const string GIFTS_PURGE = "gP";
        public const string GIFTS_VERIFY = "gVe";
        public const string GIFTS_VERIFIED = "gVd";
        public const string GIFTS_VERIFY_RESULTS = "gVr";
        public const string GIFTS_BLACK_LIST = "gBl";

        /// <summary>
        /// ASSETBUNDLES_AUDIO "abA" is a prefix of the low-quality audio key and of both atlas
        /// keys.
        /// </summary>
        public const string ASSETBUNDLES_CSVCHARTS = "abCC";
        public const string ASSETBUNDLES_ATLASES_SD = "abAsd";
        public const string ASSETBUNDLES_ATLASES_HD = "abAhd";
        public const string ASSETBUNDLES_AUDIO = "abA";
        public const string ASSETBUNDLES_AUDIO_LQ = "abALq";

        public const string NEWSPAPER_URL = "npU";
        public const string NEWSPAPER_VERSION = "npV";

        public const string DELTA_SOCIAL_ACCOUNT_TYPE = "dSiNet";
        public const string DELTA_SOCIAL_ID = "dSiD";
        public const string DELTA_SOCIAL_ALIAS = "dSA";

        /// <summary>
        /// Each of these keys extends a shorter one. "stSTD" extends "stST", which extends "stS";
        /// "stSAT" and "stSID" extend "stS" too.
        /// </summary>
        public const string SECURITY_TOKEN_S_ID = "stS";
        public const string SECURITY_TOKEN_S_DEVICE_ID = "stSD";
        public const string SECURITY_TOKEN_S_TT_ID = "stST";
        public const string SECURITY_TOKEN_S_TT_DEVICE_ID = "stSTD";
        public const string SECURITY_TOKEN_SN_AT = "stSAT";
        public const string SECURITY_TOKEN_SN_ID = "stSID";

        /// <summary>
        /// Feature switches and timing settings, one key each.
        /// </summary>
        public const string LOCAL_PUSH_NOTIFICATIONS_FLAG_ACTIVE = "lpNfA";
        public const string METRICS_FLAG_ACTIVE = "mfA";
        public const string ANALYTICS_FLAG_ACTIVE = "afA";
        public const string CLIENT_ERROR_POPUP_ACTIVE = "cePA";
        public const string SERVER_ERROR_POPUP_ACTIVE = "sePA";
        public const string CHEATING_POPUP_ACTIVE = "chPA";
        public const string SAVE_TO_DISK_ITERATION = "svToDsk";
        public const string SAVE_TO_NETWROK_ITERATION = "svToNet";
        public const string SAVE_METRICS_ANALYTICS_ITERATION = "svToStat";
        public const string BUDDY_INFO_REFRESH_TIME = "biRt";
        public const string BUDDY_LIST_REFRESH_TIME = "blRt";
        public const string SOCIAL_PROFILE_IMAGES_DISABLED = "disPImg";

        /// <summary>
        /// Metrics keys built on "me", the same text as the CTrans.METRICS code.
        /// </summary>
        public const string METRICS_BATCH = "meB";
        public const string METRICS_INV = "meI";
        public const string METRICS_CURR = "meC";
        public const string METRICS_BREEDING = "meB";
        public const string METRICS_LEVEL = "meL";
        public const string METRICS_GOAL = "meG";
        public const string METRICS_PURCHASE = "meP";
        public const string METRICS_CHEATING = "meX";
        public const string METRICS_DEVICE_INFO = "meD";
        public const string METRICS_ERRORS = "meE";
        public const string METRICS_UNSUPPORTED_DEVICE_INFO = "meUD";

        public const string METRICS_NO_GAMECENTER = "meGC";

        /// <summary>
        /// The _INTERACTING and _UNIQUE variants append "i" or "u" to their base count key, as in
        /// "dsB", "dsBi" and "dsBu".
        /// </summary>
        public const string DEN_SCORE_SUBMIT = "dsSuB";
        public const string DEN_SCORE_NUM_BUNNIES = "dsB";
        public const string DEN_SCORE_NUM_BUNNIES_INTERACTING = "dsBi";
        public const string DEN_SCORE_NUM_BUNNIES_UNIQUE = "dsBu";
        public const string DEN_SCORE_NUM_FURN = "dsF";
        public const string DEN_SCORE_NUM_FURN_UNIQUE = "dsFu";
        public const string DEN_SCORE_NUM_GEM_DIGS_UNLOCKED = "dsGD";
        public const string DEN_SCORE_NUM_TILES_DUG = "dsTd";
        public const string DEN_SCORE_NUM_TILES_PRETTY = "dsTp";
        public const string DEN_SCORE_NUM_PIPES_PRETTY = "dsP";

        /// <summary>
        /// Username, password and link-state keys, all on the "aj" stem.
        /// </summary>
        public const string ANIMALJAM_USERNAME = "ajUsr";
        public const string ANIMALJAM_PASSWORD = "ajPss";
        public const string ANIMALJAM_LINKED = "ajLink";

        /// <summary>
        /// "idba" starts with "id" like the IDENTITY_ keys but is not part of that group.
        /// </summary>
        public const string IMAGE_DATA = "idba";

        public const string USER_IMAGE_PUBLIC_PATH = "uipPp";
        public const string USER_IMAGE_SERVER = "uiS";
    }
