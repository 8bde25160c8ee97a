/*
 * Represents the script value @void as the single shared instance Void. ToBoolean and
 * NormalFunctionObject's missing arguments rely on that one instance. Its prototype comes from the
 * base context, and ToString yields "void". Serialization records only a helper type whose
 * GetRealObject returns the same instance, so reference comparisons still hold after
 * deserialization.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace Belravio.SScript.Objects
{
    /// <summary>
    /// @void オブジェクトを表します。
    /// このクラスを直接インスタンス化することはできません。
    /// </summary>
    [Serializable]
    public sealed class VoidObject : ImmutableObject, ISerializable
    {
        /// <summary>
        /// The private constructor keeps Void the only instance.
        /// </summary>
        VoidObject() { }
        public override Belravio.SScript.Objects.ScriptObject GetPrototype(ExecutionContext context)
        {
            return context.BaseContext.VoidPrototype;
        }

        /// <summary>
        /// @void オブジェクトのインスタンスを表します。
        /// </summary>
        public static readonly VoidObject Void = new VoidObject();
        /// <summary>
        /// "Void" を表します。
        /// </summary>
        public const string TypeNameVoid = "Void";
        /// <summary>
        /// "void" を表します。
        /// </summary>
        public const string MemberNameVoid = "void";

        [Serializable]
        private sealed class VoidSerializationHelper : IObjectReference
        {
            public object GetRealObject(StreamingContext context)
            {
                return VoidObject.Void;
            }
        }

        [SecurityPermission(SecurityAction.LinkDemand,
                Flags = SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // No data is written; the helper alone restores the reference to Void.
            info.SetType(typeof(VoidSerializationHelper));
        }

        #region ToString メソッド
        /// <summary>
        /// オブジェクトの文字列表現を取得します。
        /// </summary>
        /// <returns>
        /// @void オブジェクトの文字列表現は "void" です。
        /// </returns>
        public override string ToString()
        {
            return MemberNameVoid;
        }
        #endregion
    }
}
