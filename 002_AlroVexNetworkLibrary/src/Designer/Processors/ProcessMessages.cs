namespace AlroVex.NetworkLibrary.Designer.Processors
{
    public enum ProcessMessages
    {
        /// <summary>
        /// All covers both Dead and Alive messages; the other two values pick one kind.
        /// </summary>
        All,
        Dead,
        Alive
    }

    public enum MessageKind
    {
        Dead,
        Alive
    }

    public enum MessageProcessors
    {
        SoundProcessor,
        WindowsLogWriter,
        EmailSender,
        MsnSender
    }
}
