using System.Runtime.InteropServices;
using System.Text;

namespace Ellalix.ReaderService
{
    /// <summary>
    /// P/Invoke declarations for the ICR reader library, as ICRRepository calls them. Every call
    /// answers 1 on success. The text getters fill the caller's StringBuilder with at most the
    /// given number of bytes, ANSI text ending in NUL.
    /// </summary>
    public class ICRInterface
    {
        /// <summary>
        /// 初始化读卡器
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int InitCommExt();

        /// <summary>
        /// 关闭读卡器
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int CloseComm();

        /// <summary>
        /// 卡认证
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int Authenticate();

        /// <summary>
        /// 读取卡片内容
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int Read_Content(int Active);

        /// <summary>
        /// 生成照片
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int GetBmpPhotoExt();

        /// <summary>
        /// 获取姓名
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int getName(StringBuilder data, int cbData);

        /// <summary>
        /// 获取民族
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int getNation(StringBuilder data, int cbData);

        /// <summary>
        /// 获取出生日期
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int getBirthdate(StringBuilder data, int cbData);

        /// <summary>
        /// 获取住址
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int getAddress(StringBuilder data, int cbData);

        /// <summary>
        /// 获取身份证号
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int getIDNum(StringBuilder data, int cbData);

        /// <summary>
        /// 获取签发机关
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int getIssue(StringBuilder data, int cbData);

        /// <summary>
        /// 获取有效期起始日
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int getEffectedDate(StringBuilder data, int cbData);

        /// <summary>
        /// 获取有效期失效日
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int getExpiredDate(StringBuilder data, int cbData);

        /// <summary>
        /// 获取性别
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int getSex(StringBuilder data, int cbData);

        /// <summary>
        /// 获取照片的Base64内容
        /// </summary>
        [DllImport(@"\LIB\ICR\ICRReader.dll", CharSet = CharSet.Ansi)]
        public static extern int getBMPPhotoBase64(StringBuilder data, int cbData);
    }
}
