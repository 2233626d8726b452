/*
 * Drives a card reader and a card printer. The reader half keeps the device handle from OpenComm,
 * which stays IntPtr.Zero until a port opens. Each card call passes that handle, the key, the two
 * sector numbers and WaitTime to ReaderHelper. Card data moves in and out as JSON through
 * JsonHelper and EllalixCardHelper.CardEntity. Dates cross the device boundary as yyyymmdd
 * integers. The printer half lists installed printers and draws one page through PrintDocument,
 * either from a Base64 image or from a PrintEntity badge layout, with ToBitmap decoding the image
 * bytes.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.IO;

namespace Ellalix.ReaderService
{
    /// <summary>
    /// Wraps ReaderHelper with one device handle per instance; every card call passes the key,
    /// sectors and wait time held here, and each logs its result with the key and the card
    /// password masked as "******".
    /// </summary>
    public class EllalixCardReader
    {
        #region 设置参数
        /// <summary>
        /// Set only by OpenComm and read by CloseComm, BeepComm, OpenCard and every card operation,
        /// so all of them act on whichever port was opened last.
        /// </summary>
        private IntPtr CardDevice { get; set; } = IntPtr.Zero;

        /// <summary>
        /// Passed as the last argument to OpenCard and to each card operation; 3000 unless the
        /// caller changes it.
        /// </summary>
        public int WaitTime { get; set; } = 3000;

        /// <summary>
        /// Sent to the device as its ASCII bytes. InitPosUserCard, ChangPosUserCard and
        /// RepairUserCardBCC return -26 before touching the device when it is empty or shorter than
        /// 6 characters; the other card calls send it unchecked.
        /// </summary>
        public string SystemKey { get; set; } = "<SYSTEM_KEY>";

        /// <summary>
        /// Primary sector number passed to every card operation and written into each card log
        /// line.
        /// </summary>
        public int Sector { get; set; } = 2;

        /// <summary>
        /// Second sector number, passed alongside Sector to every card operation.
        /// </summary>
        public int ExtendSector { get; set; } = 10;

        /// <summary>
        /// Passed only to InitPosUserCard and ResetPosUserCard; it is 0 unless set.
        /// </summary>
        public int LockExtend { get; set; }
        #endregion

        #region 读卡器
        /// <summary>
        /// Returns -1 when ReaderHelper hands back IntPtr.Zero and 0 for any other handle. The
        /// handle is stored and logged either way, so a failed open leaves CardDevice at zero.
        /// </summary>
        public int OpenComm(int CommPort, int Baud)
        {
            CardDevice = ReaderHelper.OpenComm(CommPort, Baud);

            Global.SaveLog(string.Format("[ReaderHelper.OpenComm]设备:{0} 端口{1} 波特率:{2}", CardDevice, CommPort, Baud), false);

            return CardDevice == IntPtr.Zero ? (-1) : 0;
        }

        /// <summary>
        /// Returns ReaderHelper's code unchanged and leaves CardDevice holding the same value
        /// afterwards.
        /// </summary>
        public int CloseComm()
        {
            int Ret = ReaderHelper.CloseComm(CardDevice);

            Global.SaveLog(string.Format("[ReaderHelper.CloseComm]设备:{0} 结果:{1}", CardDevice, Ret), false);

            return Ret;
        }

        /// <summary>
        /// MSecond is passed straight through as the beep length, and the device's code is
        /// returned.
        /// </summary>
        public int BeepComm(int MSecond)
        {
            int Ret = ReaderHelper.BeepComm(CardDevice, MSecond);

            Global.SaveLog(string.Format("[ReaderHelper.BeepComm]设备:{0} 时长{1} 结果:{2}", CardDevice, MSecond, Ret), false);

            return Ret;
        }

        /// <summary>
        /// Waits using WaitTime and returns whatever number ReaderHelper reports; no result is
        /// treated as a failure here, so the caller decides what an empty read looks like.
        /// </summary>
        public uint OpenCard()
        {
            uint CardNo = ReaderHelper.OpenCard(CardDevice, WaitTime);

            Global.SaveLog(string.Format("[ReaderHelper.OpenCard]设备:{0} 卡号:{1}", CardDevice, CardNo), false);

            return CardNo;
        }

        /// <summary>
        /// Returns JsonHelper.ToJson of a CardEntity, or of null when ReaderHelper returns non-zero
        /// or anything throws, because CardInfo is only created on a 0 result.
        /// </summary>
        public string QueryUserCard()
        {
            EllalixCardHelper.CardEntity CardInfo = null;
            try
            {
                int pstCardType = -1;
                int pstUserSerial = 0;
                uint pstCardSerial = 0;
                int pstBalance = 0;
                uint pstLastTime = 0;
                uint pstExpireTime = 0;
                int pstUseCount = 0;
                int pstDeUseCount = 0;
                int pstUserType = -1;

                int pstMaxUse = 0;
                int pstMaxCount = 0;
                // Buffers the device fills in. The 10 bytes hold the user card number, matching
                // the 10-character limit that InitPosUserCard and ChangPosUserCard enforce. The 3
                // bytes hold the password, which becomes six hex digits below, matching the
                // 6-character password limit.
                byte[] pstUserCardNo = new byte[10];
                byte[] pstPwd = new byte[3];

                int iRet = ReaderHelper.QueryUserCard(CardDevice, Encoding.ASCII.GetBytes(SystemKey), Sector, ExtendSector, ref pstCardType, ref pstUserSerial, pstUserCardNo, pstPwd, ref pstMaxUse, ref pstMaxCount, ref pstUserType, ref pstCardSerial, ref pstBalance, ref pstLastTime, ref pstExpireTime, ref pstUseCount, ref pstDeUseCount, WaitTime);

                Global.SaveLog(string.Format("[ReaderHelper.QueryUserCard]设备:{0} Key:{1} Sec:{2} 结果:{3}", CardDevice, "******", Sector, iRet), false);

                if (iRet == 0)
                {
                    CardInfo = new EllalixCardHelper.CardEntity();
                    CardInfo.CardSerial = pstCardSerial;
                    CardInfo.CardType = pstCardType;

                    CardInfo.UserSerial = pstUserSerial;
                    CardInfo.UserType = pstUserType;

                    CardInfo.Balance = pstBalance;
                    CardInfo.UseCount = pstUseCount;
                    CardInfo.DerateCount = pstDeUseCount;
                    CardInfo.MaxUse = pstMaxUse;
                    CardInfo.MaxCount = pstMaxCount;

                    // All 10 bytes are decoded, so a shorter number keeps any trailing bytes the
                    // device left in the buffer, zero bytes included, as characters in the string.
                    CardInfo.UserCardNo = Encoding.ASCII.GetString(pstUserCardNo);
                    // Each password byte becomes two uppercase hex digits, e.g. bytes 0x12, 0xAB,
                    // 0x05 give "12AB05".
                    CardInfo.Password = string.Format("{0:X2}{1:X2}{2:X2}", pstPwd[0], pstPwd[1], pstPwd[2]);

                    try
                    {
                        // Splits a yyyymmdd integer: 20991231 / 10000 = 2099, 20991231 % 10000 /
                        // 100 = 12, 20991231 % 100 = 31. A value such as 0 makes the DateTime
                        // constructor throw, and the empty catch leaves LastUseTime unset while
                        // the rest of the card is still returned.
                        int _Year = (int)pstLastTime / 10000;
                        int _Month = ((int)pstLastTime % 10000) / 100;
                        int _Day = (int)pstLastTime % 100;
                        CardInfo.LastUseTime = new DateTime(_Year, _Month, _Day);
                    }
                    catch { }

                    // Same yyyymmdd split for the expiry date; a value DateTime rejects leaves
                    // ExpireTime unset without failing the read.
                    try
                    {
                        int _Year = (int)pstExpireTime / 10000;
                        int _Month = ((int)pstExpireTime % 10000) / 100;
                        int _Day = (int)pstExpireTime % 100;
                        CardInfo.ExpireTime = new DateTime(_Year, _Month, _Day);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                Global.SaveLog(string.Format("[ReaderHelper.QueryUserCard]设备:{0} Key:{1} Sec:{2} Error:{3}", CardDevice, "******", Sector, ex.Message), false);
            }

            return JsonHelper.ToJson(CardInfo);
        }

        /// <summary>
        /// Validates the card data from JSON, writes a new user card and returns JSON of { Code,
        /// Data }. When Code is 0, Data.CardSerial holds the serial the device assigned. Null or
        /// empty input is returned as is, with no Code wrapper.
        /// </summary>
        public string InitPosUserCard(string _CardInfo)
        {
            if (string.IsNullOrEmpty(_CardInfo))
            {
                return _CardInfo;
            }

            int iRet = -1;

            // Logs the raw input before parsing, with the password value masked.
            Global.SaveLog(string.Format("[ReaderHelper.InitPosUserCard]设备:{0} Key:{1} Sec:{2} InitData:{3}", CardDevice, "******", Sector, MaskPassword(_CardInfo)), false);

            // Parsing sits outside the try, so an exception thrown by JsonHelper here is not
            // turned into -1000.
            EllalixCardHelper.CardEntity InitData = JsonHelper.ToObject<EllalixCardHelper.CardEntity>(_CardInfo);

            try
            {
                // A missing expiry becomes 2099-12-31, which the encoding below turns into
                // 20991231. It is stored back into InitData, so the returned Data shows it.
                if (!InitData.ExpireTime.HasValue)
                {
                    InitData.ExpireTime = new DateTime(2099, 12, 31);
                }

                int Year = InitData.ExpireTime.Value.Year;
                int Month = InitData.ExpireTime.Value.Month;
                int Day = InitData.ExpireTime.Value.Day;
                // Inverse of the split in QueryUserCard: 2099 * 10000 + 12 * 100 + 31 = 20991231.
                int ExpireTime = Year * 10000 + Month * 100 + Day;

                // The checks run in sequence and a later failure overwrites an earlier one. A
                // short key together with a bad card number therefore returns -5, not -26.
                iRet = 0;

                if (string.IsNullOrEmpty(SystemKey) || SystemKey.Length < 6)
                {
                    iRet = -26;
                }

                // The card number must be 1 to 10 characters, fitting the 10-byte field
                // QueryUserCard reads back.
                if (string.IsNullOrEmpty(InitData.UserCardNo) || InitData.UserCardNo.Length > 10)
                {
                    iRet = -5;
                }

                // The password must be 1 to 6 characters; QueryUserCard returns it as six hex
                // digits built from three bytes.
                if (string.IsNullOrEmpty(InitData.Password) || InitData.Password.Length > 6)
                {
                    iRet = -5;
                }

                if (iRet == 0)
                {
                    // Logs the data again after the expiry default has been applied, still with
                    // the password masked.
                    Global.SaveLog(string.Format("[ReaderHelper.InitPosUserCard]设备:{0} Key:{1} Sec:{2} InitData:{3}", CardDevice, "******", Sector, MaskPassword(JsonHelper.ToJson(InitData))), false);

                    uint UserCardSerial = 0;

                    // UserCardSerial is copied into Data only on a 0 result; any other code
                    // returns Data.CardSerial as the caller sent it.
                    iRet = ReaderHelper.InitPosUserCard(CardDevice, Encoding.ASCII.GetBytes(SystemKey), Sector, ExtendSector, LockExtend, InitData.UserType, InitData.UserSerial, Encoding.ASCII.GetBytes(InitData.UserCardNo), Encoding.ASCII.GetBytes(InitData.Password), InitData.MaxUse, InitData.MaxCount, ExpireTime, ref UserCardSerial, WaitTime);

                    if (iRet == 0)
                    {
                        InitData.CardSerial = UserCardSerial;
                    }
                }

                Global.SaveLog(string.Format("[ReaderHelper.InitPosUserCard]设备:{0} Key:{1} Sec:{2} 结果:{3}", CardDevice, "******", Sector, iRet), false);
            }
            catch (Exception ex)
            {
                // A null InitData from parsing fails at the ExpireTime check above and lands here
                // too. Every exception becomes -1000, with InitData returned as it stood.
                iRet = -1000;
                Global.SaveLog(string.Format("[ReaderHelper.InitPosUserCard]设备:{0} Key:{1} Sec:{2} Error:{3}", CardDevice, "******", Sector, ex.Message), false);
            }

            return JsonHelper.ToJson(new { Code = iRet, Data = InitData });
        }

        /// <summary>
        /// Card data JSON for the log, with the Password value replaced by "******".
        /// </summary>
        private static string MaskPassword(string CardInfo)
        {
            // Matches "Password" in any letter case, optional spaces around the colon, then either
            // a quoted string (escaped characters allowed) or a bare token ending at a comma,
            // brace or whitespace. Only the value is replaced, e.g. "password": "12AB05" becomes
            // "password": "******".
            return Regex.Replace(CardInfo, @"(""Password""\s*:\s*)(""(?:[^""\\]|\\.)*""|[^,}\s]+)", @"$1""******""", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Sends Balance, cast to int, for the card whose serial is in the JSON, and returns JSON
        /// of { Code, Data }. On a 0 result, Data's Balance and UseCount are replaced by the
        /// device's new values. Data that parses to null or has CardSerial 0 never reaches the
        /// device and returns Code -1.
        /// </summary>
        public string SavePosUserCard(string _CardInfo)
        {
            if (string.IsNullOrEmpty(_CardInfo))
            {
                return _CardInfo;
            }

            int iRet = -1;

            EllalixCardHelper.CardEntity ChargeData = JsonHelper.ToObject<EllalixCardHelper.CardEntity>(_CardInfo);

            try
            {
                if (ChargeData != null && ChargeData.CardSerial > 0)
                {
                    int pstNewBalance = 0;
                    int pstNewUseCount = 0;
                    // The device returns the new use count first and the new balance second, the
                    // reverse of the assignments below.
                    iRet = ReaderHelper.SavePosUserCard(CardDevice, Encoding.ASCII.GetBytes(SystemKey), Sector, ExtendSector, ChargeData.CardSerial, (int)ChargeData.Balance, ref pstNewUseCount, ref pstNewBalance, WaitTime);

                    Global.SaveLog(string.Format("[ReaderHelper.SavePosUserCard]设备:{0} Key:{1} Sec:{2} 结果:{3}", CardDevice, "******", Sector, iRet), false);

                    if (iRet == 0)
                    {
                        ChargeData.Balance = pstNewBalance;
                        ChargeData.UseCount = pstNewUseCount;
                    }
                }
            }
            catch (Exception ex)
            {
                iRet = -1000;
                Global.SaveLog(string.Format("[ReaderHelper.SavePosUserCard]设备:{0} Key:{1} Sec:{2} Error:{3}", CardDevice, "******", Sector, ex.Message), false);
            }

            return JsonHelper.ToJson(new { Code = iRet, Data = ChargeData });
        }

        /// <summary>
        /// Resets the card with the given serial, also passing LockExtend, and returns the device
        /// code or -1000 on an exception. The log line shows the serial after the sector, as
        /// Sec:sector-serial.
        /// </summary>
        public int ResetPosUserCard(uint CardSerial)
        {
            int iRet = -1;

            try
            {
                iRet = ReaderHelper.ResetPosUserCard(CardDevice, Encoding.ASCII.GetBytes(SystemKey), Sector, ExtendSector, LockExtend, CardSerial, WaitTime);

                Global.SaveLog(string.Format("[ReaderHelper.ResetPosUserCard]设备:{0} Key:{1} Sec:{2}-{4} 结果:{3}", CardDevice, "******", Sector, iRet, CardSerial), false);
            }
            catch (Exception ex)
            {
                iRet = -1000;
                Global.SaveLog(string.Format("[ReaderHelper.ResetPosUserCard]设备:{0} Key:{1} Sec:{2} Error:{3}", CardDevice, "******", Sector, ex.Message), false);
            }

            return iRet;
        }

        /// <summary>
        /// Rewrites the user fields of the card named by CardSerial in the JSON. It applies the
        /// same expiry default, key check and length checks as InitPosUserCard. It does not pass
        /// UserSerial or LockExtend, and it returns only the code: -1 for null or empty input.
        /// </summary>
        public int ChangPosUserCard(string _CardInfo)
        {
            if (string.IsNullOrEmpty(_CardInfo))
            {
                return -1;
            }

            int iRet = -1;

            // As in InitPosUserCard, parsing is outside the try; a null result fails at ExpireTime
            // and becomes -1000.
            EllalixCardHelper.CardEntity EditData = JsonHelper.ToObject<EllalixCardHelper.CardEntity>(_CardInfo);

            try
            {
                if (!EditData.ExpireTime.HasValue)
                {
                    EditData.ExpireTime = new DateTime(2099, 12, 31);
                }

                int Year = EditData.ExpireTime.Value.Year;
                int Month = EditData.ExpireTime.Value.Month;
                int Day = EditData.ExpireTime.Value.Day;
                int ExpireTime = Year * 10000 + Month * 100 + Day;

                iRet = 0;

                if (string.IsNullOrEmpty(SystemKey) || SystemKey.Length < 6)
                {
                    iRet = -26;
                }

                if (string.IsNullOrEmpty(EditData.UserCardNo) || EditData.UserCardNo.Length > 10)
                {
                    iRet = -5;
                }

                if (string.IsNullOrEmpty(EditData.Password) || EditData.Password.Length > 6)
                {
                    iRet = -5;
                }

                if (iRet == 0)
                {
                    iRet = ReaderHelper.ChangPosUserCard(CardDevice, Encoding.ASCII.GetBytes(SystemKey), Sector, ExtendSector, EditData.CardSerial, EditData.UserType, Encoding.ASCII.GetBytes(EditData.UserCardNo), Encoding.ASCII.GetBytes(EditData.Password), EditData.MaxUse, EditData.MaxCount, ExpireTime, WaitTime);
                }

                Global.SaveLog(string.Format("[ReaderHelper.ChangPosUserCard]设备:{0} Key:{1} Sec:{2} 结果:{3}", CardDevice, "******", Sector, iRet), false);
            }
            catch (Exception ex)
            {
                iRet = -1000;
                Global.SaveLog(string.Format("[ReaderHelper.ChangPosUserCard]设备:{0} Key:{1} Sec:{2} Error:{3}", CardDevice, "******", Sector, ex.Message), false);
            }

            return iRet;
        }

        /// <summary>
        /// The key length is the only check before the device call. The result is ReaderHelper's
        /// code, -26 for a bad key, or -1000 on an exception.
        /// </summary>
        public int RepairUserCardBCC()
        {
            int iRet = -1;

            try
            {
                iRet = 0;

                if (string.IsNullOrEmpty(SystemKey) || SystemKey.Length < 6)
                {
                    iRet = -26;
                }

                if (iRet == 0)
                {
                    iRet = ReaderHelper.RepairUserCardBCC(CardDevice, Encoding.ASCII.GetBytes(SystemKey), Sector, ExtendSector, WaitTime);
                }

                Global.SaveLog(string.Format("[ReaderHelper.RepairUserCardBCC]设备:{0} Key:{1} Sec:{2} 结果:{3}", CardDevice, "******", Sector, iRet), false);
            }
            catch (Exception ex)
            {
                iRet = -1000;
                Global.SaveLog(string.Format("[ReaderHelper.RepairUserCardBCC]设备:{0} Key:{1} Sec:{2} Error:{3}", CardDevice, "******", Sector, ex.Message), false);
            }

            return iRet;
        }
        #endregion

        #region 打印机
        /// <summary>
        /// One installed printer. Id is its position in InstalledPrinters, counting from 0.
        /// </summary>
        public class PrinterContext
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public bool IsDefault { get; set; }
        }
        /// <summary>
        /// A single PrinterSettings object is reused. Setting PrinterName to each name makes
        /// IsDefaultPrinter report whether that printer is the system default.
        /// </summary>
        public IEnumerable<PrinterContext> GetInstalledPrinters()
        {
            List<PrinterContext> Printers = new List<PrinterContext>();
            int Id = 0;
            PrinterSettings Settings = new PrinterSettings();
            foreach (string Name in PrinterSettings.InstalledPrinters)
            {
                Settings.PrinterName = Name;
                PrinterContext Printer = new PrinterContext()
                {
                    Id = Id,
                    Name = Name,
                    IsDefault = Settings.IsDefaultPrinter,
                };
                Printers.Add(Printer);
                Id++;
            }
            Settings = null;

            return Printers;
        }

        /// <summary>
        /// 打印卡片
        /// PageData= 字符流
        /// PrintType= 0右侧出卡 1左侧出卡
        /// </summary>
        /// <param name="PageData">字符流(BASE64)</param>
        /// <param name="PrintType">1左侧出卡</param>
        /// <returns></returns>
        public int PrintCard(string PrinterName, string PageData, int PrintType)
        {
            // Starts at -1; only a printed page sets 1, so an empty or unreadable image returns -1.
            int nRet = -1;
            try
            {
                // Invalid Base64 throws FormatException out of this method, because the outer
                // catch only rethrows. Bytes that decode but are not an image make ToBitmap return
                // null, so nothing prints and -1 is returned.
                if (!string.IsNullOrEmpty(PageData))
                {
                    // BASE64转图片
                    byte[] ImageBuffer = Convert.FromBase64String(PageData);
                    if (ImageBuffer != null && ImageBuffer.Length > 0)
                    {
                        Bitmap PrintBmp = ToBitmap(ImageBuffer);
                        if (PrintBmp != null)
                        {
                            PrintDocument PrintDoc = new PrintDocument();
                            // StandardPrintController sends the job without the progress dialog
                            // that PrintDocument shows by default.
                            PrintDoc.PrintController = new StandardPrintController();
                            // With an empty name, the system default printer is used.
                            if (!string.IsNullOrEmpty(PrinterName))
                            {
                                PrintDoc.PrinterSettings.PrinterName = PrinterName;
                            }
                            PrintDoc.PrinterSettings.PrintToFile = false;

                            PrintDoc.BeginPrint += new PrintEventHandler((o, e) =>
                            {
                            });
                            PrintDoc.EndPrint += new PrintEventHandler((o, e) =>
                            {
                                // The bitmap is freed in EndPrint, not after Print(), because
                                // the page handler draws it until printing ends.
                                if (PrintBmp != null)
                                {
                                    PrintBmp.Dispose();
                                    PrintBmp = null;
                                }
                            });
                            // Runs inside Print(), so nRet is already 1 when Print() returns.
                            // HasMorePages is never set, so this handler runs once.
                            PrintDoc.PrintPage += new PrintPageEventHandler((o, e) =>
                            {
                                try
                                {
                                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                                    e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                                    e.Graphics.CompositingQuality = CompositingQuality.HighQuality;

                                    // The image is stretched from the page origin to 321 by 204
                                    // page units, whatever its own size or aspect.
                                    Rectangle PrintArea = new Rectangle(0, 0, 321, 204);
                                    // PrintType 0 rotates the bitmap in place by 270 degrees,
                                    // swapping its width and height before the stretch. Any other
                                    // value prints it as decoded.
                                    if (PrintType == 0)
                                    {
                                        PrintBmp.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                    }
                                    e.Graphics.DrawImage(PrintBmp, PrintArea);
                                    nRet = 1;
                                }
                                catch
                                {
                                    throw;
                                }
                            });
                            PrintDoc.Print();
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            return nRet;
        }

        /// <summary>
        /// Lays out one badge page by PrintData.Style. Style 0 is a landscape card with photo,
        /// name, company, duty, post and code. Style 1 is portrait, with a centred photo, a title
        /// and labelled lines. Styles 2 to 5 draw a vertical title and the code; 6 draws only the
        /// code. Any other Style draws nothing but still returns 1, and a null PrintData returns
        /// -1.
        /// </summary>
        public int PrintCard(EllalixCardHelper.PrintEntity PrintData)
        {
            int nRet = -1;
            try
            {
                if (PrintData != null)
                {
                    Bitmap HeadImage = null;
                    // Head64 is optional. Invalid Base64 throws out of the method, while bytes
                    // that are not an image leave HeadImage null and the photo is skipped.
                    byte[] PhotoBytes = string.IsNullOrEmpty(PrintData.Head64) ? null : Convert.FromBase64String(PrintData.Head64);
                    if (PhotoBytes != null && PhotoBytes.Length > 0)
                    {
                        HeadImage = ToBitmap(PhotoBytes);
                    }

                    PrintDocument PrintDoc = new PrintDocument();
                    PrintDoc.PrintController = new StandardPrintController();
                    if (!string.IsNullOrEmpty(PrintData.PrinterName))
                    {
                        PrintDoc.PrinterSettings.PrinterName = PrintData.PrinterName;
                    }
                    PrintDoc.PrinterSettings.PrintToFile = false;
                    // Landscape is set both on the default page settings and again for each page
                    // in QueryPageSettings, true only for Style 0.
                    PrintDoc.DefaultPageSettings.Landscape = (PrintData.Style == 0);

                    PrintDoc.BeginPrint += new PrintEventHandler((o, e) =>
                    {
                    });
                    PrintDoc.EndPrint += new PrintEventHandler((o, e) =>
                    {
                        if (HeadImage != null)
                        {
                            HeadImage.Dispose();
                            HeadImage = null;
                        }
                    });
                    PrintDoc.QueryPageSettings += new QueryPageSettingsEventHandler((o, e) =>
                    {
                        e.PageSettings.Landscape = (PrintData.Style == 0);
                    });
                    PrintDoc.PrintPage += new PrintPageEventHandler((o, e) =>
                    {
                        try
                        {
                            // Changes PrintData itself. The name is trimmed, and a name of one or
                            // two characters gets spaces between its characters, e.g. "AB" becomes
                            // " A B", then "A B" after Trim.
                            if (!string.IsNullOrEmpty(PrintData.Name))
                            {
                                PrintData.Name = PrintData.Name.Trim();
                                if (PrintData.Name.Length <= 2)
                                {
                                    PrintData.Name = Regex.Replace(PrintData.Name, @"(\S)", " $0").Trim();
                                }
                            }
                            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            e.Graphics.CompositingQuality = CompositingQuality.HighQuality;

                            Rectangle PageArea;

                            switch (PrintData.Style)
                            {
                                case 0:
                                    // Fixed positions for the 321 by 204 landscape layout; the
                                    // photo fills an 88 by 128 box at the left.
                                    PageArea = new Rectangle(0, 0, 321, 204);
                                    if (HeadImage != null)
                                    {
                                        e.Graphics.DrawImage(HeadImage, new Rectangle(12, 72, 88, 128));
                                    }
                                    if (!string.IsNullOrEmpty(PrintData.PostName))
                                    {
                                        // Each '/' becomes a line break so that DrawString prints
                                        // each part on its own line; like the name, this change
                                        // stays in the caller's PrintData.
                                        PrintData.PostName = PrintData.PostName.Replace("/", "\r\n");
                                    }
                                    e.Graphics.DrawString(string.Format("{0}", PrintData.Name), new Font("黑体", 20, FontStyle.Bold), Brushes.Black, new PointF(114, 85));
                                    e.Graphics.DrawString(string.Format("{0}", PrintData.Company), new Font("黑体", 10, FontStyle.Bold), Brushes.Black, new PointF(117, 123));
                                    e.Graphics.DrawString(string.Format("{0}", PrintData.DutyName), new Font("黑体", 10, FontStyle.Bold), Brushes.Black, new PointF(220, 123));
                                    e.Graphics.DrawString(string.Format("{0}", PrintData.PostName), new Font("黑体", 9, FontStyle.Bold), Brushes.Black, new PointF(117, 143));
                                    e.Graphics.DrawString(string.Format("No：{0}", PrintData.Code), new Font("黑体", 10, FontStyle.Bold), Brushes.Black, new PointF(160, 188));
                                    break;
                                case 1:
                                    // PageArea only sizes the layout. Half of 312 is 156, which
                                    // puts the title band at 166 and the text lines at 206, 236,
                                    // 266 and 301. The photo is centred at x = (204 - 100) / 2 =
                                    // 52.
                                    PageArea = new Rectangle(0, 0, 204, 312);
                                    if (HeadImage != null)
                                    {
                                        e.Graphics.DrawImage(HeadImage, new Rectangle((PageArea.Width - 100) / 2, 35, 100, 120));
                                    }
                                    StringFormat StrFormat = new StringFormat();
                                    StrFormat.Alignment = StringAlignment.Center;
                                    StrFormat.LineAlignment = StringAlignment.Center;
                                    e.Graphics.DrawString(string.Format("{0}", PrintData.Title), new Font("黑体", 16, FontStyle.Bold), Brushes.Black, new Rectangle(0, PageArea.Height / 2 + 10, PageArea.Width, 30), StrFormat);
                                    e.Graphics.DrawString(string.Format("单位：{0}", PrintData.Company), new Font("黑体", 10, FontStyle.Bold), Brushes.Black, new PointF(10, PageArea.Height / 2 + 50));
                                    e.Graphics.DrawString(string.Format("姓名：{0}({1})", PrintData.Name, PrintData.Sex), new Font("黑体", 10, FontStyle.Bold), Brushes.Black, new PointF(10, PageArea.Height / 2 + 80));
                                    e.Graphics.DrawString(string.Format("区域：{0}", PrintData.PassArea), new Font("黑体", 10, FontStyle.Bold), Brushes.Black, new PointF(10, PageArea.Height / 2 + 110));
                                    e.Graphics.DrawString(string.Format("No.{0}", PrintData.Code), new Font("宋体", 10, FontStyle.Regular), Brushes.Black, new PointF(15, PageArea.Height / 2 + 145));
                                    break;
                                case 2:
                                case 3:
                                case 4:
                                case 5:
                                    PageArea = new Rectangle(0, 0, 204, 312);
                                    StringFormat VerString = new StringFormat();
                                    VerString.Alignment = StringAlignment.Center;
                                    VerString.LineAlignment = StringAlignment.Center;
                                    // DirectionVertical draws the title as a vertical column
                                    // centred in the box from (10, 45), which is 184 wide and 200
                                    // high.
                                    VerString.FormatFlags = StringFormatFlags.DirectionVertical;
                                    e.Graphics.DrawString(string.Format("{0}", PrintData.Title), new Font("黑体", 24, FontStyle.Bold), Brushes.Black, new Rectangle(10, 45, PageArea.Width - 20, 200), VerString);
                                    e.Graphics.DrawString(string.Format("No.{0}", PrintData.Code), new Font("黑体", 10, FontStyle.Regular), Brushes.Black, new PointF(15, PageArea.Height / 2 + 135));
                                    break;
                                case 6:
                                    PageArea = new Rectangle(0, 0, 204, 312);
                                    e.Graphics.DrawString(string.Format("No.{0}", PrintData.Code), new Font("黑体", 10, FontStyle.Regular), Brushes.Black, new PointF(15, PageArea.Height / 2 + 135));
                                    break;
                            }

                            nRet = 1;
                        }
                        catch
                        {
                            throw;
                        }
                    });
                    PrintDoc.Print();
                }
            }
            catch
            {
                throw;
            }

            return nRet;
        }

        /// <summary>
        /// Returns null when the bytes are not a readable image. The stream is left open, since
        /// the Bitmap reads from it for as long as it lives; it holds only managed memory.
        /// </summary>
        public Bitmap ToBitmap(byte[] Bytes)
        {
            MemoryStream MS = new MemoryStream();
            try
            {
                // A null array throws here and is caught, so null input also returns null.
                MS.Write(Bytes, 0, Bytes.Length);
                return new Bitmap(MS);
            }
            catch (Exception)
            {
            }
            finally
            {
                Bytes = null;
            }

            return null;
        }
        #endregion
    }

}
