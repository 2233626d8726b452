/*
 * IDCardContext holds the data of one card read. SecondCardReader.ReadIDCard creates it only after
 * InitComm, Authenticate and ReadContent each return 1, then copies the repository's values into
 * it, so a null context means the read failed. With CVRRepository, an empty string in a field
 * means that one field could not be read. Dates are kept as the text the reader returns.
 */
namespace Ellalix.ReaderService
{
    /// <summary>
    /// IDCard读卡辅助类
    /// </summary>
    public class IDCardHelper
    {
        /// <summary>
        /// IDCard读取数据结构
        /// </summary>
        public class IDCardContext
        {
            /// <summary>
            /// 姓名
            /// </summary>
            public string PeopleName
            {
                get;
                set;
            }

            /// <summary>
            /// 民族
            /// </summary>
            public string PeopleNation
            {
                get;
                set;
            }

            /// <summary>
            /// 出生日期
            /// </summary>
            public string PeopleBirthday
            {
                get;
                set;
            }

            /// <summary>
            /// 住址
            /// </summary>
            public string PeopleAddress
            {
                get;
                set;
            }

            /// <summary>
            /// 身份证号
            /// </summary>
            public string PeopleIDCode
            {
                get;
                set;
            }

            /// <summary>
            /// 签发机关
            /// </summary>
            public string Department
            {
                get;
                set;
            }

            /// <summary>
            /// 有效期起始日
            /// </summary>
            public string StartDate
            {
                // Holds the reader's text unchanged; nothing here parses it into a DateTime.
                get;
                set;
            }

            /// <summary>
            /// 有效期失效日
            /// </summary>
            public string EndDate
            {
                get;
                set;
            }

            /// <summary>
            /// 性别
            /// </summary>
            public string PeopleSex
            {
                get;
                set;
            }

            /// <summary>
            /// 照片图片流
            /// </summary>
            public byte[] PeoplePhoto
            {
                // ReadIDCard never sets this property, so in the contexts it builds it stays null
                // and the photo travels only in PeoplePhotoBase64.
                get;
                set;
            }

            /// <summary>
            /// 照片Base64内容
            /// </summary>
            public string PeoplePhotoBase64
            {
                // ReadIDCard fills this from the repository's PeoplePhotoBase64 getter.
                get;
                set;
            }
        }
    }
}
