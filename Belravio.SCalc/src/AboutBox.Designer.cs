namespace Belravio.SCalc
{
	partial class AboutBox
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Windows フォーム デザイナで生成されたコード
		
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
			this.説明Label = new System.Windows.Forms.Label();
			this.名称Label = new System.Windows.Forms.Label();
			this.著作権Label = new System.Windows.Forms.Label();
			this.OKButton = new System.Windows.Forms.Button();
			this.ホームページLabel = new System.Windows.Forms.LinkLabel();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.内部バージョンLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// 説明Label
			// 
			resources.ApplyResources(this.説明Label, "説明Label");
			this.説明Label.Name = "説明Label";
			// 
			// 名称Label
			// 
			resources.ApplyResources(this.名称Label, "名称Label");
			this.名称Label.Name = "名称Label";
			// 
			// 著作権Label
			// 
			resources.ApplyResources(this.著作権Label, "著作権Label");
			this.著作権Label.Name = "著作権Label";
			// 
			// OKButton
			// 
			resources.ApplyResources(this.OKButton, "OKButton");
			this.OKButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.OKButton.Name = "OKButton";
			this.OKButton.UseVisualStyleBackColor = true;
			// 
			// ホームページLabel
			// 
			resources.ApplyResources(this.ホームページLabel, "ホームページLabel");
			this.ホームページLabel.Name = "ホームページLabel";
			this.ホームページLabel.TabStop = true;
			// 
			// 内部バージョンLabel
			// 
			resources.ApplyResources(this.内部バージョンLabel, "内部バージョンLabel");
			this.内部バージョンLabel.Name = "内部バージョンLabel";
			// 
			// AboutBox
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.OKButton;
			this.Controls.Add(this.内部バージョンLabel);
			this.Controls.Add(this.ホームページLabel);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.著作権Label);
			this.Controls.Add(this.名称Label);
			this.Controls.Add(this.説明Label);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.Windows.Forms.Label 説明Label;
		private System.Windows.Forms.Label 名称Label;
		private System.Windows.Forms.Label 著作権Label;
		private System.Windows.Forms.Button OKButton;
		private System.Windows.Forms.LinkLabel ホームページLabel;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Label 内部バージョンLabel;
		#endregion
	}
}
