/*
 * Runs a local WebSocket server that turns JSON text messages from connected clients into calls on
 * an IC card reader, a second-generation ID card reader and the installed printers, and sends one
 * text reply per recognised command. A single shared instance owns the server, both reader objects
 * and a lock. Start must run before any traffic: it attaches the event handlers, sets up the
 * listener once and starts it, while Stop reverses both. Each message is parsed into a command
 * with a Context and a Parameter. It is handled while the lock is held, so replies go out in
 * arrival order across all sessions.
 */
using Newtonsoft.Json.Linq;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Config;
using SuperSocket.WebSocket;
using System;

namespace Ellalix.ReaderService
{
    /// <summary>
    /// WebSocket服务
    /// </summary>
    public class WebSocketService
    {
        /// <summary>
        /// Holds the one shared service object; it is created on first access to Instance and then
        /// reused.
        /// </summary>
        private static WebSocketService mySelf = null;
        /// <summary>
        /// The private constructor means Instance is the only way to get a service object.
        /// </summary>
        private WebSocketService() { }

        /// <summary>
        /// Lazily builds the shared service the first time it is read; later reads return the same
        /// object.
        /// </summary>
        public static WebSocketService Instance
        {
            get
            {
                if (mySelf == null)
                {
                    mySelf = new WebSocketService();
                }
                return mySelf;
            }
        }

        /// <summary>
        /// Web服务端对象
        /// </summary>
        private WebSocketServer SocketServer { get; set; } = new WebSocketServer();

        /// <summary>
        /// 读卡器 IC卡
        /// </summary>
        private EllalixCardReader ICCardReader { get; set; }

        /// <summary>
        /// 读卡器 第二代身份证
        /// </summary>
        private SecondCardReader IDCardReader { get; set; }

        /// <summary>
        /// 读卡器只有一个: 各会话的命令依次执行
        /// </summary>
        private readonly object ReaderLock = new object();

        /// <summary>
        /// 启动服务
        /// </summary>
        /// <returns></returns>
        public bool Start()
        {
            #region 事件绑定

            // Handlers are added on every call, so Start and Stop should be paired; each extra
            // Start without a Stop adds another copy of each handler.
            SocketServer.NewSessionConnected += Server_NewSessionConnected;
            SocketServer.NewMessageReceived += Server_NewMessageReceived;
            SocketServer.NewDataReceived += Server_NewDataReceived;
            SocketServer.SessionClosed += Server_SessionClosed;

            #endregion

            #region 设置服务端参数

            // Setup runs only when the server has never been initialised, so a Start after a Stop
            // reuses the earlier configuration.
            if (SocketServer.State == ServerState.NotInitialized)
            {
                ServerConfig SSC = new ServerConfig();
                // 只接受本机的连接
                SSC.Ip = "127.0.0.1";
                // Clients must connect to this fixed local port; it is not read from
                // configuration.
                SSC.Port = 12400;
                // The request limit is 4096000 bytes, and the send and receive buffers are each
                // 1024 * 400 = 409600 bytes.
                SSC.MaxRequestLength = 4096000;
                SSC.SendBufferSize = 1024 * 400;
                SSC.ReceiveBufferSize = 1024 * 400;
                // Applies the configuration; this moves the state out of NotInitialized so the
                // start check below can pass.
                SocketServer.Setup(SSC);
            }

            #endregion

            #region 启动服务

            // Starts only from NotStarted; success needs both a true return and a Running state
            // afterwards.
            if (SocketServer.State == ServerState.NotStarted)
            {
                return SocketServer.Start() && SocketServer.State == ServerState.Running;
            }

            #endregion

            // Reached when the server was not in NotStarted, for example when it is already
            // running; the result is then true without any further check.
            return true;
        }

        /// <summary>
        /// 关闭服务
        /// </summary>
        /// <returns></returns>
        public bool Stop()
        {
            #region 关闭服务

            // Stops only a running server, so calling Stop twice is harmless for the server
            // itself.
            if (SocketServer.State == ServerState.Running)
            {
                SocketServer.Stop();
            }

            #endregion

            #region 事件解除绑定

            // Detaches in the reverse order of Start; each removal takes away one copy of a
            // handler.
            SocketServer.SessionClosed -= Server_SessionClosed;
            SocketServer.NewDataReceived -= Server_NewDataReceived;
            SocketServer.NewMessageReceived -= Server_NewMessageReceived;
            SocketServer.NewSessionConnected -= Server_NewSessionConnected;

            #endregion

            // Reports success only if the server has returned to NotStarted.
            return (SocketServer.State == ServerState.NotStarted);
        }


        #region SocketServer事件

        /// <summary>
        /// Only logs the host and remote address; no reader or session state is kept per
        /// connection.
        /// </summary>
        private void Server_SessionClosed(WebSocketSession session, SuperSocket.SocketBase.CloseReason value)
        {
            Global.SaveLog(string.Format("{0}[{1}] Closed!", session.Host, session.RemoteEndPoint.Address), false);
        }

        /// <summary>
        /// Binary frames are accepted but ignored, and the client gets no reply.
        /// </summary>
        private void Server_NewDataReceived(WebSocketSession session, byte[] value)
        {
        }

        /// <summary>
        /// 接收Socket数据处理
        /// </summary>
        /// <param name="session"></param>
        /// <param name="value"></param>
        private void Server_NewMessageReceived(WebSocketSession session, string value)
        {
            // Logs only the message length, not its content; a null message logs as length 0.
            Global.SaveLog(string.Format("{0}[{1}] Received:{2}!", session.Host, session.RemoteEndPoint.Address, (value ?? string.Empty).Length), false);

            // The lock covers the whole try/catch, so parsing, reader calls and replies for one
            // message finish before any other session's message starts.
            lock (ReaderLock)
            try
            {
                // Both reader objects are created on the first message and then shared by every
                // session. Settings written to them in one command stay there for the next one.
                if (ICCardReader == null)
                {
                    ICCardReader = new EllalixCardReader();
                }
                if (IDCardReader == null)
                {
                    IDCardReader = new SecondCardReader();
                }
                // An empty or null message does nothing and gets no reply.
                if (!string.IsNullOrEmpty(value))
                {
                    ServiceHelper.CommData commData = JsonHelper.ToObject<ServiceHelper.CommData>(value);
                    // Upper-casing makes commands case-insensitive, so "opencard" and "OpenCard"
                    // both match. Each block below tests a different literal, so at most one runs.
                    // An unknown command gets no reply.
                    string ReaderCommand = commData.Command.ToUpper();
                    #region 打开卡片
                    if (ReaderCommand == "OPENCARD")
                    {
                        // Stays 0 when the port fails to open or the card read throws, so the
                        // client then receives "0".
                        UInt32 OpenRes = 0;
                        ReaderServiceHelper.ReaderOption ICCardOption = JsonHelper.ToObject<ReaderServiceHelper.ReaderOption>(commData.Context.ToString());
                        // A result of 0 from OpenComm is treated as success; any other value skips
                        // the card call but still sends the default reply.
                        int res = ICCardReader.OpenComm(ICCardOption.port, ICCardOption.buad);
                        try
                        {
                            if (res == 0)
                            {
                                OpenRes = ICCardReader.OpenCard();
                            }
                        }
                        catch (Exception ex)
                        {
                            Global.SaveLog(string.Format("读卡号错误:{0}", ex.ToString()), false);
                        }
                        finally
                        {
                            // The reply is sent before the port is closed, and both run even after
                            // an exception.
                            session.Send(OpenRes.ToString());
                            ICCardReader.CloseComm();
                        }
                    }
                    #endregion

                    #region 读卡 根据系统密钥 
                    if (ReaderCommand == "QUERYUSERCARD")
                    {
                        string CardJson = string.Empty;
                        ReaderServiceHelper.ReaderOption ICCardOption = JsonHelper.ToObject<ReaderServiceHelper.ReaderOption>(commData.Context.ToString());
                        int res = ICCardReader.OpenComm(ICCardOption.port, ICCardOption.buad);
                        try
                        {
                            if (res == 0)
                            {
                                // Every card command except OPENCARD copies all four settings from
                                // its own Context before calling the reader. This keeps one
                                // command's key or sectors from leaking into the next.
                                ICCardReader.WaitTime = ICCardOption.waittime;
                                ICCardReader.SystemKey = ICCardOption.systemkey;
                                ICCardReader.Sector = ICCardOption.cardsector;
                                ICCardReader.ExtendSector = ICCardOption.extendsector;
                                // The card data is returned as a string and sent unchanged; the
                                // client receives an empty string if the port fails to open or the
                                // read throws.
                                CardJson = ICCardReader.QueryUserCard();
                            }
                        }
                        catch (Exception ex)
                        {
                            Global.SaveLog(string.Format("读卡信息错误:{0}", ex.ToString()), false);
                        }
                        finally
                        {
                            session.Send(CardJson);
                            ICCardReader.CloseComm();
                        }
                    }
                    #endregion

                    #region 初始化卡 根据系统密钥
                    if (ReaderCommand == "INITPOSUSERCARD")
                    {
                        string CardJson = string.Empty;
                        ReaderServiceHelper.ReaderOption ICCardOption = JsonHelper.ToObject<ReaderServiceHelper.ReaderOption>(commData.Context.ToString());
                        // The card data to write is taken from Parameter as text and handed to the
                        // reader unparsed.
                        string InitCard = commData.Parameter.ToString();
                        int res = ICCardReader.OpenComm(ICCardOption.port, ICCardOption.buad);
                        try
                        {
                            if (res == 0)
                            {
                                ICCardReader.WaitTime = ICCardOption.waittime;
                                ICCardReader.SystemKey = ICCardOption.systemkey;
                                ICCardReader.Sector = ICCardOption.cardsector;
                                ICCardReader.ExtendSector = ICCardOption.extendsector;
                                CardJson = ICCardReader.InitPosUserCard(InitCard);
                            }
                        }
                        catch (Exception ex)
                        {
                            Global.SaveLog(string.Format("初始化卡错误:{0}", ex.ToString()), false);
                        }
                        finally
                        {
                            session.Send(CardJson);
                            ICCardReader.CloseComm();
                        }
                    }
                    #endregion

                    #region 卡片充值 卡片付款 根据系统密钥
                    if (ReaderCommand == "SAVEPOSUSERCARD")
                    {
                        string CardJson = string.Empty;
                        ReaderServiceHelper.ReaderOption ICCardOption = JsonHelper.ToObject<ReaderServiceHelper.ReaderOption>(commData.Context.ToString());
                        // The charge or payment data is passed on as text; the reply is whatever
                        // string SavePosUserCard returns, or an empty string on failure.
                        string ChargeData = commData.Parameter.ToString();
                        int res = ICCardReader.OpenComm(ICCardOption.port, ICCardOption.buad);
                        try
                        {
                            if (res == 0)
                            {
                                ICCardReader.WaitTime = ICCardOption.waittime;
                                ICCardReader.SystemKey = ICCardOption.systemkey;
                                ICCardReader.Sector = ICCardOption.cardsector;
                                ICCardReader.ExtendSector = ICCardOption.extendsector;
                                CardJson = ICCardReader.SavePosUserCard(ChargeData);
                            }
                        }
                        catch (Exception ex)
                        {
                            Global.SaveLog(string.Format("卡片充值错误:{0}", ex.ToString()), false);
                        }
                        finally
                        {
                            session.Send(CardJson);
                            ICCardReader.CloseComm();
                        }
                    }
                    #endregion

                    #region 卡片回收 根据系统密钥
                    if (ReaderCommand == "RESETPOSUSERCARD")
                    {
                        // The default -1 is sent when the port fails to open or the reset throws,
                        // so it can be told apart from the reader's own 0 success code.
                        int ResetRes = -1;
                        ReaderServiceHelper.ReaderOption ICCardOption = JsonHelper.ToObject<ReaderServiceHelper.ReaderOption>(commData.Context.ToString());

                        UInt32 CardSerial = 0;
                        // The card serial must be a plain unsigned decimal: "12345" gives 12345,
                        // while "abc" or "-1" makes TryParse fail and leaves the serial at 0.
                        if (!UInt32.TryParse(commData.Parameter.ToString(), out CardSerial))
                        {
                            CardSerial = 0;
                        }

                        int res = ICCardReader.OpenComm(ICCardOption.port, ICCardOption.buad);
                        try
                        {
                            if (res == 0)
                            {
                                ICCardReader.WaitTime = ICCardOption.waittime;
                                ICCardReader.SystemKey = ICCardOption.systemkey;
                                ICCardReader.Sector = ICCardOption.cardsector;
                                ICCardReader.ExtendSector = ICCardOption.extendsector;
                                ResetRes = ICCardReader.ResetPosUserCard(CardSerial);
                            }
                        }
                        catch (Exception ex)
                        {
                            Global.SaveLog(string.Format("卡片回收错误:{0}", ex.ToString()), false);
                        }
                        finally
                        {
                            session.Send(ResetRes.ToString());
                            ICCardReader.CloseComm();
                        }
                    }
                    #endregion

                    #region  修改卡片
                    if (ReaderCommand == "CHANGPOSUSERCARD")
                    {
                        int EditRes = -1;
                        ReaderServiceHelper.ReaderOption ICCardOption = JsonHelper.ToObject<ReaderServiceHelper.ReaderOption>(commData.Context.ToString());

                        // The edit data stays as text; the numeric result of ChangPosUserCard is
                        // sent back, with -1 meaning it never ran or threw.
                        string EditCard = commData.Parameter.ToString();
                        int res = ICCardReader.OpenComm(ICCardOption.port, ICCardOption.buad);
                        try
                        {
                            if (res == 0)
                            {
                                ICCardReader.WaitTime = ICCardOption.waittime;
                                ICCardReader.SystemKey = ICCardOption.systemkey;
                                ICCardReader.Sector = ICCardOption.cardsector;
                                ICCardReader.ExtendSector = ICCardOption.extendsector;
                                EditRes = ICCardReader.ChangPosUserCard(EditCard);
                            }
                        }
                        catch (Exception ex)
                        {
                            Global.SaveLog(string.Format("卡片修改错误:{0}", ex.ToString()), false);
                        }
                        finally
                        {
                            session.Send(EditRes.ToString());
                            ICCardReader.CloseComm();
                        }
                    }
                    #endregion

                    #region BCC修复
                    if (ReaderCommand == "REPAIRUSERCARDBCC")
                    {
                        int BCCRes = -1;
                        ReaderServiceHelper.ReaderOption ICCardOption = JsonHelper.ToObject<ReaderServiceHelper.ReaderOption>(commData.Context.ToString());

                        // BCC repair needs only the Context settings; any Parameter is ignored.
                        int res = ICCardReader.OpenComm(ICCardOption.port, ICCardOption.buad);
                        try
                        {
                            if (res == 0)
                            {
                                ICCardReader.WaitTime = ICCardOption.waittime;
                                ICCardReader.SystemKey = ICCardOption.systemkey;
                                ICCardReader.Sector = ICCardOption.cardsector;
                                ICCardReader.ExtendSector = ICCardOption.extendsector;
                                BCCRes = ICCardReader.RepairUserCardBCC();
                            }
                        }
                        catch (Exception ex)
                        {
                            Global.SaveLog(string.Format("BCC修复错误:{0}", ex.ToString()), false);
                        }
                        finally
                        {
                            session.Send(BCCRes.ToString());
                            ICCardReader.CloseComm();
                        }
                    }
                    #endregion

                    #region 获取打印机
                    if (ReaderCommand == "GETPRINTER")
                    {
                        string PrinterJson = string.Empty;
                        try
                        {
                            // Printer listing needs no port, so it sits outside the open/close
                            // pattern. On an exception the reply is an empty string.
                            PrinterJson = JsonHelper.ToJson(ICCardReader.GetInstalledPrinters());
                        }
                        catch (Exception ex)
                        {
                            Global.SaveLog(string.Format("获取打印机错误:{0}", ex.ToString()), false);
                        }
                        finally
                        {
                            session.Send(PrinterJson);
                        }
                    }
                    #endregion

                    #region 打印卡片 货架模板
                    if (ReaderCommand == "PRINTCARD")
                    {
                        // Sent as -1 when Context is empty, when parsing fails or when printing
                        // throws.
                        int PrinterRes = -1;
                        try
                        {
                            // Context is read as a JSON object with optional PrinterName, PageData
                            // and IsPortrait fields.
                            string PrinterOption = commData.Context.ToString();
                            if (!string.IsNullOrEmpty(PrinterOption))
                            {
                                JObject Option = JsonHelper.ToJObject(PrinterOption);
                                string PrinterName = string.Empty;
                                // Each missing or empty field keeps its default: an empty name,
                                // empty page data and 0 for IsPortrait.
                                if (!JsonHelper.IsEmpty(Option["PrinterName"]))
                                {
                                    PrinterName = Option["PrinterName"].ToString();
                                }
                                string PageData = string.Empty;
                                if (!JsonHelper.IsEmpty(Option["PageData"]))
                                {
                                    PageData = Option["PageData"].ToString();
                                }
                                int Portrait = 0;
                                if (!JsonHelper.IsEmpty(Option["IsPortrait"]))
                                {
                                    Portrait = Option["IsPortrait"].ToInt();
                                }
                                // The same card reader object handles printing, but no port is
                                // opened or closed for it.
                                PrinterRes = ICCardReader.PrintCard(PrinterName, PageData, Portrait);
                            }
                        }
                        catch (Exception ex)
                        {
                            Global.SaveLog(string.Format("卡片打印错误:{0}", ex.ToString()), false);
                        }
                        finally
                        {
                            session.Send(PrinterRes.ToString());
                        }
                    }
                    #endregion

                    #region 打印卡片 标准模板
                    if (ReaderCommand == "PRINTCARDEX")
                    {
                        int PrinterRes = -1;
                        try
                        {
                            // Context is mapped onto PrintEntity, so any Style missing from the
                            // JSON keeps its default of 1.
                            EllalixCardHelper.PrintEntity PrinterOption = JsonHelper.ToObject<EllalixCardHelper.PrintEntity>(commData.Context.ToString());
                            PrinterRes = ICCardReader.PrintCard(PrinterOption);
                        }
                        catch (Exception ex)
                        {
                            Global.SaveLog(string.Format("卡片打印错误:{0}", ex.ToString()), false);
                        }
                        finally
                        {
                            session.Send(PrinterRes.ToString());
                        }
                    }
                    #endregion


                    #region 读取身份证 第二代
                    if (ReaderCommand == "READIDCARD")
                    {
                        string IDContent = string.Empty;
                        string InputStyle = string.Empty;
                        try
                        {
                            // ToString on a missing Parameter can throw; the catch turns that case
                            // into an empty style.
                            InputStyle = commData.Parameter.ToString();
                        }
                        catch
                        {
                            InputStyle = string.Empty;
                        }
                        try
                        {
                            // The reader style is changed only when a value is given. Since
                            // IDCardReader is shared, an empty input reuses the style set by an
                            // earlier request.
                            if (!string.IsNullOrEmpty(InputStyle))
                            {
                                IDCardReader.ReaderStyle = InputStyle;
                            }
                            IDCardHelper.IDCardContext IDCard = IDCardReader.ReadIDCard(InputStyle);
                            // The ID card result is serialised to JSON and sent; the reply stays
                            // an empty string if reading throws.
                            IDContent = JsonHelper.ToJson(IDCard);
                        }
                        catch (Exception ex)
                        {
                            Global.SaveLog(string.Format("读身份证错误:{0}", ex.ToString()), false);
                        }
                        finally
                        {
                            session.Send(IDContent);
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try blocks, such as malformed JSON or a
                // missing Command. Only the exception message is logged, and no reply is sent.
                Global.SaveLog(string.Format("{0}[{1}] Exception:{2}!", session.Host, session.RemoteEndPoint.Address, ex.Message), false);
            }
        }

        /// <summary>
        /// 连接到当前服务端
        /// </summary>
        /// <param name="session"></param>
        private void Server_NewSessionConnected(WebSocketSession session)
        {
            // The connection is logged before the origin check, so rejected sessions still show as
            // connected in the log.
            Global.SaveLog(string.Format("{0}[{1}] Connected!", session.Host, session.RemoteEndPoint.Address), false);
            // 浏览器页面只能来自AllowOrigins设置中的来源(逗号分隔); 不带Origin的是本机程序
            if (!string.IsNullOrEmpty(session.Origin) && !Array.Exists(ConfigHelper.GetValue("AllowOrigins").Split(','), Origin => Origin.Trim().Equals(session.Origin, StringComparison.OrdinalIgnoreCase)))
            {
                // Example: with AllowOrigins "A, B", an Origin of "b" passes because entries are
                // trimmed and compared ignoring case, while "C" is closed here.
                session.Close();
            }
        }
        #endregion



    }
}
