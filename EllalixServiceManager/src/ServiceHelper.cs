/*
 * Manages Windows services by name through static calls that share no state. Installing and
 * uninstalling run the installer classes in an assembly file. Starting, stopping and status checks
 * each open their own ServiceController. Status values are turned into a started flag or a Chinese
 * status message. The install directory comes from the service's registry entry, and the version
 * lookup builds on it by loading an exe in that directory that carries the service's name.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections;
using Microsoft.Win32;
using System.IO;
using System.ServiceProcess;
using System.Configuration.Install;


namespace Ellalix.Service.Manager
{
    //windows服务辅助类
    public class ServiceHelper
    {
        //判断服务是否存在
        public static bool ServiceIsExisted(string ServiceName)
        {
            // Both sides are lowercased, so the match ignores case. It compares the short service
            // name, not the display name, and it lists every installed service on each call.
            return ServiceController.GetServices().Where(p => p.ServiceName.ToLower().Equals(ServiceName.ToLower())).Count() > 0;
        }
        //安装服务
        public static void InstallService(IDictionary stateSaver, string filepath)
        {
            // The catch only rethrows, so failures from Install or Commit reach the caller
            // unchanged.
            try
            {
                using (AssemblyInstaller objInstaller = new AssemblyInstaller())
                {
                    // Setting UseNewContext gives the AssemblyInstaller a new InstallContext for
                    // this run.
                    objInstaller.UseNewContext = true;
                    //程序路径
                    objInstaller.Path = filepath;
                    objInstaller.Install(stateSaver);
                    // Commit must follow a successful Install with the same stateSaver, which
                    // Install fills in. If Install throws, Commit is skipped.
                    objInstaller.Commit(stateSaver);
                }
            }
            catch { throw; }
        }
        //卸载服务
        public static void UnInstallService(string filepath)
        {
            try
            {
                using (AssemblyInstaller objInstaller = new AssemblyInstaller())
                {
                    objInstaller.UseNewContext = true;
                    //App程序路径，或者DLL所在的路径
                    objInstaller.Path = filepath;
                    // No saved state is passed here, so unlike InstallService no dictionary is
                    // carried from the caller.
                    objInstaller.Uninstall(null);
                }
            }
            catch { throw; }
        }
        //启动服务
        public static bool StartService(string ServiceName)
        {
            bool ret = false;
            try
            {
                // The constructor does not check that the service exists; a missing service fails
                // when Status is first read, and that exception propagates.
                using (ServiceController ctrl = new ServiceController(ServiceName))
                {
                    // A service still stopping is waited for, since the service manager rejects
                    // Start until it reaches Stopped.
                    if (ctrl.Status.Equals(ServiceControllerStatus.StopPending))
                    {
                        // If the service is still not Stopped after 30 seconds, WaitForStatus
                        // throws a timeout exception, which reaches the caller.
                        ctrl.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    }
                    // Only a Stopped service is started. Running returns true without calling
                    // Start, while Paused skips Start and returns false because it is neither
                    // Running nor StartPending.
                    if (ctrl.Status.Equals(ServiceControllerStatus.Stopped))
                    {
                        ctrl.Start(); //启动服务
                    }
                    // Refresh discards cached values so the check below reads the state after
                    // Start.
                    ctrl.Refresh();
                    // Start does not wait for the service to come up, so StartPending also counts
                    // as success.
                    ret = ctrl.Status.Equals(ServiceControllerStatus.Running)
                            || ctrl.Status.Equals(ServiceControllerStatus.StartPending);
                }
            }
            catch { throw; }
            return ret;
        }

        //停止服务
        public static bool StopService(string ServiceName)
        {
            bool ret = false;
            try
            {
                using (ServiceController ctrl = new ServiceController(ServiceName))
                {
                    // Stop is requested for every state except Stopped, including Paused and the
                    // pending states.
                    if (!ctrl.Status.Equals(ServiceControllerStatus.Stopped))
                    {
                        ctrl.Stop();
                    }
                    ctrl.Refresh();
                    // Stop does not wait either, so StopPending counts as stopped.
                    ret = ctrl.Status.Equals(ServiceControllerStatus.Stopped)
                            || ctrl.Status.Equals(ServiceControllerStatus.StopPending);
                }
            }
            catch { throw; }
            return ret;
        }

        //获取服务的运行状态
        public static ServiceControllerStatus GetServiceStatus(string ServiceName)
        {
            // The default enum value is 0, which is no named member (Stopped is 1). If the lookup
            // fails, for example because the service is missing, 0 is returned.
            ServiceControllerStatus status = new ServiceControllerStatus();
            try
            {
                using (ServiceController ctrl = new ServiceController(ServiceName))
                {
                    status = ctrl.Status;
                }
            }
            catch { }//不做任何处理
            return status;
        }

        #region 服务状态转换

        //判断windows服务是否已经启动：true 运行中，false停止
        public static bool ServiceIsStart(string ServiceName)
        {
            // For a missing service, GetServiceStatus yields 0, which falls to the default branch
            // and gives false.
            return ServiceIsStart(GetServiceStatus(ServiceName));
        }

        //判断window服务是否已经启动：true 运行中，false停止
        public static bool ServiceIsStart(ServiceControllerStatus status)
        {
            bool ret = false;
            // Paused and every pending state except StopPending count as started. Only Stopped,
            // StopPending and undefined values give false.
            switch (status)
            {
                case ServiceControllerStatus.Stopped:
                    ret = false;
                    break;
                case ServiceControllerStatus.StartPending:
                    ret = true;
                    break;
                case ServiceControllerStatus.StopPending:
                    ret = false;
                    break;
                case ServiceControllerStatus.Running:
                    ret = true;
                    break;
                case ServiceControllerStatus.ContinuePending:
                    ret = true;
                    break;
                case ServiceControllerStatus.PausePending:
                    ret = true;
                    break;
                case ServiceControllerStatus.Paused:
                    ret = true;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }

        //获取window服务状态的文本信息
        public static string GetServiceStatusText(string ServiceName)
        {
            string ret = string.Empty;
            try
            {
                // Existence is checked first, so a missing service gets the not-installed message
                // rather than the unknown-status text for value 0.
                if (ServiceIsExisted(ServiceName))
                {
                    ret = GetServiceStatusText(GetServiceStatus(ServiceName));
                }
                else
                {
                    ret = string.Format("服务【{0}】未安装！", ServiceName);
                }
            }
            catch { throw; }
            return ret;
        }

        //获取window服务状态的文本信息
        public static string GetServiceStatusText(ServiceControllerStatus status)
        {
            string ret = string.Empty;
            try
            {
                // ret was just set to empty, so the switch always runs.
                if (string.IsNullOrEmpty(ret))
                {
                    switch (status)
                    {
                        case ServiceControllerStatus.Stopped:
                            ret = "服务未运行！";
                            break;
                        case ServiceControllerStatus.StartPending:
                            ret = "服务正在启动！";
                            break;
                        case ServiceControllerStatus.StopPending:
                            ret = "服务正在停止！";
                            break;
                        case ServiceControllerStatus.Running:
                            ret = "服务正在运行！";
                            break;
                        case ServiceControllerStatus.ContinuePending:
                            ret = "服务即将继续！";
                            break;
                        case ServiceControllerStatus.PausePending:
                            ret = "服务即将暂停！";
                            break;
                        case ServiceControllerStatus.Paused:
                            ret = "服务已暂停！";
                            break;
                        default:
                            ret = "未知状态！";
                            break;
                    }
                }
            }
            catch { throw; }
            return ret;
        }
        #endregion

        #region  获取服务运行程序安装路径
        //获取windows服务的运行地址
        public static string GetWindowsServiceInstallPath(string ServiceName)
        {

            string fileNamePath = "";
            try
            {
                // Service configuration is read from the Services key under HKEY_LOCAL_MACHINE.
                string keyName = @"SYSTEM\CurrentControlSet\Services\" + ServiceName;
                using (RegistryKey Key = Registry.LocalMachine.OpenSubKey(keyName))
                {
                    // If the key is missing, Key is null and this throws; the catch below then
                    // returns an empty string.
                    fileNamePath = Key.GetValue("ImagePath").ToString();
                }
                // Quotes are stripped, so "C:\Svc\a.exe" becomes C:\Svc\a.exe and its directory is
                // C:\Svc.
                fileNamePath = fileNamePath.Replace("\"", string.Empty);
                FileInfo fileInfo = new FileInfo(fileNamePath);
                // The directory string has no trailing separator, which is why GetServiceVersion
                // adds a backslash.
                fileNamePath = fileInfo.Directory.ToString();
            }
            catch { fileNamePath = ""; }
            return fileNamePath;
        }
        #endregion

        #region  获取服务版本
        //获取服务版本
        public static string GetServiceVersion(string ServiceName)
        {
            if (string.IsNullOrEmpty(ServiceName))
            {
                return string.Empty;
            }
            try
            {
                // This expects the service's assembly to be an exe named after the service in its
                // install directory. Loading it and reading its version happen in this process,
                // and any failure gives an empty string.
                return System.Reflection.Assembly.LoadFile(GetWindowsServiceInstallPath(ServiceName) + "\\" + ServiceName + ".exe").GetName().Version.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
