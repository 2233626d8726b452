/*
 * Runs as a Windows service that, on start, loads global settings if they are not yet loaded and
 * starts the shared WebSocket server, and on stop shuts that server down. Each step is logged, and
 * both paths go through WebSocketService.Instance, so start and stop act on the same server.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.ServiceProcess;
using SuperSocket.WebSocket;
using Newtonsoft.Json;

namespace Ellalix.ReaderService
{
    public class EllalixReaderService : ServiceBase
    {
        private IContainer components;

        public EllalixReaderService()
        {
            InitializeComponent();
            Global.SaveLog("开始创建Service...",false);
        }

        protected override void OnStart(string[] args)
        {
            // Failures are logged and rethrown, so the service manager reports that the service
            // failed to start instead of Running while no server listens.
            try
            {
                Global.SaveLog($"准备启动 {ServiceName}.", false);
                // Load's result is stored in Loaded, so a load that returns false is tried again
                // on the next start, while a successful one is skipped.
                if (!Global.Loaded)
                {
                    Global.Loaded = Global.Load();
                }
                if (!WebSocketService.Instance.Start())
                {
                    throw new InvalidOperationException("WebSocket server did not start");
                }
                Global.SaveLog($"{ServiceName} 已经启动.", false);
            }
            catch (Exception ex)
            {
                Global.SaveLog($"{ServiceName} 服务器启动失败:{ex.Message}.", false);
                throw;
            }
        }

        protected override void OnStop()
        {
            // Unlike OnStart, errors here are logged and swallowed, so the stop still completes
            // for the service manager.
            try
            {
                Global.SaveLog($"准备停止 {ServiceName}.", false);
                WebSocketService.Instance.Stop();
                Global.SaveLog($"{ServiceName} 已经停止.", false);
            }
            catch (Exception ex)
            {
                Global.SaveLog($"{ServiceName} 服务器停止失败:{ex.Message}.", false);
            }
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The constructor calls this first, so ServiceName is set before any log message uses it.
        /// </summary>
        private void InitializeComponent()
        {
            ServiceName = "EllalixReaderService";
        }
    }
}
