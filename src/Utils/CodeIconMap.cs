/*
 * Maps the same code names to a FontAwesome icon kind, with a bell icon for any other name. A null
 * name is looked up as an empty string, which matches no key and so also gets the bell. Matching
 * is exact and case-sensitive.
 */
using System.Collections.Generic;
using MahApps.Metro.IconPacks;

namespace CyteDex.Desktop.Utils
{
    public static class CodeIconMap
    {
        private static readonly Dictionary<string, PackIconFontAwesomeKind> _map = new()
        {
            { "Beyaz Kod",   PackIconFontAwesomeKind.HandWaveSolid },
            { "Mavi Kod",    PackIconFontAwesomeKind.HeartbeatSolid },
            { "Pembe Kod",   PackIconFontAwesomeKind.BedPulseSolid },
            { "Kırmızı Kod", PackIconFontAwesomeKind.PersonFalling },
            { "Turuncu Kod", PackIconFontAwesomeKind.ShieldSolid },
            { "Gri Kod",     PackIconFontAwesomeKind.HelicopterSolid },
            { "Sarı Kod",    PackIconFontAwesomeKind.VirusSolid },
            { "Siyah Kod",   PackIconFontAwesomeKind.SkullSolid },
        };

        public static PackIconFontAwesomeKind GetIcon(string? codeName) =>
            _map.TryGetValue(codeName ?? "", out var icon) ? icon : PackIconFontAwesomeKind.BellSolid;
    }
}
