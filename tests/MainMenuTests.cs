using System.IO;
using Xunit;

namespace Game.Tests
{
    public class MainMenuTests
    {
        [Fact]
        public void StartLoadsSettingsFoldersOfficialDataAndLanguage()
        {
            var s = Play.Start();
            Assert.True(File.Exists(Path.Combine(Play.DataPath, "playerSettings.sav")));
            foreach (var folder in new[] { "Maps", "Saves", "MODS", "Screenshots" })
                Assert.True(Directory.Exists(Path.Combine(Play.DataPath, folder)), folder);
            Assert.NotEmpty(OfficialUnits.GetInstance().ListOfficialUnits);
            Assert.NotEmpty(OfficialTiles.GetInstance().ListOfOfficialTiles);
            Assert.True(StaticClass.hasLoadedAllMods);
            Assert.NotNull(LocalizationManager.activeLocale);
        }
    }
}
