/*
 * Fills an about dialog with text taken from assembly attributes and opens the home page when its
 * link is clicked. The constructor first calls InitializeComponent so the labels exist, then sets
 * their text from the attribute properties. Each property reads the executing assembly's custom
 * attributes and falls back when one is missing. The title falls back to the code base file name,
 * and the file version falls back to AssemblyVersion, which reads the script engine's assembly.
 * The other properties fall back to empty strings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Belravio.SScript;

namespace Belravio.SCalc
{
	/// <summary>
	/// AboutBox の概要の説明です。
	/// </summary>
	partial class AboutBox : Form
	{
		public const string HomePage = "http://calculator.example/";

		public AboutBox()
		{
			InitializeComponent();
			
			// The resource string is a format pattern that receives the title as {0}.
			Text = string.Format(Properties.Resources.AboutBoxTitle, AssemblyTitle);
			this.説明Label.Text = AssemblyDescription;
			this.名称Label.Text = string.Format("{0} {1}", AssemblyProduct, AssemblyFileVersion);
			this.内部バージョンLabel.Text = string.Format(Properties.Resources.AboutBoxInternalVer, AssemblyVersion);
			this.著作権Label.Text = AssemblyCopyright;
			// The click handler and tooltip are attached here rather than in the designer code,
			// and the tooltip shows the link target.
			ホームページLabel.LinkClicked += ホームページLabel_LinkClicked;
			toolTip.SetToolTip(ホームページLabel, HomePage);
		}
		
		private void ホームページLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Passing a URL string to Process.Start asks the shell to open it with the default
			// handler.
			Process.Start(HomePage);
		}
		
		#region アセンブリ属性にアクセスするためのプロパティ
		public string AssemblyTitle {
			get {
				object[] att = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
				// A title attribute with an empty string is treated as missing, so the file name
				// of the code base without its extension is shown instead.
				if (att.Length > 0) {
					var titleAttribute = (AssemblyTitleAttribute) att[0];
					if (titleAttribute.Title != "") {
						return titleAttribute.Title;
					}
				}
				return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
			}
		}
		
		public string AssemblyFileVersion {
			get {
				object[] att = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
				if (att.Length > 0) {
					var versionAttribute = (AssemblyFileVersionAttribute) att[0];
					// An empty file version falls back to the engine assembly version, so the name
					// label never ends in a blank version.
					if (versionAttribute.Version != string.Empty) {
						return versionAttribute.Version;
					}
				}
				return AssemblyVersion;
			}
		}
		
		public string AssemblyVersion {
			get {
				// Reads the assembly that contains Belravio.SScript.Environment, so it shows the
				// engine version even when this calculator's own version differs.
				return Assembly.GetAssembly(typeof(Belravio.SScript.Environment)).GetName().Version.ToString();
			}
		}

		public string AssemblyDescription {
			get {
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
				if (attributes.Length == 0) {
					return "";
				}
				return ((AssemblyDescriptionAttribute) attributes[0]).Description;
			}
		}
		
		public string AssemblyProduct {
			get {
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
				if (attributes.Length == 0) {
					return "";
				}
				return ((AssemblyProductAttribute) attributes[0]).Product;
			}
		}
		
		public string AssemblyCopyright {
			get {
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
				if (attributes.Length == 0) {
					return "";
				}
				return ((AssemblyCopyrightAttribute) attributes[0]).Copyright;
			}
		}
		
		public string AssemblyCompany {
			get {
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
				if (attributes.Length == 0) {
					return "";
				}
				return ((AssemblyCompanyAttribute) attributes[0]).Company;
			}
		}
		#endregion
		
	}
}
