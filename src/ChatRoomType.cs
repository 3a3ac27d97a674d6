/// <summary>
/// Lists five chat room kinds. WORLD is zero, so it is the default.
/// </summary>
public enum ChatRoomType
{
    WORLD,
    REGION,
    ALLIANCE,
    ADMIN,
    BETA
}
