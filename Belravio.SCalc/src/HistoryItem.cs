using System;
using System.Collections.Generic;

using Belravio.SScript.Statements;

namespace Belravio.SCalc
{
    /// <summary>
    /// 入力されたソースコードの履歴の一項目を表します。
    /// </summary>
    [Serializable]
    class HistoryItem
    {
        readonly string source;
        readonly List<Command> commands;

        /// <summary>
        /// ソースコードを取得します。
        /// </summary>
        public string Source { get { return this.source; } }
        /// <summary>
        /// ソースコードを構文解析した結果を取得します。
        /// </summary>
        public List<Command> Commands { get { return this.commands; } }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="source">ソースコード。</param>
        /// <param name="commands">ソースコードを構文解析した結果。</param>
        public HistoryItem(string source, List<Command> commands)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (commands == null)
                throw new ArgumentNullException("commands");

            this.source = source;
            this.commands = commands;
        }

        /// <summary>
        /// 指定したオブジェクトを、現在のオブジェクトと比較します。
        /// </summary>
        /// <param name="obj">この <see cref="HistoryItem"/> と比較する <see cref="Object"/>。</param>
        /// <returns>指定した <see cref="Object"/> が現在の <see cref="HistoryItem"/> と等しい場合は true。それ以外の場合は false。</returns>
        public override bool Equals(Object obj)
        {
            return Equals(obj as HistoryItem);
        }
        /// <summary>
        /// 別の <see cref="HistoryItem"/> 構造体を、もしくは <see cref="HistoryItem"/> で表される型に格納されている値を、この構造体と比較します。
        /// </summary>
        /// <param name="item">この <see cref="HistoryItem"/> と比較する <see cref="HistoryItem"/>。</param>
        /// <returns>
        /// <paramref name="item"/> が現在の <see cref="HistoryItem"/>
        /// と等しい場合は true。それ以外の場合は false。
        /// </returns>
        public bool Equals(HistoryItem item)
        {
            // Equality depends on the source text alone, so two items with the same text but
            // different commands count as duplicates in the history.
            return item != null && item.source == this.source;
        }
        /// <summary>
        /// 哈希値を計算します。
        /// </summary>
        /// <returns>哈希値。</returns>
        public override int GetHashCode()
        {
            // The hash uses source only, which keeps it consistent with Equals. Source is never
            // null because the constructor rejects null.
            return this.source.GetHashCode();
        }

        /// <summary>
        /// 2 つの HistoryItem が等しいかどうかを判定します。
        /// </summary>
        /// <param name="h1">比較する最初の <see cref="HistoryItem"/>。</param>
        /// <param name="h2">比較する 2 番目の <see cref="HistoryItem"/>。</param>
        /// <returns><paramref name="h1"/> と <paramref name="h2"/> が等しい場合は、true。それ以外の場合は false。</returns>
        public static bool operator ==(HistoryItem h1, HistoryItem h2)
        {
            // The casts to object avoid calling this operator recursively. Two nulls are equal,
            // and null never equals a non-null item.
            return (object)h1 != null ? h1.Equals(h2) : (object)h2 == null;
        }
        /// <summary>
        /// 2 つの HistoryItem が等しくないかどうか判定します。
        /// </summary>
        /// <param name="h1">比較する最初の <see cref="HistoryItem"/>。</param>
        /// <param name="h2">比較する 2 番目の <see cref="HistoryItem"/>。</param>
        /// <returns><paramref name="h1"/> と <paramref name="h2"/> が等しくない場合は、true。それ以外の場合は false。</returns>
        public static bool operator !=(HistoryItem h1, HistoryItem h2)
        {
            return (object)h1 != null ? !h1.Equals(h2) : (object)h2 != null;
        }
    }
}
