/*
 * Two enums: a two-value message kind, Dead or Alive, and four message processors.
 */
namespace AlroVex.NetworkLibrary.Designer.Processors
{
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
