using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace WindowsUI.Tests
{
    public class CfgTests
    {
        [Fact]
        public void ShippedConstCfgSetsTheUpdateSettings()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            CfgHandler.ReadConstCfg();
            Assert.Equal("https://upgrade-api.example", Consts.UPDATE_URL);
            Assert.Equal("https://upgrade-api.example/version.txt", Consts.UPDATE_VERSION_URL);
            Assert.Equal("Updater.exe", Consts.UPDATE_EXE);
            Assert.Equal("lib/cfgs/const.txt", Consts.FilterFiles);
        }

        [Fact]
        public void MissingConstCfgThrows()
        {
            using (new WorkFolder())
            {
                Assert.ThrowsAny<IOException>(() => CfgHandler.ReadConstCfg());
            }
        }

        [Fact]
        public void LayoutCfgKeepsOneTabPerTypeThroughTheFile()
        {
            using (new WorkFolder())
            {
                Assert.Null(CfgHandler.ReadProcessCfg());

                WindowsCfg cfg = new WindowsCfg { type = 2, closeBg = true };
                cfg.UpdateTableContent(2, new List<ProcessCfgInfo> { new ProcessCfgInfo { index = 0, pid = 7, hwd = 70, fileName = "a.exe" } });
                cfg.UpdateTableContent(0, new List<ProcessCfgInfo>());
                cfg.UpdateTableContent(2, new List<ProcessCfgInfo> { new ProcessCfgInfo { index = 4, pid = 9, hwd = 90, fileName = "b.exe" } });
                CfgHandler.WriteProcessCfg(cfg);

                WindowsCfg read = CfgHandler.ReadProcessCfg();
                Assert.Equal(2, read.type);
                Assert.True(read.closeBg);
                Assert.Equal(2, read.tabCacheInfos.Count);
                ProcessCfgInfo slot = Assert.Single(read.GetTabCfg(2).infoList);
                Assert.Equal(new object[] { 4, 9, 90L, "b.exe" }, new object[] { slot.index, slot.pid, slot.hwd, slot.fileName });
                Assert.Null(read.GetTabCfg(1));
            }
        }

        [Fact]
        public void HelpRedPointChoiceIsStoredInTheLocalDb()
        {
            using (new WorkFolder())
            {
                Assert.True(CfgHandler.GetLocalDbValue("HelpBtnRedShow", true));
                CfgHandler.SetLocalDb("HelpBtnRedShow", false);
                Assert.False(CfgHandler.GetLocalDbValue("HelpBtnRedShow", true));
                Assert.Contains("\"HelpBtnRedShow\":false", File.ReadAllText(CfgHandler.LOCAL_DB));
            }
        }
    }
}
