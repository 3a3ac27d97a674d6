public enum EditInfoMode
{
    PLAYER,
    GUILD_MEMBER,
    LOCATION,
    ATTACKABLE,
    VIEW
}
