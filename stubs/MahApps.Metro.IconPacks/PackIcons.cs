// Stand-in for the MahApps.Metro.IconPacks package, which the package registry here does not
// serve. It holds only the controls and icon kinds that the program names, and draws no glyph.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/iconpacks", "MahApps.Metro.IconPacks")]

namespace MahApps.Metro.IconPacks
{
    public enum PackIconMaterialKind
    {
        AlertCircle,
        AlertCircleOutline,
        Bell,
        CheckCircle,
        Close,
        Loading,
        MapMarker,
    }

    public enum PackIconFontAwesomeKind
    {
        BedPulseSolid,
        BellSolid,
        HandWaveSolid,
        HeartbeatSolid,
        HelicopterSolid,
        PersonFalling,
        ShieldSolid,
        SkullSolid,
        VirusSolid,
    }

    /// <summary>An icon control whose Kind names the glyph; the stand-in draws none.</summary>
    public abstract class PackIconBase<TKind> : Control where TKind : struct, Enum
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(nameof(Kind), typeof(TKind), typeof(PackIconBase<TKind>));

        public TKind Kind
        {
            get => (TKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }

    public class PackIconMaterial : PackIconBase<PackIconMaterialKind> { }

    public class PackIconFontAwesome : PackIconBase<PackIconFontAwesomeKind> { }
}
