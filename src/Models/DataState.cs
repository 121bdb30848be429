/*
 * The states a data load can be in.
 */
namespace CyteDex.Desktop.Models
{
    public enum DataState
    {
        Loading,
        Success,
        Error,
    }
}
