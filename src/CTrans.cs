/// <summary>
/// Holds short string codes as public constants, one per named request such as LOGIN,
/// SAVE_BINARY_DATA, SEND_GIFT or GET_SCREEN_SHOT_AWARD, and has no other members. Each value is
/// const, so the literal is compiled into every use and the string itself is what any comparison
/// sees. All values here are distinct; "sSsS" and "sSsA" differ only in their last letter.
/// </summary>
public class CTrans {
        public const string RESET_PLAYER = "rp";
        public const string INIT_DEFAULT_PLAYER = "id";

        public const string LOGIN = "li";
        public const string CREATE_ACCOUNT = "ca";
        public const string ANONYMOUS_LOGIN = "ali";
        public const string ANONYMOUS_PING = "ap";

        public const string LINK_SOCIAL_ACCOUNT = "lSocAcc";
        public const string DOES_SOCIAL_ACCOUNT_EXIST = "dsAe";

        public const string SAVE_BINARY_DATA = "sd";
        public const string LOAD_BINARY_DATA = "ld";

        public const string CONFIRM_APPSTORE_RECEIPT = "cr";
        public const string ANONYMOUS_CONFIRM_APPSTORE_RECEIPT = "aCr";

        public const string BUDDY_INFO_REQUEST = "bi";

        public const string SEND_GIFT = "sg";
        public const string VERIFY_GIFT = "vg";

        public const string VISIT_BUDDY = "vb";

        public const string METRICS = "me";

        public const string PING = "pi";

        public const string DEBUG_EMAIL = "sde";

        public const string ANIMALJAM_LINK = "ajLi";

        public const string RELOAD_ASSET_BUNDLES = "reAs";

        public const string UNLINK_SOCIAL_ACCOUNT = "unLkS";

        public const string GET_SCREEN_SHOT_AWARD_STATUS = "sSsS";
        public const string GET_SCREEN_SHOT_AWARD = "sSsA";
    }
