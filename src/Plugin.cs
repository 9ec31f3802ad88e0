/*
 * Visual Studio add-in whose Connect object registers two named commands on the Tools menu during
 * UI setup, reports them as enabled and opens a form when one runs. frmConnString loads and stores
 * the database connection string through the Common singleton. frmMain lists the database tables;
 * for the highlighted table it builds the entity XML and class code through GenerateControl, adds
 * a new item to the selected project and pastes the code in through the clipboard. Connect keeps
 * one frmMain for the session, and the form only hides on close, so that instance is reused.
 * Connect hands it the host DTE before the first Show.
 */
using System;
using System.Windows.Forms;
using Extensibility;
using EnvDTE;
using Microsoft.Office.Core;


namespace DevelopAddin
{
	/// <summary>
	/// The object for implementing an Add-in: Visual Studio creates it and calls it
	/// </summary>
	/// <seealso class='IDTExtensibility2' />
	[System.Runtime.InteropServices.ProgId("DevelopAddin.Connect")]
	public class Connect : Object, Extensibility.IDTExtensibility2, IDTCommandTarget
	{
		/// <summary>
		/// Host object set in OnConnection and handed to frmMain.
		/// </summary>
		private _DTE applicationObject;
		private AddIn addInInstance;
		/// <summary>
		/// Created on the first frmMain command and kept, because closing the form only hides it.
		/// </summary>
		private frmMain mainForm=null;

		/// <summary>
		/// Keeps the host and the add-in; on UI setup puts the two commands on the Tools menu
		/// </summary>
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			this.applicationObject = (_DTE)application;
			this.addInInstance = (AddIn)addInInst;
			if(connectMode == Extensibility.ext_ConnectMode.ext_cm_UISetup)
			{
				CommandBar commandBar = ((_CommandBars)this.applicationObject.CommandBars)["Tools"];
				this.AddCommand(commandBar, "frmMain", "生成实体类", "从数据库表生成实体类文件");
				this.AddCommand(commandBar, "frmConnString", "设定数据库连接字符串", "设定数据库连接字符串");
			}
		}

		/// <summary>
		/// Visual Studio prefixes the registered name with the add-in's ProgId, giving
		/// "DevelopAddin.Connect.frmMain", which is why QueryStatus and Exec compare full names.
		/// The two status flags are separate bits (1 and 2), so their sum equals their OR, 3. The
		/// control is placed at position 1 on the bar.
		/// </summary>
		private void AddCommand(CommandBar commandBar, string name, string buttonText, string tooltip)
		{
			object[] contextGUIDS = new object[] { };
			Command command = this.applicationObject.Commands.AddNamedCommand(this.addInInstance, name, buttonText, tooltip, true, 59, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported+(int)vsCommandStatus.vsCommandStatusEnabled);
			command.AddControl(commandBar, 1);
		}

		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
		}

		public void OnAddInsUpdate(ref System.Array custom)
		{
		}

		public void OnStartupComplete(ref System.Array custom)
		{
		}

		public void OnBeginShutdown(ref System.Array custom)
		{
		}

		/// <summary>
		/// Both commands are always supported and enabled
		/// </summary>
		public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{
			// Other command names leave status as the host passed it.
			if(commandName == "DevelopAddin.Connect.frmMain" || commandName == "DevelopAddin.Connect.frmConnString")
			{
				status = vsCommandStatus.vsCommandStatusSupported|vsCommandStatus.vsCommandStatusEnabled;
			}
		}

		/// <summary>
		/// Shows the main form (one for the session) or the connection string dialog
		/// </summary>
		public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			// Setting handled tells the host the command was consumed; unknown names leave it
			// false.
			if(commandName == "DevelopAddin.Connect.frmMain")
			{
				// DTE must be assigned before the form does any work, because frmMain uses it to
				// find the namespace and to add the file.
				if(this.mainForm == null)
				{
					this.mainForm = new frmMain();
					this.mainForm.DTE = this.applicationObject;
				}
				this.mainForm.Show();
				handled = true;
			}
			else if(commandName == "DevelopAddin.Connect.frmConnString")
			{
				// Each run opens a new modal dialog.
				new frmConnString().ShowDialog();
				handled = true;
			}
		}
	}

	/// <summary>
	/// Dialog to set the database connection string
	/// </summary>
	public class frmConnString : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.TextBox txtConnectionString;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmConnString()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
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
			this.txtConnectionString = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// txtConnectionString
			// 
			this.txtConnectionString.Location = new System.Drawing.Point(0, 40);
			this.txtConnectionString.Multiline = true;
			this.txtConnectionString.Name = "txtConnectionString";
			this.txtConnectionString.Size = new System.Drawing.Size(448, 56);
			this.txtConnectionString.TabIndex = 0;
			this.txtConnectionString.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(80, 112);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(176, 112);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "取消";
			// 
			// btnApply
			// 
			this.btnApply.Location = new System.Drawing.Point(280, 112);
			this.btnApply.Name = "btnApply";
			this.btnApply.TabIndex = 3;
			this.btnApply.Text = "应用";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(344, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "设定数据库连接字符串";
			// 
			// frmConnString
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(448, 149);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtConnectionString);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmConnString";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "设定数据库连接字符串";
			this.Load += new System.EventHandler(this.frmConnString_Load);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Shows the stored string when the dialog opens.
		/// </summary>
		private void frmConnString_Load(object sender, System.EventArgs e)
		{
			this.txtConnectionString.Text = Common.Instance().GetConnectionString();
		}

		/// <summary>
		/// OK saves and closes, Apply saves and stays open, and Cancel closes through its
		/// DialogResult without saving.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			ApplyChange();
			this.Close();
		}

		private void ApplyChange()
		{
			Common.Instance().SetConnectionString(this.txtConnectionString.Text);
		}
		private void btnApply_Click(object sender, System.EventArgs e)
		{
			ApplyChange();
		}
	}

	/// <summary>
	/// MainForm, generates entity class files from database tables
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckedListBox chkTable;
		private System.Windows.Forms.Button cmdView;
		private System.Windows.Forms.Button cmdCreate;
		private System.Windows.Forms.TextBox txtXml;
		private System.Windows.Forms.TextBox txtCode;

		/// <summary>
		/// Used by GetNameSpace and CreateFile; while it is null, creating a file fails with a
		/// NullReferenceException.
		/// </summary>
		private EnvDTE._DTE dte=null;
		public EnvDTE._DTE DTE
		{
			get{return dte;}
			set{dte=value;}
		}
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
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
			this.chkTable = new System.Windows.Forms.CheckedListBox();
			this.cmdView = new System.Windows.Forms.Button();
			this.cmdCreate = new System.Windows.Forms.Button();
			this.txtXml = new System.Windows.Forms.TextBox();
			this.txtCode = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// chkTable
			// 
			this.chkTable.Location = new System.Drawing.Point(8, 8);
			this.chkTable.Name = "chkTable";
			this.chkTable.Size = new System.Drawing.Size(200, 276);
			this.chkTable.TabIndex = 0;
			// 
			// cmdView
			// 
			this.cmdView.Enabled = false;
			this.cmdView.Location = new System.Drawing.Point(211, 32);
			this.cmdView.Name = "cmdView";
			this.cmdView.Size = new System.Drawing.Size(105, 23);
			this.cmdView.TabIndex = 34;
			this.cmdView.Text = "建立文件VS2003";
			this.cmdView.Click += new System.EventHandler(this.cmdView_Click);
			// 
			// cmdCreate
			// 
			this.cmdCreate.Enabled = false;
			this.cmdCreate.Location = new System.Drawing.Point(211, 64);
			this.cmdCreate.Name = "cmdCreate";
			this.cmdCreate.Size = new System.Drawing.Size(105, 23);
			this.cmdCreate.TabIndex = 33;
			this.cmdCreate.Text = "建立文件VS2003";
			this.cmdCreate.Visible = false;
			this.cmdCreate.Click += new System.EventHandler(this.cmdCreate_Click);
			// 
			// txtXml
			// 
			this.txtXml.Location = new System.Drawing.Point(216, 120);
			this.txtXml.Multiline = true;
			this.txtXml.Name = "txtXml";
			this.txtXml.Size = new System.Drawing.Size(24, 24);
			this.txtXml.TabIndex = 35;
			this.txtXml.Text = "";
			this.txtXml.Visible = false;
			// 
			// txtCode
			// 
			this.txtCode.Location = new System.Drawing.Point(256, 120);
			this.txtCode.Multiline = true;
			this.txtCode.Name = "txtCode";
			this.txtCode.Size = new System.Drawing.Size(24, 24);
			this.txtCode.TabIndex = 36;
			this.txtCode.Text = "";
			this.txtCode.Visible = false;
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(320, 293);
			this.Controls.Add(this.txtCode);
			this.Controls.Add(this.txtXml);
			this.Controls.Add(this.cmdView);
			this.Controls.Add(this.cmdCreate);
			this.Controls.Add(this.chkTable);
			this.Name = "frmMain";
			this.Text = "程序主界面";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Load fires only on the first Show. Because the form is hidden rather than closed, the
		/// table list is not refreshed on later commands. Both buttons stay disabled unless at
		/// least one table is found.
		/// </summary>
		private void frmMain_Load(object sender, System.EventArgs e)
		{
			this.cmdView.Enabled=false;
			this.cmdCreate.Enabled=false;
			string cs=Common.Instance().GetConnectionString();
			if(cs.Trim()=="")
			{
				MessageBox.Show("请先设置数据库的连接字符串！");
			}
			else
			{
				fillListTable();
			}
			
		}

		/// <summary>
		/// fill list data
		/// </summary>
		private void fillListTable()
		{
			System.Collections.ArrayList table=new System.Collections.ArrayList();
			try
			{
				// On a failure the message is shown, and the list and buttons keep their previous
				// state because the method returns before clearing.
				table=GenerateControl.GetTables();
			}
			catch(Exception ex)
			{
				MessageBox.Show("有可能是数据库的连接字符串设置不正确！");
				return;
			}
			this.chkTable.Items.Clear();
			if(table==null)	return;
			for(int a=0;a<table.Count;a++)
			{
				// Names are trimmed and added unchecked; only the highlighted item is used later,
				// not the check marks.
				chkTable.Items.Add(table[a].ToString().Trim(),false);
			}
			if(table.Count>0)
			{
				this.cmdView.Enabled=true;
				this.cmdCreate.Enabled=true;
			}
		}
		/// <summary>
		/// Cancelling the close keeps the instance alive for Connect to show again.
		/// </summary>
		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.Hide();
			e.Cancel = true;
		}

		/// <summary>
		/// The hidden text boxes serve as buffers: txtXml receives the entity XML, and CreateFile
		/// turns it into code in txtCode.
		/// </summary>
		private void cmdView_Click(object sender, System.EventArgs e)
		{
			if(this.chkTable.SelectedItem==null||this.chkTable.SelectedItem.ToString().Trim()=="")
			{
				MessageBox.Show("请至少选中一个选项！");
				return;
			}

			try
			{
				this.txtXml.Text=GenerateControl.GetClassSourceCode(this.chkTable.SelectedItem.ToString());
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
				return;
			}
			/*********** Generate Code *****************/
			CreateFile();
			/*********** Generate Code *****************/
			
		}
		/// <summary>
		/// Generate Class
		/// </summary>
		private void GenerateCode(string FullName)
		{
			//Generate Data Dal Software
			try
			{
				// The namespace comes from whatever is selected in the solution at click time. On
				// failure both buffers are cleared before rethrowing, and an
				// ArgumentOutOfRangeException becomes a "Table Not Find!" message.
				System.Collections.ArrayList code=GenerateControl.GetSourceCode(this.chkTable.SelectedItem.ToString(),this.txtXml.Text,GenerateControl.GetNameSpace(DTE),FullName);
				SetTextBox(code);
			}
			catch(ArgumentOutOfRangeException ex)
			{
				ClearText();
				throw new Exception("Table Not Find!");
			}
			catch(Exception ex)
			{
				ClearText();
				throw ex;
			}
		}
		/// <summary>
		/// Setting TextBox
		/// </summary>
		/// <param name="arr"></param>
		private void SetTextBox(System.Collections.ArrayList arr)
		{
			// An empty list throws. One or two results put the first string in txtCode, and a
			// longer list leaves txtCode unchanged.
			switch(arr.Count)
			{
				case 0:
					throw new Exception("Can not find XSLT file!");
				case 1:
					this.txtCode.Text=(string)arr[0];
					break;
				case 2:
					this.txtCode.Text=(string)arr[0];
					break;
			}
		}
		/// <summary>
		/// make TextBox is null 
		/// </summary>
		private void ClearText()
		{
			this.txtCode.Text="";
			this.txtXml.Text="";
		}
		/// <summary>
		/// Create New Class File in User Interface
		/// </summary>
		private void CreateFile()
		{
			try
			{
				string prepath="Web 项目项\\类";
				string suffix=".cs";

				// The file name is the table name, for example "Orders" gives "Orders.cs".
				string filename=this.chkTable.SelectedItem.ToString();
				// Code is generated before the item is added, so a generation error stops before
				// any file is created.
				GenerateCode(filename);
				string VSName=filename+suffix;
				// The paste below goes to DTE.ActiveDocument, so it relies on the new item being
				// the open, active document.
				DTE.ItemOperations.AddNewItem(prepath,VSName);
					
				//insert text
				if(this.txtCode.Text!="")
				{
					// The code travels through the clipboard and replaces whatever it held.
					// Selecting all in the new document first overwrites the template's contents.
					this.txtCode.SelectAll();
					this.txtCode.Copy();
					((EnvDTE.TextSelection)DTE.ActiveDocument.Selection).SelectAll();
					((EnvDTE.TextSelection)DTE.ActiveDocument.Selection).Paste();
				}
				try
				{
					// A formatting failure is ignored, so it does not hide a file that was already
					// inserted.
					DTE.ExecuteCommand("Edit.FormatDocument","");
				}
				catch
				{}
			}
			catch(System.Runtime.InteropServices.COMException ex)
			{
				// COM error codes map to "file already exists" and "no project to insert into";
				// other COM errors and all other exceptions show their own message.
				if(ex.ErrorCode==-2147024816)
				{
					MessageBox.Show("文件已经存在！");
				}
				else if(ex.ErrorCode==-2147467259)
				{
					MessageBox.Show("没有要插入的工程！");
				}
				else
				{
					MessageBox.Show(ex.Message);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void cmdCreate_Click(object sender, System.EventArgs e)
		{
			
		}
		
	}
}
