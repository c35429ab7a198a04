/*
 * Names a live status as either Live or NotLive, nothing else.
 */
namespace FileCam_Console
{
    public enum LiveState
    {
        Live,
        NotLive
    }
}
