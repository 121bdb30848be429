/*
 * The name of the location the server assigns this computer to.
 */
namespace CyteDex.Desktop.Models
{
    public class LocationModel
    {
        public string Name { get; init; } = "";
    }
}
