/*
 * Tests ServiceHelper's status helpers and its registry lookups. StatusRules checks, for each
 * ServiceControllerStatus, whether it counts as started and which text it shows; zero is not a
 * defined status and gets the unknown text. The install-path test writes a service key under HKLM
 * by hand, so it needs the right to write there. It removes the key and the copied exe in finally.
 */
using System;
using System.IO;
using System.ServiceProcess;
using Ellalix.ReaderService;
using Microsoft.Win32;
using Xunit;

namespace Ellalix.Service.Manager.Tests
{
    public class ManagerTests
    {
        [Theory]
        [InlineData(ServiceControllerStatus.Stopped, false, "服务未运行！")]
        [InlineData(ServiceControllerStatus.StartPending, true, "服务正在启动！")]
        [InlineData(ServiceControllerStatus.StopPending, false, "服务正在停止！")]
        [InlineData(ServiceControllerStatus.Running, true, "服务正在运行！")]
        [InlineData(ServiceControllerStatus.ContinuePending, true, "服务即将继续！")]
        [InlineData(ServiceControllerStatus.PausePending, true, "服务即将暂停！")]
        [InlineData(ServiceControllerStatus.Paused, true, "服务已暂停！")]
        [InlineData((ServiceControllerStatus)0, false, "未知状态！")]
        public void StatusRules(ServiceControllerStatus status, bool started, string text)
        {
            // Stopped, StopPending and the undefined zero count as not started; every other state,
            // paused included, counts as started.
            Assert.Equal(started, ServiceHelper.ServiceIsStart(status));
            Assert.Equal(text, ServiceHelper.GetServiceStatusText(status));
        }

        /// <summary>
        /// A service key written as Windows writes it, with a quoted ImagePath to a copy of the
        /// service's exe named after the service.
        /// </summary>
        [Fact]
        public void InstallPathAndVersionComeFromTheServiceKey()
        {
            const string name = "EllalixManagerTest";
            string key = @"SYSTEM\CurrentControlSet\Services\" + name;
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string exe = Path.Combine(folder, name + ".exe");
            Directory.CreateDirectory(folder);
            File.Copy(typeof(WebSocketService).Assembly.Location, exe);
            try
            {
                using (RegistryKey service = Registry.LocalMachine.CreateSubKey(key))
                {
                    // ImagePath is stored in quotes. The expected install path is the exe's
                    // folder, without the quotes or the file name.
                    service.SetValue("ImagePath", "\"" + exe + "\"");
                }
                Assert.Equal(folder, ServiceHelper.GetWindowsServiceInstallPath(name));
                // The version is read from the copied exe, so it must equal the service assembly's
                // own version.
                Assert.Equal(typeof(WebSocketService).Assembly.GetName().Version.ToString(), ServiceHelper.GetServiceVersion(name));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
                Directory.Delete(folder, true);
            }
            // Once the key is gone, both lookups answer an empty string rather than throwing.
            Assert.Equal(string.Empty, ServiceHelper.GetWindowsServiceInstallPath(name));
            Assert.Equal(string.Empty, ServiceHelper.GetServiceVersion(name));
        }
    }
}
