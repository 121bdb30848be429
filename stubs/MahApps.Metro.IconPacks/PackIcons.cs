// Stand-in for the MahApps.Metro.IconPacks package, which the package registry here does not
// serve. It holds only the controls and icon kinds that the program names, and draws no glyph.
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

    public class PackIconMaterial : Control
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(nameof(Kind), typeof(PackIconMaterialKind), typeof(PackIconMaterial));

        public PackIconMaterialKind Kind
        {
            get => (PackIconMaterialKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }

    public class PackIconFontAwesome : Control
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(nameof(Kind), typeof(PackIconFontAwesomeKind), typeof(PackIconFontAwesome));

        public PackIconFontAwesomeKind Kind
        {
            get => (PackIconFontAwesomeKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }
}
