using System;
using System.Runtime.InteropServices;

namespace Ellalix.ReaderService
{
    /// <summary>
    /// 读卡器协议
    /// </summary>
    internal sealed class ReaderHelper
    {
        #region 连接设备与断开相关
        //连接设备

        [DllImport("\\LIB\\RF\\EllalixCardReader.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenComm(int CommPort, int Baud);

        //断开设备

        [DllImport("\\LIB\\RF\\EllalixCardReader.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CloseComm(IntPtr icDevice);

        //控制设备蜂鸣器  
        [DllImport("\\LIB\\RF\\EllalixCardReader.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BeepComm(System.IntPtr icdev, int MSecond);
        #endregion

        #region 读写卡片相关
        #region 打开IC卡 , 获取卡序列号
        /// <summary>
        /// 打开IC卡 , 获取卡序列号
        /// </summary>
        /// <param name="WaitTime">读卡等待（推荐30 秒）</param>
        /// <returns>返回值 非零 >0  成功 时 值等于卡片序列号；  
        /// 1 表示非本公司卡；2 表示有卡但读卡失败；0 表示寻不到卡</returns>
        [DllImport("\\LIB\\RF\\EllalixCardReader.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint OpenCard(IntPtr icdev, int WaitTime);
        #endregion
        #region 读卡 根据系统密钥 共18个参数
        /// <summary>
        /// 读卡 根据系统密钥
        /// </summary>
        /// <param name="icDevice">设备句柄</param>
        /// <param name="SystemKey">系统密钥 字符串型</param>
        /// <param name="MainSector">卡主扇区</param>
        /// <param name="ExtendSector">卡扩展扇区</param>
        /// <param name="CardType">卡类型</param>
        /// <param name="UserSerno">用户类型</param>
        /// <param name="CardNo">卡号</param>
        /// <param name="UserPassword">用户密钥</param>
        /// <param name="MaxUse">人卡限额</param>
        /// <param name="MaxTimes">每天次数</param>
        /// <param name="UserType">用户类型</param>
        /// <param name="CardSerno">卡序列号</param>
        /// <param name="Balance">余额</param>
        /// <param name="LastDate">消费日期</param>
        /// <param name="ExpireTime">有效期</param>
        /// <param name="Count">消费次数</param>
        /// <param name="DerateCount">已优惠次数</param>
        /// <param name="WaitTime">等待时间（推荐30秒）</param>
        /// <returns>0 成功，非零值失败[-11006 扇区密钥不对]</returns>
        [DllImport("\\LIB\\RF\\EllalixCardReader.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QueryUserCard(IntPtr icDevice, byte[] SystemKey, int MainSector, int ExtendSector, ref int CardType, ref int UserSerno, byte[] CardNo, byte[] UserPassword, ref int MaxUse, ref int MaxTimes, ref int UserType, ref uint CardSerno, ref int Balance, ref uint LastDate, ref uint ExpireTime, ref int Count, ref int DerateCount, int WaitTime);
        #endregion
        #region 初始化卡  根据系统密钥 共14个参数
        /// <summary>
        /// 初始化卡  根据系统密钥
        /// </summary>
        /// <param name="icDevice">设备句柄</param>
        /// <param name="SystemKey">系统密钥 字符串型</param>
        /// <param name="MainSector">卡主扇区 </param>
        /// <param name="ExtendSector">卡扩展扇区 </param>
        /// <param name="LockExtend">是否锁定 扩展内容</param>
        /// <param name="CardType">卡类型</param>
        /// <param name="UserSerno"> 用户类型 </param>
        /// <param name="CardNo"> 卡号 </param>
        /// <param name="UserPassword">用户密钥 </param>
        /// <param name="MaxUse">人卡限额 </param>
        /// <param name="MaxTimes">每天次数 </param>
        /// <param name="ExpireTime">有效期（距离2010年1月1日多少分钟) </param>
        /// <param name="CardSerno">卡序列号 </param>
        /// <param name="WaitTime"> 等待时间（推荐30秒）</param>
        /// <returns>0 成功，非零值失败[-11006 扇区密钥不对]</returns>
        [DllImport("\\LIB\\RF\\EllalixCardReader.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitPosUserCard(IntPtr icdev, byte[] SystemKey, int MainSector, int ExtendSector, int LockExtend, int CardType, int UserSerno, byte[] CardNo, byte[] UserPassword, int MaxUse, int MaxTimes, int ExpireTime, ref uint CardSerno, int WaitTime);
        #endregion
        #region 卡片充值 卡片付款 根据系统密钥 共9个参数
        /// <summary>
        /// 卡片充值 卡片付款 根据系统密钥
        /// </summary>
        /// <param name="icDevice">设备句柄</param>
        /// <param name="SystemKey">系统密钥 字符串型</param>
        /// <param name="MainSector">卡主扇区 </param>
        /// <param name="ExtendSector">卡扩展扇区 </param>
        /// <param name="CardSerno">卡序列号 </param>
        /// <param name="Value">金额 大于0是充值，小于0是扣款</param>
        /// <param name="Count">次数，充值是0次 </param>
        /// <param name="Balance">新余额 </param>
        /// <param name="WaitTime">等待时间（推荐10秒）</param>
        /// <returns>0 成功，非零值失败</returns>
        [DllImport("\\LIB\\RF\\EllalixCardReader.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SavePosUserCard(IntPtr icdev, byte[] SystemKey, int MainSector, int ExtendSector, uint CardSerno, int Value, ref int Count, ref int Balance, int WaitTime);

        #endregion
        #region  卡片回收 根据系统密钥 共7个参数
        /// <summary>
        /// 卡片回收 根据系统密钥
        /// </summary>
        /// <param name="icDevice">设备句柄</param>
        /// <param name="SystemKey">系统密钥 字符串型</param>
        /// <param name="MainSector">卡主扇区</param>
        /// <param name="ExtendSector">卡扩展扇区 </param>
        /// <param name="LockExtend">是否锁定 扩展内容</param>
        /// <param name="CardSern">卡序列号 </param>
        /// <param name="WaitTime">等待时间（推荐30秒）</param>
        /// <returns>0 成功，非零值失败[-11006 扇区密钥不对]</returns>
        [DllImport("\\LIB\\RF\\EllalixCardReader.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ResetPosUserCard(IntPtr icdev, byte[] SystemKey, int MainSector, int ExtendSector, int LockExtend, uint CardSern, int WaitTime);

        #endregion
        #region 修改卡片 根据系统密钥 共12个参数
        /// <summary>
        /// 修改卡片 根据系统密钥
        /// </summary>
        /// <param name="icdev">设备标识符</param>
        /// <param name="SystemKey">系统密钥 字符串型</param>
        /// <param name="MainSector">卡主扇区</param>
        /// <param name="ExtendSector">卡扩展扇区 </param>
        /// <param name="CardSerno">卡序列号 </param>
        /// <param name="CardType">卡类型 </param>
        /// <param name="CardNo"> 卡号 </param>
        /// <param name="UserPassword">用户密钥 </param>
        /// <param name="MaxUse">人卡限额 </param>
        /// <param name="MaxTimes">每天次数 </param>
        /// <param name="ExpireTime">有效期（距离2010年1月1日多少分钟）</param>
        /// <param name="WaitTime">等待时间（推荐30秒）</param>
        /// <returns>0 成功，非零值失败[-11006 扇区密钥不对]; 卡扇区绝对地址=扇区地址|0x80</returns>
        [DllImport("\\LIB\\RF\\EllalixCardReader.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ChangPosUserCard(IntPtr icdev, byte[] SystemKey, int MainSector, int ExtendSector, uint CardSerno, int CardType, byte[] CardNo, byte[] UserPassword, int MaxUse, int MaxTimes, int ExpireTime, int WaitTime);
        #endregion
        #region BCC校验修复 根据系统密钥 共5个参数
        /// <summary>
        /// BCC校验修复 根据系统密钥
        /// </summary>
        /// <param name="icDevice">设备句柄</param>
        /// <param name="SystemKey">系统密钥 字符串型</param>
        /// <param name="MainSector">卡主扇区 必须为对应密钥的那个扇区编号 一般是13</param>
        /// <param name="ExtendSector">卡扩展扇区 必须为对应密钥的那个扇区编号 一般是14</param>
        /// <param name="WaitTime">等待时间（推荐30秒）</param>
        /// <returns>0 成功，非零值失败[-11006 扇区密钥不对]</returns>
        [DllImport("\\LIB\\RF\\EllalixCardReader.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RepairUserCardBCC(IntPtr icdev, byte[] SystemKey, int MainSector, int ExtendSector, int WaitTime);
        #endregion
        #endregion
    }
}
