/*
 * Evaluates a call written as f[[args]] or f[[this, args]]. Evaluate computes the callee operand
 * and hands it to EvaluateFunctionApplication, which settles the callee and this, evaluates the
 * arguments and collects them into an array, then calls the function. Any Result whose type is not
 * Normal is returned at once, and the later steps are skipped. The arguments object is read as a
 * .NET sequence when it is one; otherwise it is walked through its script-level toNext and item
 * properties.
 */
using System;
using System.Collections.Generic;
using Belravio.SScript.Objects;
using Belravio.SScript.Properties;

namespace Belravio.SScript.Expressions
{
	/// <summary>
	/// 関数適用式を表します。
	/// </summary>
	[Serializable]
	internal sealed class FunctionApplicationExpression : UnaryExpression
	{
		/// <summary>
		/// Optional; when null, this comes from the callee's member reference instead.
		/// </summary>
		private readonly Expression thisExp;
		private readonly Expression argsExp;

		/// <summary>
		/// thisの値を決める式を取得します。
		/// </summary>
		internal Expression ThisExpression
		{
			get { return thisExp; }
		}

		/// <summary>
		/// 引数を決める式を取得します。
		/// </summary>
		internal Expression ArgsExpression
		{
			get { return argsExp; }
		}

		/// <summary>
		/// この式の優先順位を取得します。
		/// </summary>
		internal override Priority Priority
		{
			get { return Priority.LeftHandSide; }
		}

		/// <summary>
		/// 関数または関数オブジェクトを表す式と、thisを参照する式と、引数列を算出する式を指定して、関数適用式のインスタンスを初期化します。
		/// </summary>
		/// <param name="leftHandSide">適用する関数または関数オブジェクトを表す式。</param>
		/// <param name="thisExp">thisを参照する式。</param>
		/// <param name="argsExp">引数列を算出する式。</param>
		internal FunctionApplicationExpression(
			Expression leftHandSide,
			Expression thisExp,
			Expression argsExp)
			: base(leftHandSide)
		{
			// Only argsExp is required; a null thisExp selects the implicit-this form.
			if (argsExp == null) throw new ArgumentNullException("argsExp");

			this.thisExp = thisExp;
			this.argsExp = argsExp;
		}

		/// <summary>
		/// 関数または関数オブジェクトを表す式と、引数列を算出する式を指定して、関数適用式のインスタンスを初期化します。
		/// </summary>
		/// <param name="leftHandSide">適用する関数または関数オブジェクトを表す式。</param>
		/// <param name="argsExp">引数列を算出する式。</param>
		internal FunctionApplicationExpression(
			Expression leftHandSide,
			Expression argsExp)
			: this(leftHandSide, null, argsExp)
		{
		}

		/// <summary>
		/// インスタンスが現す式を評価します。
		/// </summary>
		/// <param name="context">式の評価を行う実行コンテスト。</param>
		/// <returns>式を評価して得られた実行コンテキスト間制御処理を示す <see cref="Result"/> 構造体。</returns>
		internal override Result Evaluate(ExecutionContext context)
		{
			var result = Operand.Evaluate(context);

			return EvaluateFunctionApplication(result, this.thisExp, this.argsExp, context);
		}

		/// <summary>
		/// このインスタンスの文字列表現を取得します。
		/// </summary>
		/// <returns>このインスタンスの文字列表現。</returns>
		public override string ToString()
		{
			// With no this expression the output is, for example, "f[[a]]"; with one it is "f[[o,
			// a]]". The operand is formatted against LeftHandSide priority.
			return string.Format(
				this.ThisExpression == null ? "{0}[[{2}]]" : "{0}[[{1}, {2}]]",
				ExpressionFormatter.FormatLT(this.Operand, this.Priority),
				this.ThisExpression, this.ArgsExpression);
		}

		/// <summary>
		/// 左辺値を算出する式、thisを決める式、引数列を決める式、実行コンテキストを指定して、関数を適用して得た評価結果を取得します。
		/// </summary>
		/// <param name="lhsResult">左辺値を算出する式を評価した <see cref="Result"/> 構造体。</param>
		/// <param name="thisExp">thisを決める式。</param>
		/// <param name="argsExp">引数列を算出する式。</param>
		/// <param name="context">式を評価する際に使う実行コンテキスト。</param>
		/// <returns>関数を適用して得た評価結果。</returns>
		internal static Result EvaluateFunctionApplication(
			Result lhsResult,
			Expression thisExp,
			Expression argsExp,
			ExecutionContext context)
		{
			if (argsExp == null) throw new ArgumentNullException("argsExp");
			if (context == null) throw new ArgumentNullException("context");

			#region fnRef, thisObj の初期化
			ScriptObject fnRef, thisObj;
			// Implicit this: the raw callee result is inspected before its reference is resolved,
			// because resolving it would lose the object the member belongs to.
			if (thisExp == null)
			{
				// 左辺値の評価結果が正常でない場合はそのまま返す
				if (lhsResult.Type != ResultType.Normal)
					return lhsResult;
				//左辺値の型が参照だった場合
				var lhsRef = lhsResult.Value as MemberReference;
				// For a callee like o.f, the MemberReference's Object (o) becomes this; any other
				// kind of callee gets Void.
				thisObj = lhsRef != null ? lhsRef.Object : VoidObject.Void;
				lhsResult = lhsResult.GetReferenceValue(context);
				// 参照の解決結果が正常でない場合はそのまま返す
				if (lhsResult.Type != ResultType.Normal)
					return lhsResult;
				fnRef = (ScriptObject)lhsResult.Value;
			}
			else
			{
				// 左辺値を算出して参照を解決して、成功した場合は左辺値を変数に代入する
				lhsResult = lhsResult.GetReferenceValue(context);
				// Explicit this: the callee is resolved first, then thisExp is evaluated and
				// resolved, so the callee's side effects come before this.
				if (lhsResult.Type != ResultType.Normal) return lhsResult;
				fnRef = (ScriptObject)lhsResult.Value;
				// thisを参照する式を評価して
				var thisRef = thisExp.Evaluate(context);
				// 参照を解決して、成功した場合はthisを参照する式の値を変数に代入する
				var thisValue = thisRef.GetReferenceValue(context);
				if (thisValue.Type != ResultType.Normal) return thisValue;
				thisObj = (ScriptObject)thisValue.Value;
			}
			#endregion

			#region 引数を評価して、変数に代入する
			var argsResult = argsExp.Evaluate(context).GetReferenceValue(context);
			if (argsResult.Type != ResultType.Normal) return argsResult;
			// 引数の列挙を表すオブジェクトを既存のクラスにキャストして分岐
			IEnumerable<ScriptObject> argIEnumerable = argsResult.Value as IEnumerable<ScriptObject>;
			ScriptObject[] args;
			if (argIEnumerable != null)
			{
				// Enumeratorデザインパターンの列挙
				ICollection<ScriptObject> argCollection = argIEnumerable as ICollection<ScriptObject>;
				if (argCollection != null)
				{
					// 要素数もわかるとき
					args = new ScriptObject[argCollection.Count];
					// A known Count lets the array be allocated once at its final size.
					argCollection.CopyTo(args, 0);
				}
				else
				{
					// 要素数がわからないとき
					var tempList = new List<ScriptObject>();
					// A plain sequence is buffered in a list because its length is only known
					// after it has been fully enumerated.
					tempList.AddRange(argIEnumerable);
					args = tempList.ToArray();
				}
			}
			else
			{
				// 普通のオブジェクトのtoNext/itemのプロパティによる列挙
				// オブジェクトの要素数がわからないので動的に配列を伸ばしていく
				var argList = new List<ScriptObject>();
				while (true)
				{
					// Each step calls toNext with no explicit this and replaces argsResult with
					// what toNext returned. That returned object supplies both the loop condition
					// and the item.
					argsResult = FunctionCallExpression.EvaluateOperator(argsResult, (ScriptObject) null, "toNext", context);

					argsResult = argsResult.GetReferenceValue(context);
					if (argsResult.Type != ResultType.Normal) return argsResult;
					var eObj = (ScriptObject)argsResult.Value;
					// Iteration stops as soon as the toNext result converts to false, so a first
					// false yields zero arguments.
					if (!BooleanObject.ToBoolean(eObj)) break;

					var itemIter = eObj.GetProperty("item", context);
					if (itemIter.Type != ResultType.Normal) return itemIter;
					argList.Add((ScriptObject)itemIter.Value);
				}
				args = argList.ToArray();
			}
			#endregion

			#region null の引数を Void に置き換えて、fnRef を this = thisObj, args = args で呼び出して返す
			// Sequences may contain null elements, and these become Void so the callee never
			// receives null.
			for (int i = 0; i < args.Length; i++) // null を許しているので
				if (args[i] == null) args[i] = VoidObject.Void;

			// The callable check runs only after every argument has been evaluated. For a value
			// that is not callable, the argument side effects have therefore already happened
			// before the NotCallableError is raised.
			if (!fnRef.IsCallable)
				return ErrorObject.ThrowNew(context.BaseContext.NotCallableErrorPrototype);

			return fnRef.CallAsFunction(context, thisObj, args);
			#endregion
		}
	}
}
