/*
 * Bulk-edits encrypted .mcm configuration files in one folder from a single Windows Forms window.
 * Each checkbox marks one setting to change. When Update is clicked, the checked values are read
 * first, then a licence check runs, and then a folder is chosen. Each .mcm file in the folder is
 * decrypted by the LinkMCM object and loaded into one shared XmlDataDocument. The matching XML
 * elements have their text overwritten, and the file is re-encrypted through a temporary file.
 * Progress goes to the status rich text box, and the first error is shown in a message box and
 * ends the run.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using com.alrerel.mcm.BRANELOR;

namespace ConfigEditor
{
	/// <summary>
	/// This is the single window, holding one checkbox/value pair per configurable setting plus a
	/// status log.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Each checkbox field below pairs with the text box or combo beside it.
		/// Update_button_Click reads the paired control only when the box is checked, so an
		/// unchecked box leaves that setting untouched in every file.
		/// </summary>
		private System.Windows.Forms.CheckBox domain_checkbox;
		private System.Windows.Forms.CheckBox user_checkbox;
		private System.Windows.Forms.CheckBox password_checkbox;
		private System.Windows.Forms.CheckBox interface_checkbox;
		private System.Windows.Forms.CheckBox voice_gateway_server_checkbox;
		/// <summary>
		/// The combo is read through Text, not SelectedItem. If its box is checked but nothing is
		/// chosen, the placeholder "select one" is the text written into the files.
		/// </summary>
		private System.Windows.Forms.ComboBox voice_gateway_server_combo;
		private System.Windows.Forms.ComboBox interface_combo;
		private System.Windows.Forms.TextBox domain_text;
		private System.Windows.Forms.TextBox user_text;
		private System.Windows.Forms.TextBox password_text;
		private System.Windows.Forms.Label instructions;
		private System.Windows.Forms.Button Update_button;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.Button erase_button;
		private System.Windows.Forms.CheckBox Init_speech_interface_checkBox;
		private System.Windows.Forms.TextBox voice_gateway_password_textBox;
		private System.Windows.Forms.TextBox voice_gateway_user_textBox;
		private System.Windows.Forms.TextBox voice_gateway_domain_textBox;
		private System.Windows.Forms.CheckBox voice_gateway_password_checkBox;
		private System.Windows.Forms.CheckBox voice_gateway_user_checkBox;
		private System.Windows.Forms.CheckBox voice_gateway_domain_checkBox;
		/// <summary>
		/// This box is read-only, so its text stays the placeholder set in InitializeComponent.
		/// </summary>
		private System.Windows.Forms.TextBox interface_file_textBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// All controls and both click handlers are created and wired by InitializeComponent before
		/// the form is shown.
		/// </summary>
		public Form1()
		{
			InitializeComponent();
		}

		/// <summary>
		/// components is never assigned after its null initializer, so the child controls are
		/// released by the base Form.Dispose call.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.instructions = new System.Windows.Forms.Label();
			this.domain_checkbox = new System.Windows.Forms.CheckBox();
			this.user_checkbox = new System.Windows.Forms.CheckBox();
			this.password_checkbox = new System.Windows.Forms.CheckBox();
			this.interface_checkbox = new System.Windows.Forms.CheckBox();
			this.voice_gateway_server_checkbox = new System.Windows.Forms.CheckBox();
			this.voice_gateway_server_combo = new System.Windows.Forms.ComboBox();
			this.interface_combo = new System.Windows.Forms.ComboBox();
			this.domain_text = new System.Windows.Forms.TextBox();
			this.user_text = new System.Windows.Forms.TextBox();
			this.password_text = new System.Windows.Forms.TextBox();
			this.Update_button = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.erase_button = new System.Windows.Forms.Button();
			this.interface_file_textBox = new System.Windows.Forms.TextBox();
			this.Init_speech_interface_checkBox = new System.Windows.Forms.CheckBox();
			this.voice_gateway_password_textBox = new System.Windows.Forms.TextBox();
			this.voice_gateway_user_textBox = new System.Windows.Forms.TextBox();
			this.voice_gateway_domain_textBox = new System.Windows.Forms.TextBox();
			this.voice_gateway_password_checkBox = new System.Windows.Forms.CheckBox();
			this.voice_gateway_user_checkBox = new System.Windows.Forms.CheckBox();
			this.voice_gateway_domain_checkBox = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// instructions
			// 
			this.instructions.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.instructions.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.instructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.instructions.Location = new System.Drawing.Point(8, 16);
			this.instructions.Name = "instructions";
			this.instructions.Size = new System.Drawing.Size(376, 23);
			this.instructions.TabIndex = 3;
			this.instructions.Text = "Select Values, Modify and Click Update to Browse Directory";
			// 
			// domain_checkbox
			// 
			this.domain_checkbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.domain_checkbox.Location = new System.Drawing.Point(16, 80);
			this.domain_checkbox.Name = "domain_checkbox";
			this.domain_checkbox.Size = new System.Drawing.Size(152, 24);
			this.domain_checkbox.TabIndex = 5;
			this.domain_checkbox.Text = "App Server Domain";
			// 
			// user_checkbox
			// 
			this.user_checkbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.user_checkbox.Location = new System.Drawing.Point(16, 112);
			this.user_checkbox.Name = "user_checkbox";
			this.user_checkbox.Size = new System.Drawing.Size(152, 24);
			this.user_checkbox.TabIndex = 6;
			this.user_checkbox.Text = "App Server User";
			// 
			// password_checkbox
			// 
			this.password_checkbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.password_checkbox.Location = new System.Drawing.Point(16, 144);
			this.password_checkbox.Name = "password_checkbox";
			this.password_checkbox.Size = new System.Drawing.Size(152, 24);
			this.password_checkbox.TabIndex = 7;
			this.password_checkbox.Text = "App Server Password";
			// 
			// interface_checkbox
			// 
			this.interface_checkbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.interface_checkbox.Location = new System.Drawing.Point(16, 176);
			this.interface_checkbox.Name = "interface_checkbox";
			this.interface_checkbox.Size = new System.Drawing.Size(152, 24);
			this.interface_checkbox.TabIndex = 8;
			this.interface_checkbox.Text = "Interface Log";
			// 
			// voice_gateway_server_checkbox
			// 
			this.voice_gateway_server_checkbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.voice_gateway_server_checkbox.Location = new System.Drawing.Point(16, 48);
			this.voice_gateway_server_checkbox.Name = "voice_gateway_server_checkbox";
			this.voice_gateway_server_checkbox.Size = new System.Drawing.Size(152, 24);
			this.voice_gateway_server_checkbox.TabIndex = 9;
			this.voice_gateway_server_checkbox.Text = "Voice Gateway Server";
			// 
			// voice_gateway_server_combo
			// 
			this.voice_gateway_server_combo.Items.AddRange(new object[] {
																			"envox",
																			"genesys",
																			"microsoft",
																			"sandcherry",
																			"vocalocity",
																			"vocomo",
																			"voicegenie"});
			this.voice_gateway_server_combo.Location = new System.Drawing.Point(168, 48);
			this.voice_gateway_server_combo.Name = "voice_gateway_server_combo";
			this.voice_gateway_server_combo.Size = new System.Drawing.Size(160, 21);
			this.voice_gateway_server_combo.TabIndex = 10;
			this.voice_gateway_server_combo.Text = "select one";
			// 
			// interface_combo
			// 
			this.interface_combo.Items.AddRange(new object[] {
																 "accumulate",
																 "increment",
																 "none"});
			this.interface_combo.Location = new System.Drawing.Point(168, 176);
			this.interface_combo.Name = "interface_combo";
			this.interface_combo.Size = new System.Drawing.Size(160, 21);
			this.interface_combo.TabIndex = 11;
			this.interface_combo.Text = "select one";
			// 
			// domain_text
			// 
			this.domain_text.Location = new System.Drawing.Point(168, 80);
			this.domain_text.Name = "domain_text";
			this.domain_text.Size = new System.Drawing.Size(136, 20);
			this.domain_text.TabIndex = 12;
			this.domain_text.Text = "";
			// 
			// user_text
			// 
			this.user_text.Location = new System.Drawing.Point(168, 112);
			this.user_text.Name = "user_text";
			this.user_text.Size = new System.Drawing.Size(136, 20);
			this.user_text.TabIndex = 13;
			this.user_text.Text = "";
			// 
			// password_text
			// 
			this.password_text.Location = new System.Drawing.Point(168, 144);
			this.password_text.Name = "password_text";
			this.password_text.Size = new System.Drawing.Size(136, 20);
			this.password_text.TabIndex = 14;
			this.password_text.Text = "";
			// 
			// Update_button
			// 
			this.Update_button.BackColor = System.Drawing.SystemColors.Desktop;
			this.Update_button.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.Update_button.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.Update_button.Location = new System.Drawing.Point(24, 344);
			this.Update_button.Name = "Update_button";
			this.Update_button.Size = new System.Drawing.Size(304, 23);
			this.Update_button.TabIndex = 16;
			this.Update_button.Text = "Update All MCM Files in Selected Directory";
			this.Update_button.Click += new System.EventHandler(this.Update_button_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.erase_button,
																					this.richTextBox1});
			this.groupBox1.Location = new System.Drawing.Point(8, 384);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(352, 184);
			this.groupBox1.TabIndex = 19;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Status View";
			// 
			// richTextBox1
			// 
			this.richTextBox1.Location = new System.Drawing.Point(16, 16);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.Size = new System.Drawing.Size(304, 128);
			this.richTextBox1.TabIndex = 18;
			this.richTextBox1.Text = "";
			// 
			// erase_button
			// 
			this.erase_button.BackColor = System.Drawing.Color.Teal;
			this.erase_button.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.erase_button.Location = new System.Drawing.Point(200, 152);
			this.erase_button.Name = "erase_button";
			this.erase_button.Size = new System.Drawing.Size(120, 23);
			this.erase_button.TabIndex = 19;
			this.erase_button.Text = "Erase Status View";
			this.erase_button.Click += new System.EventHandler(this.erase_button_Click);
			// 
			// interface_file_textBox
			// 
			this.interface_file_textBox.Location = new System.Drawing.Point(168, 208);
			this.interface_file_textBox.Name = "interface_file_textBox";
			this.interface_file_textBox.ReadOnly = true;
			this.interface_file_textBox.Size = new System.Drawing.Size(136, 20);
			this.interface_file_textBox.TabIndex = 21;
			this.interface_file_textBox.Text = "(use application name)";
			// 
			// Init_speech_interface_checkBox
			// 
			this.Init_speech_interface_checkBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.Init_speech_interface_checkBox.Location = new System.Drawing.Point(16, 208);
			this.Init_speech_interface_checkBox.Name = "Init_speech_interface_checkBox";
			this.Init_speech_interface_checkBox.Size = new System.Drawing.Size(152, 24);
			this.Init_speech_interface_checkBox.TabIndex = 20;
			this.Init_speech_interface_checkBox.Text = "Init Speech Interface File";
			// 
			// voice_gateway_password_textBox
			// 
			this.voice_gateway_password_textBox.Location = new System.Drawing.Point(168, 304);
			this.voice_gateway_password_textBox.Name = "voice_gateway_password_textBox";
			this.voice_gateway_password_textBox.Size = new System.Drawing.Size(136, 20);
			this.voice_gateway_password_textBox.TabIndex = 27;
			this.voice_gateway_password_textBox.Text = "";
			// 
			// voice_gateway_user_textBox
			// 
			this.voice_gateway_user_textBox.Location = new System.Drawing.Point(168, 272);
			this.voice_gateway_user_textBox.Name = "voice_gateway_user_textBox";
			this.voice_gateway_user_textBox.Size = new System.Drawing.Size(136, 20);
			this.voice_gateway_user_textBox.TabIndex = 26;
			this.voice_gateway_user_textBox.Text = "";
			// 
			// voice_gateway_domain_textBox
			// 
			this.voice_gateway_domain_textBox.Location = new System.Drawing.Point(168, 240);
			this.voice_gateway_domain_textBox.Name = "voice_gateway_domain_textBox";
			this.voice_gateway_domain_textBox.Size = new System.Drawing.Size(136, 20);
			this.voice_gateway_domain_textBox.TabIndex = 25;
			this.voice_gateway_domain_textBox.Text = "";
			// 
			// voice_gateway_password_checkBox
			// 
			this.voice_gateway_password_checkBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.voice_gateway_password_checkBox.Location = new System.Drawing.Point(16, 304);
			this.voice_gateway_password_checkBox.Name = "voice_gateway_password_checkBox";
			this.voice_gateway_password_checkBox.Size = new System.Drawing.Size(152, 24);
			this.voice_gateway_password_checkBox.TabIndex = 24;
			this.voice_gateway_password_checkBox.Text = "Voice Gateway Password";
			// 
			// voice_gateway_user_checkBox
			// 
			this.voice_gateway_user_checkBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.voice_gateway_user_checkBox.Location = new System.Drawing.Point(16, 272);
			this.voice_gateway_user_checkBox.Name = "voice_gateway_user_checkBox";
			this.voice_gateway_user_checkBox.Size = new System.Drawing.Size(152, 24);
			this.voice_gateway_user_checkBox.TabIndex = 23;
			this.voice_gateway_user_checkBox.Text = "Voice Gateway User";
			// 
			// voice_gateway_domain_checkBox
			// 
			this.voice_gateway_domain_checkBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.voice_gateway_domain_checkBox.Location = new System.Drawing.Point(16, 240);
			this.voice_gateway_domain_checkBox.Name = "voice_gateway_domain_checkBox";
			this.voice_gateway_domain_checkBox.Size = new System.Drawing.Size(152, 24);
			this.voice_gateway_domain_checkBox.TabIndex = 22;
			this.voice_gateway_domain_checkBox.Text = "Voice Gateway Domain";
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Bisque;
			this.ClientSize = new System.Drawing.Size(400, 578);
			this.Controls.Add(this.voice_gateway_password_textBox);
			this.Controls.Add(this.voice_gateway_user_textBox);
			this.Controls.Add(this.voice_gateway_domain_textBox);
			this.Controls.Add(this.voice_gateway_password_checkBox);
			this.Controls.Add(this.voice_gateway_user_checkBox);
			this.Controls.Add(this.voice_gateway_domain_checkBox);
			this.Controls.Add(this.interface_file_textBox);
			this.Controls.Add(this.Init_speech_interface_checkBox);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.Update_button);
			this.Controls.Add(this.password_text);
			this.Controls.Add(this.user_text);
			this.Controls.Add(this.domain_text);
			this.Controls.Add(this.interface_combo);
			this.Controls.Add(this.voice_gateway_server_combo);
			this.Controls.Add(this.voice_gateway_server_checkbox);
			this.Controls.Add(this.interface_checkbox);
			this.Controls.Add(this.password_checkbox);
			this.Controls.Add(this.user_checkbox);
			this.Controls.Add(this.domain_checkbox);
			this.Controls.Add(this.instructions);
			this.Name = "Form1";
			this.Text = "MCM Global Configuration Editor";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop until the window closes. The STAThread attribute on Main gives
			// the single-threaded apartment that the shell-based FolderBrowserDialog needs.
			Application.Run(new Form1());
		}
   
        /// <summary>
        /// Each checked box's value is captured before any file is touched. Every .mcm file in the
        /// chosen folder is then decrypted, edited and re-encrypted in turn.
        /// </summary>
        private void Update_button_Click(object sender, System.EventArgs e)
        {
            // This is reused: it first holds the decrypted XML text of a file and later the status
            // message for that file.
            string line;
            string domain=null;
            string user=null;
            string password=null;
            string vg_server=null;
            string iface=null;
            string vg_domain=null;
            string vg_user=null;
            string vg_password=null;
            string init_interface_file=null;  

            iface=null;
            vg_password=null;
            vg_user=null;
            vg_domain=null;
            init_interface_file=null;
            vg_server=null;
            password=null;
            user=null;
            domain=null;
            
            // Every value is read here, before the licence check and the folder dialog. Edits made
            // to the form after this point do not reach this run.
            if(domain_checkbox.Checked)
            {
                  domain=domain_text.Text;
            }
            if(user_checkbox.Checked)
            {
                  user=user_text.Text;
            }
            if(password_checkbox.Checked)
            {
                  password=password_text.Text;
            }
            if(voice_gateway_server_checkbox.Checked)
            {
                  vg_server=voice_gateway_server_combo.Text;
            }
            if(interface_checkbox.Checked)
            {
                  iface=interface_combo.Text;
            }
            if(voice_gateway_domain_checkBox.Checked)
            {
                  vg_domain=voice_gateway_domain_textBox.Text; 
            }
            if(voice_gateway_user_checkBox.Checked)
            {
                  vg_user=voice_gateway_user_textBox.Text;
            }
            if(voice_gateway_password_checkBox.Checked)
            {
                  vg_password=voice_gateway_password_textBox.Text; 
            }
            if(Init_speech_interface_checkBox.Checked)
            {
                  init_interface_file=interface_file_textBox.Text;
            }
                  
       
            // The wait cursor is shown while the licence object is built and checked.
            Cursor.Current = Cursors.WaitCursor;  
            OpenFileDialog dialog = new OpenFileDialog();
            FolderBrowserDialog folderbrowserdialog1 = new FolderBrowserDialog();
            // Hiding the new-folder button and rooting at My Computer lets the user pick any
            // existing folder on any drive.
            folderbrowserdialog1.ShowNewFolderButton = false;
            folderbrowserdialog1.RootFolder = System.Environment.SpecialFolder.MyComputer;
            folderbrowserdialog1.Description="Select the directory in which all MCM projects will be updated.";
   
            
            // init interface object
            LinkMCM30.LinkMCM my_linker=new LinkMCM30.LinkMCM();
            // The Interface object is given the speech interface type "html" and handed to the
            // licence object's Init before CheckLicense is called.
            Interface branelor=new Interface();
            branelor.mSpeechInterfaceType="html";
            ServerLicense my_license=new ServerLicense();
            my_license.Init(branelor);
            string temp;
            // CheckLicense is given an empty string, and its reply is tested by substring below.
            temp=my_license.CheckLicense("");
            // The licence passes if "ok" appears anywhere in the response. On failure the run
            // stops before the folder is chosen.
            if (temp.IndexOf("ok")<0)
            {
                  // No line break is added, so the next status text appended starts on the same
                  // line.
                  richTextBox1.AppendText("Invalid License to run MCM");
                  return;
            }

            // One document object is shared by every file in the loop below, which is why it is
            // emptied after each file.
            XmlDataDocument doc= new XmlDataDocument();
            // With no resolver, external resources referenced by the decrypted XML are not
            // fetched.
            doc.XmlResolver=null;
            // If the user cancels the dialog, nothing is read or written and no status text is
            // appended.
            DialogResult a=folderbrowserdialog1.ShowDialog();
            if(a==DialogResult.OK)
            {   
                  // Decrypt below receives only the bare file name, so it resolves against this
                  // process-wide current directory, which stays changed after the run.
                  Environment.CurrentDirectory=folderbrowserdialog1.SelectedPath;
                  // The listing is taken from the current directory, which was just set to the
                  // selected folder.
                  System.IO.DirectoryInfo Directory_info = new System.IO.DirectoryInfo(Environment.CurrentDirectory);

                  // GetFiles lists only the top level of the folder, and EndsWith here is
                  // case-sensitive, so a name ending ".MCM" is skipped.
                  foreach (System.IO.FileInfo File_info in Directory_info.GetFiles())
                  if(File_info.Name.EndsWith(".mcm"))
                  {

                        // This holds the XPath currently being written, so that the catch block
                        // can name it in the error message.
                        string path_string;
                        // This is reset per file, so a failure in Decrypt or LoadXml reports an
                        // empty search path.
                        path_string="";
                        // One try block covers decryption, every edit and the save for this file.
                        try
                        {   
                              // The plain name works only because the current directory was set to
                              // the chosen folder above.
                              line=my_linker.DecryptMCMFile(File_info.Name).OuterXml;
                              //  load the decrypted mcm file into the xml object                              
                              doc.LoadXml(line);
                                    
                              // This records whether any selected element existed in this file. It
                              // decides whether the file is saved.
                              bool changed;
                              changed=false;

                              // A null value means the box was unchecked and the setting is left
                              // alone. A checked box with an empty text box writes empty text.
                              // SelectSingleNode returns only the first match, so only the first
                              // app_server in the list is changed.
                              if(domain!=null)
                              {
                                   // The leading // lets the path match an app_server_list element
                                   // at any depth in the document.
                                   path_string="//app_server_list/app_server/app_server_domain";
                                   if(doc.SelectSingleNode(path_string)!=null)
                                   {
                                    
                                          doc.SelectSingleNode(path_string).InnerText=domain;
                                          changed=true;
                                   }
                              }
                              
                              if(user!=null)
                              {
                                    path_string="//app_server_list/app_server/app_server_user";
                                    if(doc.SelectSingleNode(path_string)!=null)
                                    {
                                    
                                          doc.SelectSingleNode(path_string).InnerText=user;
                                          changed=true;
                                    }
                              }
                              
                              if(password!=null)
                              {
                                    path_string="//app_server_list/app_server/app_server_password";
                                    if(doc.SelectSingleNode(path_string)!=null)
                                    {
                                    
                                          doc.SelectSingleNode(path_string).InnerText=password;
                                          changed=true;
                                    }
                              }
                              
                              if(vg_server!=null)
                              {
                                    // This matches the first voice_gateway_server element anywhere
                                    // in the document, whatever its parent.
                                    path_string="//voice_gateway_server";
                                    if(doc.SelectSingleNode(path_string)!=null)
                                    {
                                    
                                          doc.SelectSingleNode(path_string).InnerText=vg_server;
                                          changed=true;
                                    }
                              }
                              
                              if(iface!=null)
                              {
                                    // The value written is whatever the interface combo shows: one
                                    // of "accumulate", "increment" or "none", or text the user
                                    // typed.
                                    path_string="//interface_log";
                                    if(doc.SelectSingleNode(path_string)!=null)
                                    {
                                    
                                          doc.SelectSingleNode(path_string).InnerText=iface;
                                          changed=true;
                                    }
                              }
                              
    
                              if(init_interface_file!=null)
                              {
                                    path_string="//init_speech_interface_file";
                                    if(doc.SelectSingleNode(path_string)!=null)
                                    {
                                    
                                          // The box's text is never used. The value is built from
                                          // application_name, so "billing" becomes "billing.vxml".
                                          // A file with no application_name node throws here, and
                                          // the error reports this path.
                                          doc.SelectSingleNode(path_string).InnerText=doc.SelectSingleNode("//application_name").InnerText + ".vxml";
                                          changed=true;
                                    }
                              }

                              if(vg_domain!=null)
                              {
                                    // The three voice gateway settings below follow the same
                                    // pattern as the app server ones: a null value is skipped, and
                                    // only the first match is overwritten.
                                    path_string="//voice_gateway_domain";
                                    if(doc.SelectSingleNode(path_string)!=null)
                                    {
                                    
                                          doc.SelectSingleNode(path_string).InnerText=vg_domain;
                                          changed=true;
                                    }
                              }
                              if(vg_user!=null)
                              {
                                    path_string="//voice_gateway_user";
                                    if(doc.SelectSingleNode(path_string)!=null)
                                    {
                                    
                                          doc.SelectSingleNode(path_string).InnerText=vg_user;
                                          changed=true;
                                    }
                              }
                              if(vg_password!=null)
                              {
                                    path_string="//voice_gateway_password";
                                    if(doc.SelectSingleNode(path_string)!=null)
                                    {
                                    
                                          doc.SelectSingleNode(path_string).InnerText=vg_password;
                                          changed=true;
                                    }
                                    
                              }

                              // This is set whenever a selected node exists, even if its value was
                              // already equal. Files with none of the selected nodes are neither
                              // rewritten nor reported.
                              if(changed)
                              {
                                    // The new content is written beside the file first, so a failed
                                    // write leaves the file as it was; then it takes the file's place.
                                    my_linker.SaveMCMFile(doc,File_info.FullName+".tmp");
                                    // The original is deleted first because File.Move throws when
                                    // the destination already exists. Only then can the .tmp file
                                    // take the original name.
                                    File_info.Delete();
                                    System.IO.File.Move(File_info.FullName+".tmp",File_info.FullName);
                                    // The trailing newline gives each updated file its own line in
                                    // the status view.
                                    line=File_info.Name + " has been updated.\n";
                                    richTextBox1.AppendText(line);       
                                    
                                    
                                    
                              }
                              // One document is reused for every file, so it is emptied before the
                              // next load.
                              doc.RemoveAll();
                         
                        }
                        catch (Exception x)
                        {
                              // The first failure ends the whole run. Files already rewritten stay
                              // rewritten, later files are never opened, and "Updates are done."
                              // is not appended.
                              MessageBox.Show("Error: could not configure " + File_info.Name +" searching for "+ path_string +" : " + x.Message);  
                              return;                       
                        }
                  } // end if file ends in .mcm


                  

                  // This is appended once the loop finishes without error, even when the folder
                  // held no .mcm files or none of them needed a change.
                  richTextBox1.AppendText("Updates are done.");
            }
           

        }

        /// <summary>
        /// Wired to Load in InitializeComponent, but the handler does nothing.
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e)
        {
        
        }

        private void erase_button_Click(object sender, System.EventArgs e)
        {
                // Clears only the status text. Files already rewritten are unaffected.
                richTextBox1.Clear();
        }	

	}
}
