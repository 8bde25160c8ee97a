/*
 * Represents the script value @null as the single shared instance Null, which ToBoolean and other
 * code compare by reference. Its prototype comes from the base context, and ToString yields
 * "null". Serialization records only a helper type whose GetRealObject returns the same instance,
 * so a round trip never creates a second @null.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace Belravio.SScript.Objects
{
    /// <summary>
    /// @null オブジェクトを表します。
    /// このクラスを直接インスタンス化することはできません。
    /// </summary>
    [Serializable]
    public sealed class NullObject : ImmutableObject, ISerializable
    {
        /// <summary>
        /// The private constructor keeps Null the only instance.
        /// </summary>
        NullObject() { }
        public override Belravio.SScript.Objects.ScriptObject GetPrototype(ExecutionContext context)
        {
            return context.BaseContext.NullPrototype;
        }

        /// <summary>
        /// @null オブジェクトのインスタンスを表します。
        /// </summary>
        public static readonly NullObject Null = new NullObject();
        /// <summary>
        /// "Null" を表します。
        /// </summary>
        public const string TypeNameNull = "Null";
        /// <summary>
        /// "null" を表します。
        /// </summary>
        public const string MemberNameNull = "null";

        [Serializable]
        private sealed class NullSerializationHelper : IObjectReference
        {
            public object GetRealObject(StreamingContext context)
            {
                return NullObject.Null;
            }
        }

        [SecurityPermission(SecurityAction.LinkDemand,
                Flags = SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // No data is written; the helper alone restores the reference to Null.
            info.SetType(typeof(NullSerializationHelper));
        }

        #region ToString メソッド
        /// <summary>
        /// オブジェクトの文字列表現を取得します。
        /// </summary>
        /// <returns>
        /// @null オブジェクトの文字列表現は "null" です。
        /// </returns>
        public override string ToString()
        {
            return MemberNameNull;
        }
        #endregion
    }
}
