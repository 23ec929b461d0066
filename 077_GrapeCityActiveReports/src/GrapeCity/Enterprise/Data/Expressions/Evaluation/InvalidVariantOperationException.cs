/*
 * Defines the exception raised when an operation on Variant values is invalid; because it derives
 * from InvalidOperationException, handlers for that type also catch it. The four-argument
 * constructor stores the operation name and operands in the exception's Data dictionary, and the
 * two read-only properties read them back from there, so they only yield those values for
 * instances built that way.
 */
namespace GrapeCity.Enterprise.Data.Expressions.Evaluation
{
    [System.Serializable]
    public sealed class InvalidVariantOperationException : System.InvalidOperationException
    {
        internal InvalidVariantOperationException() : base()
        {
        }

        internal InvalidVariantOperationException(string message) : base(message)
        {
        }

        internal InvalidVariantOperationException(string message, System.Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// 使用指定的详细错误信息，无效 Variant 操作名称和操作数来初始化 <see cref="InvalidVariantOperationException"/> 类的新实例。
        /// </summary>
        /// <param name="message">指定详细错误消息。</param>
        /// <param name="operationName">指定无效 Variant 操作名称。</param>
        /// <param name="operands">指定操作数列表。</param>
        internal InvalidVariantOperationException(string message, string operationName, System.Collections.Generic.List<Variant> operands) : base(message)
        {
            // These keys must match the ones the OperationName and Operands properties look up.
            this.Data.Add("OperationName", operationName);
            this.Data.Add("Operands", operands);
        }

#pragma warning disable SYSLIB0051 // 类型或成员已过时
        private InvalidVariantOperationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
#pragma warning restore SYSLIB0051 // 类型或成员已过时

        /// <summary>
        /// 获取引发此异常的无效操作名称。
        /// </summary>
        /// <value>引发此异常的无效操作名称。</value>
        public string OperationName => this.Data["OperationName"].ToString();

        /// <summary>
        /// 获取执行操作的操作数列表。
        /// </summary>
        /// <value>执行操作的操作数列表。</value>
        public System.Collections.Generic.List<Variant> Operands => (System.Collections.Generic.List<Variant>)this.Data["Operands"];
    }
}
