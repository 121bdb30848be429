/*
 * Maps the known code names to a pair of background and text colours for drawing a code, and any
 * other name, or null, gets a fallback pair. Lookups use the dictionary's default ordinal,
 * case-sensitive comparison, and each call parses the hex string into a new brush.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace CyteDex.Desktop.Utils
{
    public static class CodeColorMap
    {
        private static readonly Dictionary<string, (string bg, string text)> Map = new()
        {
            {"Beyaz Kod",    ("#FFFFFF","#000000")},
            {"Mavi Kod",     ("#38B6FF","#000000")},
            {"Pembe Kod",    ("#FF66C4","#000000")},
            {"Kırmızı Kod",  ("#EF3231","#000000")},
            {"Turuncu Kod",  ("#FFA500","#000000")},
            {"Gri Kod",      ("#A6A6A6","#000000")},
            {"Sarı Kod",     ("#FFFF80","#000000")},
            {"Siyah Kod",    ("#000000","#FFFFFF")},
        };

        public static Brush GetBackground(string name) =>
            (Brush)new BrushConverter().ConvertFromString(
                name != null && Map.TryGetValue(name, out var c) ? c.bg : "#1E3A5F");

        public static Brush GetText(string name) =>
            (Brush)new BrushConverter().ConvertFromString(
                name != null && Map.TryGetValue(name, out var c) ? c.text : "#FFFFFF");
    }
}
