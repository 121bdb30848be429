/*
 * Checks that CodeIconMap matches code names exactly and with case. A name in other case and a
 * null name both get the bell icon.
 */
using CyteDex.Desktop.Utils;
using MahApps.Metro.IconPacks;
using Xunit;

namespace CyteDex.Desktop.Tests
{
    public class CodeIconMapTests
    {
        [Fact]
        public void GetIcon_GivesTheCodesIcon_AndTheBellForAnyOtherName()
        {
            Assert.Equal(PackIconFontAwesomeKind.HeartbeatSolid, CodeIconMap.GetIcon("Mavi Kod"));
            Assert.Equal(PackIconFontAwesomeKind.BellSolid, CodeIconMap.GetIcon("mavi kod"));
            Assert.Equal(PackIconFontAwesomeKind.BellSolid, CodeIconMap.GetIcon(null));
        }
    }
}
