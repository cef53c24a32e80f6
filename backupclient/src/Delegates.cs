/*
 * Declares delegate signatures for block-finished, command-received and file-transmission-error
 * events, plus callbacks taking an int, a bool, or a start and end pair.
 */
namespace backup.client
{
    public delegate void BlockFinishedEventHandler(object sender, BlockFinishedEventArgs e);

    public delegate void CommandReceivedEventHandler(object sender, CommandReceivedEventArgs e);

    public delegate int Delegate_Int_Int(int value);

    public delegate void Delegate_SendBlocks(int Start, int End);

    public delegate void Delegate_Void_Bool(bool logic);

    public delegate void FileTransmissionErrorOccurEventHandler(object sender, FileTransmissionErrorOccurEventArgs e);
}
