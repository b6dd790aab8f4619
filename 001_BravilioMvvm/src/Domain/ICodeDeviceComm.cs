namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// A reader the program talks to: it reads its information and takes terminal commands.
    /// </summary>
    public interface ICodeDeviceComm
    {
        /// <summary>
        /// Reads the reader information again; true when the reader may be used.
        /// </summary>
        bool RefreshReaderInfo();

        /// <summary>
        /// Sends a command to the reader; 0 when it was sent.
        /// </summary>
        int TerminalSendData(string cmd);
    }
}
