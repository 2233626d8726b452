/*
 * Entry point: loads Global once, logs startup, and runs EllalixReaderService through the Windows
 * service controller until it stops. A failure is logged with its message, then the finally block
 * logs the exit and calls Global.Release.
 */
using System.ServiceProcess;

namespace Ellalix.ReaderService
{
    internal static class Program
    {
        static void Main()
        {
            if (!Global.Loaded) { Global.Loaded = Global.Load(); }

            Global.SaveLog("程序启动...", false);

            try
            {
                ServiceBase.Run(new ServiceBase[] {
                    new EllalixReaderService()
                });
            }
            catch (System.Exception ex)
            {
                Global.SaveLog(string.Format("服务运行失败:{0}", ex.Message), false);
            }
            finally
            {
                Global.SaveLog("程序退出...", false);

                Global.Release();
            }
        }

    }
}
