public static class ClientConstants
{
    // A failed attack loses every troop called when more than this many were called;
    // otherwise each called troop is lost with a chance of 3 in 4.
    public const int MAX_TROOPS_ON_DEFEAT = 3;
}
