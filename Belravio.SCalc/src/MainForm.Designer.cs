namespace Belravio.SCalc
{
	partial class MainForm
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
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
		/// デザイナ サポートに必要なメソッドです。コード エディタでこのメソッドの内容を
		/// 変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.MainMenu mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.環境MenuItem = new System.Windows.Forms.MenuItem();
			this.変数をリセットMenuItem = new System.Windows.Forms.MenuItem();
			this.デフォルトの精度の設定MenuItem = new System.Windows.Forms.MenuItem();
			System.Windows.Forms.MenuItem ファイルSeparatorMenuItem1 = new System.Windows.Forms.MenuItem();
			this.出力ボックスをクリアMenuItem = new System.Windows.Forms.MenuItem();
			this.入力履歴をクリアMenuItem = new System.Windows.Forms.MenuItem();
			System.Windows.Forms.MenuItem ファイルSeparatorMenuItem2 = new System.Windows.Forms.MenuItem();
			this.終了MenuItem = new System.Windows.Forms.MenuItem();
			this.強制終了MenuItem = new System.Windows.Forms.MenuItem();
			this.ヘルプMenuItem = new System.Windows.Forms.MenuItem();
			this.バージョン情報MenuItem = new System.Windows.Forms.MenuItem();
			this.outputBox = new System.Windows.Forms.TextBox();
			this.execButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.statusLabel = new System.Windows.Forms.Label();
			this.inputBox = new System.Windows.Forms.ComboBox();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.環境MenuItem,
			this.ヘルプMenuItem});
			// 
			// 環境MenuItem
			// 
			this.環境MenuItem.Index = 0;
			this.環境MenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.変数をリセットMenuItem,
			this.デフォルトの精度の設定MenuItem,
			ファイルSeparatorMenuItem1,
			this.出力ボックスをクリアMenuItem,
			this.入力履歴をクリアMenuItem,
			ファイルSeparatorMenuItem2,
			this.終了MenuItem,
			this.強制終了MenuItem});
			resources.ApplyResources(this.環境MenuItem, "環境MenuItem");
			// 
			// 変数をリセットMenuItem
			// 
			this.変数をリセットMenuItem.Index = 0;
			resources.ApplyResources(this.変数をリセットMenuItem, "変数をリセットMenuItem");
			this.変数をリセットMenuItem.Click += new System.EventHandler(this.変数をリセットMenuItem_Click);
			// 
			// デフォルトの精度の設定MenuItem
			// 
			this.デフォルトの精度の設定MenuItem.Index = 1;
			resources.ApplyResources(this.デフォルトの精度の設定MenuItem, "デフォルトの精度の設定MenuItem");
			this.デフォルトの精度の設定MenuItem.Click += new System.EventHandler(this.デフォルトの精度の設定_Click);
			// 
			// ファイルSeparatorMenuItem1
			// 
			ファイルSeparatorMenuItem1.Index = 2;
			resources.ApplyResources(ファイルSeparatorMenuItem1, "ファイルSeparatorMenuItem1");
			// 
			// 出力ボックスをクリアMenuItem
			// 
			this.出力ボックスをクリアMenuItem.Index = 3;
			resources.ApplyResources(this.出力ボックスをクリアMenuItem, "出力ボックスをクリアMenuItem");
			this.出力ボックスをクリアMenuItem.Click += new System.EventHandler(this.出力ボックスをクリア_Click);
			// 
			// 入力履歴をクリアMenuItem
			// 
			this.入力履歴をクリアMenuItem.Index = 4;
			resources.ApplyResources(this.入力履歴をクリアMenuItem, "入力履歴をクリアMenuItem");
			this.入力履歴をクリアMenuItem.Click += new System.EventHandler(this.入力履歴をクリアMenuItem_Click);
			// 
			// ファイルSeparatorMenuItem2
			// 
			ファイルSeparatorMenuItem2.Index = 5;
			resources.ApplyResources(ファイルSeparatorMenuItem2, "ファイルSeparatorMenuItem2");
			// 
			// 終了MenuItem
			// 
			this.終了MenuItem.Index = 6;
			resources.ApplyResources(this.終了MenuItem, "終了MenuItem");
			this.終了MenuItem.Click += new System.EventHandler(this.終了_Click);
			// 
			// 強制終了MenuItem
			// 
			this.強制終了MenuItem.Index = 7;
			resources.ApplyResources(this.強制終了MenuItem, "強制終了MenuItem");
			this.強制終了MenuItem.Click += new System.EventHandler(this.強制終了MenuItem_Click);
			// 
			// ヘルプMenuItem
			// 
			this.ヘルプMenuItem.Index = 1;
			this.ヘルプMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.バージョン情報MenuItem});
			resources.ApplyResources(this.ヘルプMenuItem, "ヘルプMenuItem");
			// 
			// バージョン情報MenuItem
			// 
			this.バージョン情報MenuItem.Index = 0;
			resources.ApplyResources(this.バージョン情報MenuItem, "バージョン情報MenuItem");
			this.バージョン情報MenuItem.Click += new System.EventHandler(this.バージョン情報_Click);
			// 
			// outputBox
			// 
			this.outputBox.AcceptsReturn = true;
			resources.ApplyResources(this.outputBox, "outputBox");
			this.outputBox.Name = "outputBox";
			// 
			// execButton
			// 
			resources.ApplyResources(this.execButton, "execButton");
			this.execButton.Name = "execButton";
			this.execButton.UseVisualStyleBackColor = true;
			this.execButton.Click += new System.EventHandler(this.execButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// statusLabel
			// 
			resources.ApplyResources(this.statusLabel, "statusLabel");
			this.statusLabel.Name = "statusLabel";
			// 
			// inputBox
			// 
			resources.ApplyResources(this.inputBox, "inputBox");
			this.inputBox.DisplayMember = "Source";
			this.inputBox.FormattingEnabled = true;
			this.inputBox.Name = "inputBox";
			// 
			// MainForm
			// 
			this.AcceptButton = this.execButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.inputBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.execButton);
			this.Controls.Add(this.outputBox);
			this.Controls.Add(this.statusLabel);
			this.Menu = mainMenu;
			this.Name = "MainForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.Windows.Forms.TextBox outputBox;
		private System.Windows.Forms.Button execButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.MenuItem 出力ボックスをクリアMenuItem;
		private System.Windows.Forms.MenuItem 終了MenuItem;
		private System.Windows.Forms.MenuItem バージョン情報MenuItem;
		private System.Windows.Forms.MenuItem 環境MenuItem;
		private System.Windows.Forms.MenuItem ヘルプMenuItem;
		private System.Windows.Forms.ComboBox inputBox;
		private System.Windows.Forms.MenuItem 変数をリセットMenuItem;
		private System.Windows.Forms.MenuItem 入力履歴をクリアMenuItem;
		private System.Windows.Forms.MenuItem 強制終了MenuItem;
		private System.Windows.Forms.MenuItem デフォルトの精度の設定MenuItem;
		#endregion
	}
}
