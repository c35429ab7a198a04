namespace FileCam_Console
{
    /// <summary>
    /// The camera and microphone choices kept in VDMPSetup.xml, as combo indices that include
    /// the "None" entry.
    /// </summary>
    public class PersistedSetup
    {
        public int cameraSelection;
        public int microphoneSelection;
    }
}
