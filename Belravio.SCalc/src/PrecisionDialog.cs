/*
 * Edits a default precision as text while keeping the current value as a double. Setting
 * DefaultPrecision validates the value and writes its text into the box. When the form closes with
 * OK, FormClosing parses the text back and either stores it or warns and keeps the dialog open.
 * Accepted values are above zero and at most 1e+08.
 */
using System;
using System.Windows.Forms;

using Belravio.SScript;

namespace Belravio.SCalc
{
    /// <summary>
    /// デフォルトの精度を指定するためのダイアログウィンドウです。
    /// </summary>
    class PrecisionDialog : Form
    {
        System.ComponentModel.IContainer components;

        TextBox precisionTextBox;
        Button okButton;
        Button cancelButton;

        /// <summary>
        /// Starts at 15.0; the text box stays empty until the setter runs, because
        /// InitializeComponent does not fill it from this field.
        /// </summary>
        double defaultPrecision = 15.0;

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public PrecisionDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// デフォルトの精度として指定可能かどうかを取得します。
        /// </summary>
        /// <param name="prec">精度。</param>
        /// <returns><paramref name="prec"/> デフォルトの精度として指定可能であれば true。</returns>
        static bool IsValidPrecision(double prec)
        {
            // Zero and negatives fail and the upper bound passes, so 1e+08 is valid and 0.0 is
            // not. NaN fails both comparisons.
            return 0.0 < prec && prec <= 1e+08;
        }

        /// <summary>
        /// デフォルトの精度を取得/設定します。
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">デフォルトの精度として指定できない値が代入されました。</exception>
        public double DefaultPrecision
        {
            get { return this.defaultPrecision; }
            set
            {
                if (!IsValidPrecision(value))
                    throw new ArgumentOutOfRangeException("value", value,
                        Belravio.SCalc.Properties.Resources.PrecErrInvalidDefPrec);

                this.defaultPrecision = value;
                // The "r" format keeps enough digits that parsing this text back yields the same
                // double.
                this.precisionTextBox.Text = value.ToString("r");
            }
        }

        void PrecisionDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel, including closing by the window's close box, skips validation and leaves the
            // stored value unchanged.
            if (this.DialogResult == DialogResult.OK) {
                double newDefPrecison;
                if (!double.TryParse(this.precisionTextBox.Text, out newDefPrecison) ||
                        !IsValidPrecision(newDefPrecison)) {
                    MessageBox.Show(this, string.Format(Belravio.SCalc.Properties.Resources.PrecMsgInvalidDefPrec,
                        1e+08), Belravio.SCalc.Properties.Resources.GenErrMsgboxTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Cancelling the close keeps the dialog open so the text can be corrected;
                    // defaultPrecision keeps its previous value.
                    e.Cancel = true;
                } else {
                    this.defaultPrecision = newDefPrecison;
                }
            }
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
            System.Windows.Forms.Label デフォルトの精度Label;
            System.Windows.Forms.Label 桁Label;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrecisionDialog));
            this.precisionTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            デフォルトの精度Label = new System.Windows.Forms.Label();
            桁Label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // デフォルトの精度Label
            // 
            resources.ApplyResources(デフォルトの精度Label, "デフォルトの精度Label");
            デフォルトの精度Label.Name = "デフォルトの精度Label";
            // 
            // 桁Label
            // 
            resources.ApplyResources(桁Label, "桁Label");
            桁Label.Name = "桁Label";
            桁Label.UseMnemonic = false;
            // 
            // precisionTextBox
            // 
            resources.ApplyResources(this.precisionTextBox, "precisionTextBox");
            this.precisionTextBox.Name = "precisionTextBox";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // PrecisionDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(桁Label);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.precisionTextBox);
            this.Controls.Add(デフォルトの精度Label);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrecisionDialog";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PrecisionDialog_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
