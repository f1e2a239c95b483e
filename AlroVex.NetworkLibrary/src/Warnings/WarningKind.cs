/*
 * Lists the two states a warning can report: alive or dead.
 */
namespace AlroVex.NetworkLibrary.Warnings
{
    using System.Data.SqlServerCe;
    using AlroVex.NetworkLibrary.Designer.Processors;

    public enum WarningKind
    {
        Alive, Dead
    }
}
