namespace Belravio.SCalc.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), 
     global::System.Diagnostics.DebuggerNonUserCodeAttribute(), 
     global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Belravio.SCalc.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        ///   すべてのリソース参照に対してこのリソース クラスを使用します。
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
        
        internal static string AboutBoxInternalVer {
            get {
                return ResourceManager.GetString("AboutBoxInternalVer", resourceCulture);
            }
        }
        
        internal static string AboutBoxTitle {
            get {
                return ResourceManager.GetString("AboutBoxTitle", resourceCulture);
            }
        }
        
        internal static string GenErrMsgboxTitle {
            get {
                return ResourceManager.GetString("GenErrMsgboxTitle", resourceCulture);
            }
        }
        
        internal static string MainMsgEnvReset {
            get {
                return ResourceManager.GetString("MainMsgEnvReset", resourceCulture);
            }
        }
        
        internal static string MainStatusAborted {
            get {
                return ResourceManager.GetString("MainStatusAborted", resourceCulture);
            }
        }
        
        internal static string MainStatusDone {
            get {
                return ResourceManager.GetString("MainStatusDone", resourceCulture);
            }
        }
        
        internal static string MainStatusRunning {
            get {
                return ResourceManager.GetString("MainStatusRunning", resourceCulture);
            }
        }
        
        internal static string MainStatusSuspended {
            get {
                return ResourceManager.GetString("MainStatusSuspended", resourceCulture);
            }
        }
        
        internal static string PrecErrInvalidDefPrec {
            get {
                return ResourceManager.GetString("PrecErrInvalidDefPrec", resourceCulture);
            }
        }
        
        internal static string PrecMsgInvalidDefPrec {
            get {
                return ResourceManager.GetString("PrecMsgInvalidDefPrec", resourceCulture);
            }
        }
        
        internal static string ThreadErrRunning {
            get {
                return ResourceManager.GetString("ThreadErrRunning", resourceCulture);
            }
        }
        
        internal static string ThreadMsgRecOvflow {
            get {
                return ResourceManager.GetString("ThreadMsgRecOvflow", resourceCulture);
            }
        }
        
        internal static string ThreadMsgSynErrR {
            get {
                return ResourceManager.GetString("ThreadMsgSynErrR", resourceCulture);
            }
        }
        
        internal static string ThreadResultBrkFmtL {
            get {
                return ResourceManager.GetString("ThreadResultBrkFmtL", resourceCulture);
            }
        }
        
        internal static string ThreadResultBrkFmtN {
            get {
                return ResourceManager.GetString("ThreadResultBrkFmtN", resourceCulture);
            }
        }
        
        internal static string ThreadResultCntFmtL {
            get {
                return ResourceManager.GetString("ThreadResultCntFmtL", resourceCulture);
            }
        }
        
        internal static string ThreadResultCntFmtN {
            get {
                return ResourceManager.GetString("ThreadResultCntFmtN", resourceCulture);
            }
        }
        
        internal static string ThreadResultErrFmt {
            get {
                return ResourceManager.GetString("ThreadResultErrFmt", resourceCulture);
            }
        }
        
        internal static string ThreadResultNmlFmt {
            get {
                return ResourceManager.GetString("ThreadResultNmlFmt", resourceCulture);
            }
        }
        
        internal static string ThreadResultRtnFmt {
            get {
                return ResourceManager.GetString("ThreadResultRtnFmt", resourceCulture);
            }
        }
    }
}
