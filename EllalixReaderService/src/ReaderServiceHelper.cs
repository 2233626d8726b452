/*
 * Defines a nested option class whose auto-properties carry default reader settings, such as port
 * 1, rate 19200 and wait time 3000.
 */
using System.IO.Ports;

namespace Ellalix.ReaderService
{
    public class ReaderServiceHelper
    {
        public class ReaderOption
        {
            public int port { get; set; } = 1;
            public int buad { get; set; } = 19200;
            public int cardsector { get; set; } = 2;
            public int extendsector { get; set; } = 3;
            /// <summary>
            /// Nothing in this class reads or checks these values; callers may overwrite them.
            /// </summary>
            public string systemkey { get; set; } = "123456";
            public int waittime { get; set; } = 3000;
            public string loading { get; set; } = "正在读取数据..";
        }
    }
}
