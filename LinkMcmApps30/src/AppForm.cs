/*
 * A Windows Forms tool that links project files and shows the XML that each link returns. The
 * window links either one chosen file, or every matching file in a chosen folder after a licence
 * check on each file. Both paths use a single linker and interface object that the constructor
 * creates. The install home is read from the registry, and the file and folder dialogs start from
 * that home.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using com.alrerel.mcm.BRANELOR;
using Microsoft.Win32;

namespace LinkMcmApps30
{
	/// <summary>
	/// Main window: links one project file or every project file in a folder and logs each linked
	/// result.
	/// </summary>
	public class AppForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button LinkMcFileButton;
		private System.Windows.Forms.Button LinkMcmDirectoryButton;
		private System.Windows.Forms.RichTextBox LogTextBox;
		private System.Windows.Forms.Button EraseButton;

        /// <summary>
        /// Created once in the constructor and reused for every link from either button.
        /// </summary>
        protected LinkMCM30.LinkMCM oLinkMCM;
        /// <summary>
        /// Passed to each ServerLicense before its check; its speech interface type is set to
        /// "html" at start-up.
        /// </summary>
        protected com.alrerel.mcm.BRANELOR.Interface oBRANELOR;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Appended to the registry path in GetApplicationHome, so it selects which install's home
        /// is read.
        /// </summary>
        private String BRANELOR_VERSION = "30";

		public AppForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            oLinkMCM = new LinkMCM30.LinkMCM();
            oBRANELOR = new com.alrerel.mcm.BRANELOR.Interface();
            oBRANELOR.mSpeechInterfaceType = "html";
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.LinkMcFileButton = new System.Windows.Forms.Button();
			this.LinkMcmDirectoryButton = new System.Windows.Forms.Button();
			this.EraseButton = new System.Windows.Forms.Button();
			this.LogTextBox = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// LinkMcFileButton
			// 
			this.LinkMcFileButton.BackColor = System.Drawing.Color.LightGoldenrodYellow;
			this.LinkMcFileButton.Location = new System.Drawing.Point(8, 8);
			this.LinkMcFileButton.Name = "LinkMcFileButton";
			this.LinkMcFileButton.Size = new System.Drawing.Size(104, 23);
			this.LinkMcFileButton.TabIndex = 0;
			this.LinkMcFileButton.Text = "Link MCM File";
			this.LinkMcFileButton.Click += new System.EventHandler(this.LinkMcFileButton_Click);
			// 
			// LinkMcmDirectoryButton
			// 
			this.LinkMcmDirectoryButton.BackColor = System.Drawing.Color.LightGoldenrodYellow;
			this.LinkMcmDirectoryButton.Location = new System.Drawing.Point(128, 8);
			this.LinkMcmDirectoryButton.Name = "LinkMcmDirectoryButton";
			this.LinkMcmDirectoryButton.Size = new System.Drawing.Size(120, 23);
			this.LinkMcmDirectoryButton.TabIndex = 1;
			this.LinkMcmDirectoryButton.Text = "Link MCM Directory";
			this.LinkMcmDirectoryButton.Click += new System.EventHandler(this.LinkMcmDirectoryButton_Click);
			// 
			// EraseButton
			// 
			this.EraseButton.BackColor = System.Drawing.Color.LightGoldenrodYellow;
			this.EraseButton.Location = new System.Drawing.Point(384, 8);
			this.EraseButton.Name = "EraseButton";
			this.EraseButton.Size = new System.Drawing.Size(104, 23);
			this.EraseButton.TabIndex = 2;
			this.EraseButton.Text = "Erase";
			this.EraseButton.Click += new System.EventHandler(this.EraseButton_Click);
			// 
			// LogTextBox
			// 
			this.LogTextBox.Location = new System.Drawing.Point(8, 40);
			this.LogTextBox.Name = "LogTextBox";
			this.LogTextBox.Size = new System.Drawing.Size(480, 216);
			this.LogTextBox.TabIndex = 3;
			this.LogTextBox.Text = "";
			// 
			// AppForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.ClientSize = new System.Drawing.Size(496, 266);
			this.Controls.Add(this.LogTextBox);
			this.Controls.Add(this.EraseButton);
			this.Controls.Add(this.LinkMcmDirectoryButton);
			this.Controls.Add(this.LinkMcFileButton);
			this.Name = "Form1";
			this.Text = "Link MCM Applications";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The open-file and folder dialogs need a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new AppForm());
		}

        private void LinkMcFileButton_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dlog = new OpenFileDialog();
            // GetApplicationHome already ends in a backslash, so "applications" is appended with
            // no separator.
            dlog.InitialDirectory = GetApplicationHome() + "applications";
            dlog.Filter = "MCM files (*.mcm)|*.mcm";

            if (dlog.ShowDialog() == DialogResult.OK)
            {
                String sFilename = dlog.FileName;
                // For "C:\apps\x.mcm", LastIndexOf returns 7 and i is 8, so the substring is
                // "x.mcm"; with no backslash, i is 0 and the whole name is kept.
                int i = sFilename.LastIndexOf("\\") + 1;
                String sShortFilename = sFilename.Substring(i, sFilename.Length - i);

                XmlDocument oXmlDocument;
                // Unlike the folder path, this path calls Link without a licence check.
                oXmlDocument = oLinkMCM.Link(sFilename);
                StringWriter sw = new StringWriter();
                // The linked XML is serialised to a string so it can be appended to the log as
                // text.
                oXmlDocument.Save(sw);
                LogTextBox.AppendText(sw.ToString());
                LogTextBox.AppendText("\nDone.");
            }
        }

        private void LinkMcmDirectoryButton_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dlog = new OpenFileDialog();
            FolderBrowserDialog folderDlg = new FolderBrowserDialog();
            folderDlg.ShowNewFolderButton = false;
            
            // This sets the process-wide current directory, which then stays on the selected
            // folder after the dialog closes.
            System.Environment.CurrentDirectory = GetApplicationHome() + "\\applications";
            folderDlg.SelectedPath = System.Environment.CurrentDirectory;
            folderDlg.Description =  "Select the directory in which all MCM projects will be linked.";
            DialogResult result = folderDlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                System.Environment.CurrentDirectory = folderDlg.SelectedPath;
                DirectoryInfo di = new DirectoryInfo(System.Environment.CurrentDirectory);
               
                // Only files directly in the chosen folder are linked; subfolders are not
                // searched.
                foreach (FileInfo file in di.GetFiles())
                {
                    // EndsWith here is case-sensitive, so a file ending in ".MCM" is skipped.
                    if (file.Name.EndsWith(".mcm")) 
                    {
                        // A new ServerLicense is created and initialised with the shared interface
                        // for every matching file.
                        ServerLicense oServerLicense = new ServerLicense();
                        oServerLicense.Init(oBRANELOR);
                        // The licence check gets only the short file name, while Link below gets
                        // the full path.
                        if (!oServerLicense.IsServerLicenseOK(file.Name, "link"))
                        {
                            LogTextBox.AppendText("Invalid MCM license.\nDone.");
                            // The first failed licence ends the whole run: files linked before it
                            // stay in the log, and the remaining files are not linked.
                            return;
                        }

                        XmlDocument oXmlDocument = oLinkMCM.Link(file.FullName);
                        StringWriter sw = new StringWriter();
                        oXmlDocument.Save(sw);
                        LogTextBox.AppendText(sw.ToString());
                    }
                }
                // Reached only when every matching file passed its licence check, since a failure
                // returns with its own "Done." message.
                LogTextBox.AppendText("\nDone.");
            }
        }

        public String GetApplicationHome()
        {
            // With BRANELOR_VERSION "30" this opens the subkey ending in "MCM30" under
            // HKEY_LOCAL_MACHINE.
            String regKey = "Software\\Metaphor Solutions\\MCM" + BRANELOR_VERSION;

            // The using statement has no braces, so it covers only the return below, and the key
            // is released after Home is read.
            using (RegistryKey regkey = Registry.LocalMachine.OpenSubKey(regKey))

            // The returned home path always ends in a backslash, so callers append a folder name
            // directly.
            return regkey.GetValue("Home").ToString() + "\\";
        }

        private void EraseButton_Click(object sender, System.EventArgs e)
        {
            // Clears only the log text and leaves the linker and interface state unchanged.
            LogTextBox.Clear();
        }
}
}
