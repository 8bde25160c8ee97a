namespace Belravio.SCalcC.Properties {
    using System;
    
    
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集し、/str オプションを指定して
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使われているキャッシュされた ResourceManager のインスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Belravio.SCalcC.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   すべての Resource Lookup および Resource Translation の
        ///   厳密に型指定されたこのリソース クラスを使用し、現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列のような、型 System.String の厳密に型指定されたリソースを検索します。
        /// </summary>
        internal static string MainMsgAborted {
            get {
                return ResourceManager.GetString("MainMsgAborted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列のような、型 System.String の厳密に型指定されたリソースを検索します。
        /// </summary>
        internal static string MainMsgRecOvflow {
            get {
                return ResourceManager.GetString("MainMsgRecOvflow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列のような、型 System.String の厳密に型指定されたリソースを検索します。
        /// </summary>
        internal static string MainMsgSynErrR {
            get {
                return ResourceManager.GetString("MainMsgSynErrR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列のような、型 System.String の厳密に型指定されたリソースを検索します。
        /// </summary>
        internal static string MainResultBrkFmtL {
            get {
                return ResourceManager.GetString("MainResultBrkFmtL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列のような、型 System.String の厳密に型指定されたリソースを検索します。
        /// </summary>
        internal static string MainResultBrkFmtN {
            get {
                return ResourceManager.GetString("MainResultBrkFmtN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列のような、型 System.String の厳密に型指定されたリソースを検索します。
        /// </summary>
        internal static string MainResultCntFmtL {
            get {
                return ResourceManager.GetString("MainResultCntFmtL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列のような、型 System.String の厳密に型指定されたリソースを検索します。
        /// </summary>
        internal static string MainResultCntFmtN {
            get {
                return ResourceManager.GetString("MainResultCntFmtN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列のような、型 System.String の厳密に型指定されたリソースを検索します。
        /// </summary>
        internal static string MainResultErrFmt {
            get {
                return ResourceManager.GetString("MainResultErrFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列のような、型 System.String の厳密に型指定されたリソースを検索します。
        /// </summary>
        internal static string MainResultNmlFmt {
            get {
                return ResourceManager.GetString("MainResultNmlFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列のような、型 System.String の厳密に型指定されたリソースを検索します。
        /// </summary>
        internal static string MainResultRtnFmt {
            get {
                return ResourceManager.GetString("MainResultRtnFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列のような、型 System.String の厳密に型指定されたリソースを検索します。
        /// </summary>
        internal static string MainStdInName {
            get {
                return ResourceManager.GetString("MainStdInName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列のような、型 System.String の厳密に型指定されたリソースを検索します。
        /// </summary>
        internal static string ThreadErrInPrg {
            get {
                return ResourceManager.GetString("ThreadErrInPrg", resourceCulture);
            }
        }
    }
}
