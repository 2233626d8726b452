using System;

namespace Ellalix.ReaderService
{
    /// <summary>
    /// 扩展类
    /// </summary>
    public static class Extensions
    {
        #region 数字
        /// <summary>
        /// 转Byte
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte ToByte(this object data)
        {
            // A null value gives 0 before ToString is ever called on it.
            if (data == null)
                return 0;

            byte result;
            if (byte.TryParse(data.ToString(), out result))
                return result;

            try
            {
                // Values that byte.TryParse rejects go through ToInt and then Convert.ToByte.
                // "12.7" becomes 13, while "300" or "-1" overflow a byte, throw, and end as 0.
                return Convert.ToByte(data.ToInt());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 转short
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static short ToShort(this object data)
        {
            if (data == null)
                return 0;

            short result;
            if (short.TryParse(data.ToString(), out result))
                return result;

            try
            {
                // Same path for short: "40000" fits an int but not a short, so Convert.ToInt16
                // throws and 0 is returned.
                return Convert.ToInt16(data.ToInt());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 转int
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static int ToInt(this object data)
        {
            if (data == null)
                return 0;

            int result;
            if (int.TryParse(data.ToString(), out result))
                return result;

            try
            {
                return Convert.ToInt32(data.ToDouble(0));
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 转int或null
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static int? ToIntOrNull(this object data)
        {
            if (data == null)
            {
                return null;
            }

            int result;
            // Unlike ToInt there is no double fallback here, so "12.5" returns null.
            if (int.TryParse(data.ToString(), out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// 转double
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double ToDouble(this object data)
        {
            if (data == null)
            {
                return 0;
            }

            double result;
            if (!double.TryParse(data.ToString(), out result))
            {
                return 0;
            }

            return result;
        }

        /// <summary>
        /// 转double 并保留小数点后几位
        /// </summary>
        /// <param name="data"></param>
        /// <param name="digits">保留小数点后几位</param>
        /// <returns></returns>
        public static double ToDouble(this object data, int digits)
        {
            // Math.Round accepts digits only from 0 to 15 and throws otherwise; halves round to
            // even.
            return Math.Round(data.ToDouble(), digits);
        }

        /// <summary>
        /// 转double
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double? ToDoubleOrNull(this object data)
        {
            if (data == null)
            {
                return null;
            }

            double result;
            if (double.TryParse(data.ToString(), out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// 转Decimal
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static decimal ToDecimal(this object data)
        {
            if (data == null)
            {
                return decimal.Zero;
            }

            decimal result;
            if (!decimal.TryParse(data.ToString(), out result))
            {
                return decimal.Zero;
            }

            return result;
        }

        /// <summary>
        /// 转Decimal
        /// </summary>
        /// <param name="data"></param>
        /// <param name="digits">保留小数点后几位</param>
        /// <returns></returns>
        public static decimal ToDecimal(this object data, int digits)
        {
            // For decimal, digits must be 0 to 28 or Math.Round throws.
            return Math.Round(data.ToDecimal(), digits);
        }

        /// <summary>
        /// 转Decimal或null
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static decimal? ToDecimalOrNull(this object data)
        {
            if (data == null)
            {
                return null;
            }

            decimal result;
            if (decimal.TryParse(data.ToString(), out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// 转Decimal 并保留小数点后几位
        /// </summary>
        /// <param name="data"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static decimal? ToDecimalOrNull(this object data, int digits)
        {
            // A value that does not parse stays null rather than being rounded.
            decimal? result = data.ToDecimalOrNull();
            if (!result.HasValue)
            {
                return null;
            }

            return Math.Round(result.Value, digits);
        }
        #endregion 数字

        #region 日期
        /// <summary>
        /// 转时间DateTime 如果转换失败,返回 DateTime.MinValue
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static DateTime ToDate(this object data)
        {
            if (data == null)
            {
                return DateTime.MinValue;
            }

            DateTime result;
            // DateTime.TryParse uses the current culture, so the same text can parse differently
            // under other regional settings.
            if (!DateTime.TryParse(data.ToString(), out result))
            {
                return DateTime.MinValue;
            }

            return result;
        }

        /// <summary>
        /// 转时间DateTime 如果转换失败,返回 null
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static DateTime? ToDateOrNull(this object data)
        {
            if (data == null)
            {
                return null;
            }

            DateTime result;
            if (DateTime.TryParse(data.ToString(), out result))
            {
                return result;
            }

            return null;

        }
        #endregion 日期

        #region 布尔
        /// <summary>
        /// 转bool
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool ToBool(this object data)
        {
            if (data == null)
            {
                return false;
            }

            // GetBool's word list is checked first, and only other text goes to bool.TryParse,
            // which accepts "true" and "false" in any letter case. Anything else gives false.
            bool? bdata = data.GetBool();
            if (bdata != null)
            {
                return (bool)bdata;
            }

            bool result;
            return bool.TryParse(data.ToString(), out result) && result;
        }
        /// <summary>
        /// 隐藏方法,对象取值如果是以下值则直接返回值:
        /// 0/否 = false
        /// 1/是 = true
        /// 是/yes = true
        /// 否/no = false
        /// 其它值都返回null
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool? GetBool(this object data)
        {
            // Trims and lower-cases the text before matching, so " YES " and "No" are recognised.
            // Callers check for null first because ToString is called on data directly.
            switch (data.ToString().Trim().ToLower())
            {
                case "0":
                case "否":
                case "no":
                    return false;
                case "1":
                case "是":
                case "yes":
                    return true;
                default:
                    return null;
            }
        }


        /// <summary>
        /// 转返回null或bool
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool? ToBoolOrNull(this object data)
        {
            if (data == null)
            {
                return null;
            }

            bool? bdata = data.GetBool();
            if (bdata != null)
            {
                return (bool)bdata;
            }

            bool result;
            // Same order as ToBool, but unrecognised text yields null instead of false.
            if (bool.TryParse(data.ToString(), out result))
            {
                return result;
            }

            return null;
        }
        #endregion 布尔

        #region 字符串
        /// <summary>
        /// 转字符串
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ToString(this object data)
        {
            // Instance methods win over extension methods, so x.ToString() never reaches this
            // method; it runs only when called as Extensions.ToString(x). The inner
            // data.ToString() is object's own method, so it does not recurse.
            if (data == null)
                return string.Empty;

            return data.ToString().Trim();
        }

        /// <summary>
        /// 转是否的汉字字符串
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ToBoolZHString(this bool data)
        {
            // The words match GetBool's list, so ToBool turns the result back into the same bool.
            return data ? "是" : "否";
        }

        /// <summary>
        /// 转Yes/No文本
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ToBoolENString(this bool data)
        {
            // GetBool lower-cases before matching, so "Yes" and "No" also convert back through
            // ToBool.
            return data ? "Yes" : "No";
        }
        #endregion 字符串
    }
}
