using System.Runtime.InteropServices;

namespace Ellalix.ReaderService
{
    /// <summary>
    /// P/Invoke declarations for termb.dll. Every caller treats a return value of 1 as success. The
    /// leading backslash makes the library path relative to the root of the current drive, not to
    /// the service folder. Buffer functions take a ref to element 0 of a byte array: the marshaler
    /// pins the array for the call and passes its address. The library writes into it with no
    /// managed bounds check, so callers must allocate enough room. strLen is passed by reference
    /// and may be changed by the call. No parameter is a string, so CharSet has no effect here.
    /// Entries without an explicit CallingConvention use the DllImport default, which is StdCall on
    /// Windows. Field getters are meaningful only after CVR_InitComm and CVR_Read_Content succeed.
    /// </summary>
    public class CVRInterface
    {
        /// <summary>
        /// 初始化串口,端口为USB或串口端口
        /// </summary>
        /// <param name="Port"></param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Auto)]
        public static extern int CVR_InitComm(int Port);

        /// <summary>
        /// 用户认证
        /// </summary>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Auto)]
        public static extern int CVR_Authenticate();

        /// <summary>
        /// 读取卡片内容
        /// </summary>
        /// <param name="Active">Active=0为卡片存在打开卡片，Active为1时做身份卡片检测</param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Auto)]
        public static extern int CVR_Read_Content(int Active);

        /// <summary>
        /// 关闭串口或USB端口
        /// </summary>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Auto)]
        public static extern int CVR_CloseComm();

        /// <summary>
        /// 获得指纹的BMP图像数据
        /// </summary>
        /// <param name="bmpbuffer">图像缓冲区指针</param>
        /// <param name="strLen">图像缓冲区长度</param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetBMPData(ref byte bmpbuffer, ref int strLen);

        /// <summary>
        /// 获取姓名信息
        /// </summary>
        /// <param name="strTmp">指向姓名信息缓冲区的指针</param>
        /// <param name="strLen">信息缓冲区的长度指针</param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Ansi)]
        public static extern int GetPeopleName(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取民族信息
        /// </summary>
        /// <param name="strTmp">指向民族信息缓冲区的指针</param>
        /// <param name="strLen">信息缓冲区的长度指针</param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Ansi)]
        public static extern int GetPeopleNation(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取出生信息
        /// </summary>
        /// <param name="strTmp">指向出生信息缓冲区的指针</param>
        /// <param name="strLen">信息缓冲区的长度指针</param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPeopleBirthday(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取住址信息
        /// </summary>
        /// <param name="strTmp">指向住址信息缓冲区的指针</param>
        /// <param name="strLen">信息缓冲区的长度指针</param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPeopleAddress(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取公民身份证号码信息
        /// </summary>
        /// <param name="strTmp">指向公民身份证号码信息缓冲区的指针</param>
        /// <param name="strLen">信息缓冲区的长度指针</param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPeopleIDCode(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取签发机关信息
        /// </summary>
        /// <param name="strTmp">指向签发机关信息缓冲区的指针</param>
        /// <param name="strLen">信息缓冲区的长度指针</param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetDepartment(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取有效开始日期信息
        /// </summary>
        /// <param name="strTmp">指向有效开始日期信息缓冲区的指针</param>
        /// <param name="strLen">信息缓冲区的长度指针</param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetStartDate(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取有效截至日期信息
        /// </summary>
        /// <param name="strTmp">指向有效截至日期信息缓冲区的指针</param>
        /// <param name="strLen">信息缓冲区的长度指针</param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetEndDate(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取性别信息
        /// </summary>
        /// <param name="strTmp">指向性别信息缓冲区的指针</param>
        /// <param name="strLen">信息缓冲区的长度指针</param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPeopleSex(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取设备模块
        /// </summary>
        /// <param name="strTmp">指向开卡器安全模块信息缓冲区的指针。因为在不同的设备连接方式下，
        /// 该开卡设备安全模块对应不同的媒介区域，其中串口的设备为COM1，
        /// COM2，USB设备为USB1～USB8</param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int CVR_GetSAMID(ref byte strTmp);

        /// <summary>
        /// 开卡器制造商
        /// </summary>
        /// <param name="strTmp">指向开卡器制造商的指针，设备厂商唯一ID，其身份证息中厂商ID为932004.</param>
        /// <returns></returns>
        [DllImport(@"\LIB\CVR\termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetManuID(ref byte strTmp);
    }
}
