/*
 * Registers the service with Windows when an installer runs this assembly: RunInstaller exposes
 * the class, and its two installers set the LocalSystem account and the service name.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Ellalix.ReaderService
{
    /// <summary>
    /// 服务安装程序，AssemblyInstaller 安装时注册 EllalixReaderService
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller { ServiceName = "EllalixReaderService" });
        }
    }
}
