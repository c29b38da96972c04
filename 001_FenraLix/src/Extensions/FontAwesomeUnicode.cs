namespace FenraLix.Extensions
{
    public static class FontAwesomeUnicode
{
    /// <summary>
    /// All values here fall in Unicode's Private Use Area, which gives them no meaning outside the
    /// icon font.
    /// </summary>
    public const string AddressBook = "\uF2B9";
    public const string AddressCard = "\uF2BB";
    public const string Analytics = "\uF643";
    public const string Award = "\uF559";
    public const string Barcode = "\uF02A";
    public const string Bell = "\uF0F3";
    public const string Book = "\uF02D";
    public const string BookReader = "\uF5DA";
    public const string Books = "\uF5DB";
    public const string Building = "\uF1AD";
    public const string CalendarAlt = "\uF073";
    public const string CalendarStar = "\uF736";
    public const string Check = "\uF00C";
    public const string CheckCircle = "\uF058";
    public const string ChevronDown = "\uF078";
    public const string ChevronUp = "\uF077";
    public const string Cog = "\uF013";
    public const string CommentDots = "\uF4AD";
    public const string Desktop = "\uF108";
    public const string Directions = "\uF5EB";
    public const string Envelope = "\uF0E0";
    public const string ExclamationCircle = "\uF06A";
    public const string ExclamationSquare = "\uF321";
    public const string ExclamationTriangle = "\uF071";
    public const string ExternalLink = "\uF08E";
    public const string FileAlt = "\uF15C";
    public const string Film = "\uF008";
    public const string Globe = "\uF0AC";
    public const string GraduationCap = "\uF19D";
    public const string HeadSideHeadphones = "\uF8C2";
    public const string InfoSquare = "\uF30F";
    public const string Laptop = "\uF109";
    public const string LayerGroup = "\uF5FD";
    public const string LockAlt = "\uF30D";
    public const string Map = "\uF279";
    public const string MapMarked = "\uF59F";
    public const string MapMarkerAlt = "\uF3C5";
    public const string MapMarkerQuestion = "\uF60B";
    public const string Megaphone = "\uF675";
    public const string Newspaper = "\uF1EA";
    public const string Phone = "\uF095";
    public const string Plus = "\uF067";
    public const string PollH = "\uF682";
    public const string PollPeople = "\uF759";
    public const string Print = "\uF02F";
    public const string SadTear = "\uF5B4";
    public const string SensorAlert = "\uE029";
    public const string ShieldAlt = "\uF3ED";
    public const string SignOut = "\uF08B";
    public const string Smile = "\uF118";
    public const string Star = "\uF005";
    public const string ThumbsUp = "\uF164";
    public const string Times = "\uF00D";
    public const string TrashAlt = "\uF2ED";
    public const string University = "\uF19C";
    public const string User = "\uF007";
    public const string UserClock = "\uF4FD";
    public const string UserFriends = "\uF500";
    public const string UserShield = "\uF505";
    public const string Wheelchair = "\uF193";

    /// <summary>
    /// Fingerprint sits outside the alphabetical list above; its position has no effect on its
    /// value.
    /// </summary>
    public const string Fingerprint = "\uF577";

    /// <summary>
    /// Levels 1 and 2 hold the same string as ExclamationTriangle, and level 3 holds the same
    /// string as CheckCircle, so levels 1 and 2 draw identical glyphs.
    /// </summary>
    public const string ServiceStatusLevel1 = "\uF071";
    public const string ServiceStatusLevel2 = "\uF071";
    public const string ServiceStatusLevel3 = "\uF058";
}
}
