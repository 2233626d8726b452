namespace Ellalix.ReaderService
{
    /// <summary>
    /// 通讯助手
    /// </summary>
    public class ServiceHelper
    {
        /// <summary>
        /// 通讯数据结构
        /// </summary>
        public class CommData
        {
            /// <summary>
            /// 执行的命令名称
            /// </summary>
            public string Command
            {
                // Command names the operation. Context and Parameter are untyped, so each command
                // decides what they hold. Both default to null.
                get;
                set;
            }
            /// <summary>
            /// 执行命令需要的对象上下文
            /// </summary>
            public object Context
            {
                get;
                set;
            }
            /// <summary>
            /// 执行命令需要的参数
            /// </summary>
            public object Parameter
            {
                get;
                set;
            }
        }
    }
}
