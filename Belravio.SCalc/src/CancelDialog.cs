/*
 * Shows a fixed-size modal prompt whose label and button text come from resources, and reports the
 * user's choice as a DialogResult: the continue button gives Ignore and the abort button gives
 * Abort.
 */
using System.Windows.Forms;

namespace Belravio.SCalc
{
    /// <summary>
    /// ネストが深すぎる場合スクリプトの実行を中止するかどうかを選択することをユーザに求めます。
    /// </summary>
    public class CancelDialog : Form
    {
        System.ComponentModel.IContainer components;

        /// <summary>
        /// Continue is the AcceptButton, so Enter maps to Ignore; abort is the CancelButton, so Esc
        /// or closing the window maps to Abort.
        /// </summary>
        Button continueButton;
        Button abortButton;

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public CancelDialog()
        {
            this.InitializeComponent();
        }

        #region デザイナコード

        /// <summary>
        /// オブジェクトによって使用されているリソースを破棄します。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.Label mainLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CancelDialog));
            this.continueButton = new System.Windows.Forms.Button();
            this.abortButton = new System.Windows.Forms.Button();
            mainLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainLabel
            // 
            resources.ApplyResources(mainLabel, "mainLabel");
            mainLabel.Name = "mainLabel";
            mainLabel.UseMnemonic = false;
            // 
            // continueButton
            // 
            resources.ApplyResources(this.continueButton, "continueButton");
            this.continueButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.continueButton.Name = "continueButton";
            this.continueButton.UseVisualStyleBackColor = true;
            // 
            // abortButton
            // 
            resources.ApplyResources(this.abortButton, "abortButton");
            this.abortButton.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.abortButton.Name = "abortButton";
            this.abortButton.UseVisualStyleBackColor = true;
            // 
            // CancelDialog
            // 
            this.AcceptButton = this.continueButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.abortButton;
            this.Controls.Add(this.abortButton);
            this.Controls.Add(this.continueButton);
            this.Controls.Add(mainLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CancelDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
