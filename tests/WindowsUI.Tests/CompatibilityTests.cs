using System;
using System.Collections.Generic;
using WindowsUI.scripts;
using Xunit;

namespace WindowsUI.Tests
{
    public class CompatibilityTests
    {
        [Fact]
        public void ShippedLimitFileReadsBack()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            CompatibilityInfo limit = CfgHandler.ReadLimitCompatibilityCfg();
            Assert.Equal(8f, limit.ram);
            Assert.Equal(10L, limit.diskFreeMem);
            Assert.Equal(11, limit.dxVersion);
            Assert.Equal("NVIDIA GeForce GTX 1050", limit.GetBestGPU());
        }

        [Fact]
        public void MissingLimitFileThrows()
        {
            using (new WorkFolder())
            {
                Assert.Throws<NullReferenceException>(() => CfgHandler.ReadLimitCompatibilityCfg());
            }
        }

        [Fact]
        public void BestGpuPrefersADedicatedCard()
        {
            CompatibilityInfo info = new CompatibilityInfo { gpuInfo = new List<string> { "Intel UHD 630", "AMD Radeon RX 580" } };
            Assert.Equal("AMD Radeon RX 580", info.GetBestGPU());
            info.gpuInfo = new List<string> { "Intel UHD 630", "Basic Display" };
            Assert.Equal("Intel UHD 630", info.GetBestGPU());
        }

        [Fact]
        public void SavedResultCountsAsChecked()
        {
            using (new WorkFolder())
            {
                Assert.False(CommonHelper.HasCheckCompatibility());
                CfgHandler.WriteCompatibilityCfg(new CompatibilityInfo { cpuInfo = "cpu", gpuInfo = new List<string> { "gpu" }, ram = 15.5f, diskFreeMem = 120, dxVersion = 12 });
                Assert.True(CommonHelper.HasCheckCompatibility());
                CompatibilityInfo read = CfgHandler.ReadCompatibilityCfg();
                Assert.Equal(15.5f, read.ram);
                Assert.Equal(120L, read.diskFreeMem);
                Assert.Equal("gpu", read.GetBestGPU());
            }
        }
    }
}
