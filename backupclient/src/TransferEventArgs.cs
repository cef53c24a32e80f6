using System;

namespace backup.client
{
    /// <summary>
    /// Arguments of the transfer events declared in Delegates.cs.
    /// </summary>
    public class BlockFinishedEventArgs : EventArgs
    {
    }

    public class CommandReceivedEventArgs : EventArgs
    {
    }

    public class FileTransmissionErrorOccurEventArgs : EventArgs
    {
    }
}
