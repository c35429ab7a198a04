/*
 * Names a connection as either Connected or Unconnected, nothing else.
 */
namespace FileCam_Console
{
    public enum ConnectionState
    {
        Connected,
        Unconnected
    }
}
