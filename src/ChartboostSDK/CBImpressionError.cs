/*
 * Defines Chartboost impression error codes with explicit numeric values.
 */
namespace ChartboostSDK
{
    public enum CBImpressionError
    {
        Internal = 0,
        InternetUnavailable = 1,
        TooManyConnections = 2,
        WrongOrientation = 3,
        FirstSessionInterstitialsDisabled = 4,
        NetworkFailure = 5,
        NoAdFound = 6,
        /// <summary>
        /// The codes skip 7, so casting 7 to this enum gives an unnamed value.
        /// </summary>
        ImpressionAlreadyVisible = 8,
        NoHostActivity = 9,
        UserCancellation = 10
    }
}
