/*
 * Carries one code tile's data: id, name and the active and loading flags. The tile's brushes and
 * icon are worked out again from the name on every read.
 */
using System.Windows.Media;
using MahApps.Metro.IconPacks;
using CyteDex.Desktop.Utils;

namespace CyteDex.Desktop.Models
{
    public class CodeModel
    {
        public int Id { get; init; }
        public string Name { get; init; } = "";
        public bool IsActive { get; set; }
        public bool IsLoading { get; set; }

        // The tile's colours and icon, looked up by name.
        public Brush BackgroundBrush => CodeColorMap.GetBackground(Name);
        public Brush TextBrush => CodeColorMap.GetText(Name);
        public PackIconFontAwesomeKind IconKind => CodeIconMap.GetIcon(Name);
    }
}
