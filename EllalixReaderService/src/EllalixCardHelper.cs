using System;

namespace Ellalix.ReaderService
{
    /// <summary>
    /// Holds only the nested entity types and keeps no state of its own.
    /// </summary>
    public class EllalixCardHelper
    {
        #region constructor
        public EllalixCardHelper()
        {
        }
        #endregion

        #region entity
        /// <summary>
        /// Card fields kept as plain properties. The reader calls pass Balance as int and the
        /// last-use and expiry times as uint, while this class uses decimal and nullable DateTime,
        /// so values must be converted when moving between the two.
        /// </summary>
        public class CardEntity
        {
            /// <summary>
            /// 卡序列号
            /// </summary>
            public uint CardSerial { get; set; }

            /// <summary>
            /// 卡类型 1系列类型:[1-100]  2会员类型:[101-999]
            /// </summary>
            public int CardType { get; set; }
            /// <summary>
            /// 用户类型[1主卡2副卡3年卡]
            /// </summary>
            public int UserSerial { get; set; }
            /// <summary>
            /// 用户类型[0系列类型 1普通用户 2临时用户（读卡时无法复写原卡，回收卡将提示错误）]
            /// </summary>
            public int UserType { get; set; }
            /// <summary>
            /// 卡号
            /// </summary>
            public string UserCardNo { get; set; }
            /// <summary>
            /// 密码
            /// </summary>
            public string Password { get; set; }
            /// <summary>
            /// 当前余额
            /// </summary>
            public decimal Balance { get; set; }
            /// <summary>
            /// 使用次数
            /// </summary>
            public int UseCount { get; set; }
            /// <summary>
            /// 降低计算次数
            /// </summary>
            public int DerateCount { get; set; }
            /// <summary>
            /// 上次使用时间
            /// </summary>
            public DateTime? LastUseTime { get; set; }
            /// <summary>
            /// 过期时间
            /// </summary>
            public DateTime? ExpireTime { get; set; }
            /// <summary>
            /// Shares its name with the MaxUse argument of the reader calls, which is documented
            /// there as the per-card limit.
            /// </summary>
            public int MaxUse { get; set; }
            /// <summary>
            /// 当天使用次数
            /// </summary>
            public int MaxCount { get; set; }
        }
        #endregion

        #region 打印实体
        /// <summary>
        /// Data for a printed card. Style starts at 1 but is nullable, so a caller can still set it
        /// to null explicitly.
        /// </summary>
        public class PrintEntity
        {
            /// <summary>
            /// 打印机名称
            /// </summary>
            public string PrinterName { get; set; }
            /// <summary>
            /// 打印标题
            /// </summary>
            public string Title { get; set; }
            /// <summary>
            /// 公司名称
            /// </summary>
            public string Company { get; set; }
            /// <summary>
            /// 姓名
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// 性别
            /// </summary>
            public string Sex { get; set; }
            /// <summary>
            /// 通行证
            /// </summary>
            public string PassArea { get; set; }
            /// <summary>
            /// 卡编码
            /// </summary>
            public string Code { get; set; }
            /// <summary>
            /// 人脸图片的Base64编码
            /// </summary>
            public string Head64 { get; set; }

            //  信息标题
            /// <summary>
            /// 标题1
            /// </summary>
            public string DutyName { get; set; }
            /// <summary>
            /// 标题2
            /// </summary>
            public string PostName { get; set; }
            /// <summary>
            /// 模板样式
            /// </summary>
            public int? Style { get; set; } = 1;
        }
        #endregion

    }
}
