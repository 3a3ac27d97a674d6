/*
 * Lists three request progress states. Waiting is zero, so it is the default.
 */
namespace HTTP
{
    public enum RequestState
    {
        Waiting,
        Reading,
        Done
    }
}
