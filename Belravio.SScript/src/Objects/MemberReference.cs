/*
 * Refers to a named member of a script object. Checking, reading, writing and deleting each pass
 * the stored name and the context to the object's matching property method. A read that finds no
 * value produces a NotExistsError. Its message depends on whether the object is the global
 * variable domain and, for other objects, on whether the name is one of the operator member names.
 */
using System;

namespace Belravio.SScript.Objects {
    [Serializable]
    public sealed class MemberReference : Reference {
        private readonly ScriptObject referent;
        private readonly string memberName;

        public ScriptObject Object { get { return referent; } }
        public string MemberName { get { return memberName; } }

        /// <summary>
        /// Both parts are required. The referent is also the `this` that function calls pick up
        /// from this reference.
        /// </summary>
        public MemberReference(ScriptObject referent, string memberName) {
            if (referent == null) throw new ArgumentNullException("referent");
            if (memberName == null) throw new ArgumentNullException("memberName");
            this.referent = referent;
            this.memberName = memberName;
        }

        /// <summary>
        /// Wraps the object's existence check in a script Boolean.
        /// </summary>
        public override Result CheckReferenceValue(ExecutionContext context) {
            return new Result(ResultType.Normal, BooleanObject.GetInstance(referent.CheckProperty(memberName, context)));
        }
        public override Result GetReferenceValue(ExecutionContext context) {
            Result result = referent.GetProperty(memberName, context);
            // Only a null Value counts as missing. Any other result, including an error result
            // from the getter, is returned as is.
            if (result.Value != null) return result;
            string errMes;
            // Compares by reference with the global variable domain. A missing global always gets
            // the global message, whatever its name.
            if ((object) referent == context.BaseContext.VariableDomain) 
                errMes = Properties.Resources.RefErrGetRefNoSuchGlobal;
            else {
                // Operator member names get operator-specific messages. For example, a missing
                // "$add" on any non-global object uses the add-operator message, and other names
                // fall to the generic property message.
                switch (memberName) {
                    case "$plus":
                        errMes = Properties.Resources.RefErrGetRefNoPlusOp;
                        break;
                    case "$minus":
                        errMes = Properties.Resources.RefErrGetRefNoMinusOp;
                        break;
                    case "$reciprocal":
                        errMes = Properties.Resources.RefErrGetRefNoRecOp;
                        break;
                    case "$increment":
                        errMes = Properties.Resources.RefErrGetRefNoIncOp;
                        break;
                    case "$decrement":
                        errMes = Properties.Resources.RefErrGetRefNoDecOp;
                        break;
                    case "$juxtapose":
                        errMes = Properties.Resources.RefErrGetRefNoJuxOp;
                        break;
                    case "$add":
                        errMes = Properties.Resources.RefErrGetRefNoAddOp;
                        break;
                    case "$subtract":
                        errMes = Properties.Resources.RefErrGetRefNoSubOp;
                        break;
                    case "$multiply":
                        errMes = Properties.Resources.RefErrGetRefNoMulOp;
                        break;
                    case "$divide":
                        errMes = Properties.Resources.RefErrGetRefNoDivOp;
                        break;
                    case "$quotient":
                        errMes = Properties.Resources.RefErrGetRefNoQuoOp;
                        break;
                    case "$mod":
                        errMes = Properties.Resources.RefErrGetRefNoModOp;
                        break;
                    case "$power":
                        errMes = Properties.Resources.RefErrGetRefNoPowOp;
                        break;
                    case "$less":
                        errMes = Properties.Resources.RefErrGetRefNoLtOp;
                        break;
                    case "$greater":
                        errMes = Properties.Resources.RefErrGetRefNoGtOp;
                        break;
                    case "$lessEqual":
                        errMes = Properties.Resources.RefErrGetRefNoLeOp;
                        break;
                    case "$greaterEqual":
                        errMes = Properties.Resources.RefErrGetRefNoGeOp;
                        break;
                    case "$equal":
                        errMes = Properties.Resources.RefErrGetRefNoEqOp;
                        break;
                    case "$unequal":
                        errMes = Properties.Resources.RefErrGetRefNoNeOp;
                        break;
                    default:
                        errMes = Properties.Resources.RefErrGetRefNoSuchProp;
                        break;
                }
            }
            // The chosen message is formatted with the member name as its first argument.
            return ErrorObject.ThrowNew(context.BaseContext.NotExistsErrorPrototype,
                                       string.Format(errMes, memberName));
        }
        public override Result SetReferenceValue(ScriptObject o, ExecutionContext context) {
            return referent.SetProperty(memberName, o, context);
        }
        public override Result DeleteReferenceValue(ExecutionContext context) {
            return referent.DeleteProperty(memberName, context);
        }
    }
}
