// Stand-in for Visual Studio, the host program that loads the add-in; no package registry serves
// it. It does the host's part and no more: a main window whose Tools menu gets the add-in's
// commands, and the few DTE members that the add-in calls.
//   devenv.exe [PROJECT_FILE [ITEM]]
// PROJECT_FILE (a .csproj) is the project selected in Solution Explorer; ITEM, a file or a folder
// (ending with /) inside it, is the selected project item instead; with no argument no project
// is selected.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;
using Microsoft.Office.Core;

namespace VisualStudio
{
	/// <summary>
	/// Stands behind one of EnvDTE's interfaces and answers its calls by member name
	/// </summary>
	public class Part : RealProxy
	{
		public delegate object Answer(string member, object[] args);
		private Answer answer;

		private Part(Type type, Answer answer) : base(type)
		{
			this.answer = answer;
		}

		public static T Of<T>(Answer answer)
		{
			return (T)new Part(typeof(T), answer).GetTransparentProxy();
		}

		public override IMessage Invoke(IMessage message)
		{
			IMethodCallMessage call = (IMethodCallMessage)message;
			try
			{
				return new ReturnMessage(this.answer(call.MethodName, call.Args), call.Args, call.ArgCount, call.LogicalCallContext, call);
			}
			catch(Exception e)
			{
				return new ReturnMessage(e, call);
			}
		}
	}

	/// <summary>
	/// The main window; it is also the Tools command bar that the add-in puts its commands on
	/// </summary>
	public class Studio : Form, _CommandBars, CommandBar
	{
		public _DTE DTE;
		public MenuItem Tools = new MenuItem("Tools");
		private IDTExtensibility2 addIn;
		private string project = null;
		private string item = null;
		private Document activeDocument = null;

		public Studio(string[] args)
		{
			this.Text = "Visual Studio";
			this.Menu = new MainMenu(new MenuItem[] { this.Tools });
			if(args.Length > 0)
			{
				this.project = Path.GetFullPath(args[0]);
			}
			if(args.Length > 1)
			{
				this.item = Path.GetFullPath(args[1]);
			}
			this.DTE = Part.Of<_DTE>(new Part.Answer(this.AnswerDTE));
			AddIn addInObject = Part.Of<AddIn>(delegate(string member, object[] a) { return "DevelopAddin.Connect"; });
			this.addIn = (IDTExtensibility2)Activator.CreateInstance(Type.GetType("DevelopAddin.Connect, DevelopAddin", true));
			Array custom = new object[0];
			this.addIn.OnConnection(this.DTE, ext_ConnectMode.ext_cm_UISetup, addInObject, ref custom);
			this.Closed += delegate { this.addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom); };
		}

		[STAThread]
		public static void Main(string[] args)
		{
			Application.Run(new Studio(args));
		}

		public CommandBar this[object index]
		{
			get
			{
				if((string)index != "Tools") throw new ArgumentException("no command bar " + index);
				return this;
			}
		}

		/// <summary>
		/// Paths as Visual Studio gives them on Windows
		/// </summary>
		private static string Windows(string path)
		{
			return path.Replace('/', '\\');
		}

		private object AnswerDTE(string member, object[] args)
		{
			switch(member)
			{
				case "get_Commands":
					return Part.Of<Commands>(new Part.Answer(this.AddNamedCommand));
				case "get_CommandBars":
					return this;
				case "get_SelectedItems":
					return Part.Of<SelectedItems>(delegate { return Part.Of<SelectedItem>(new Part.Answer(this.AnswerSelection)); });
				case "get_ItemOperations":
					return Part.Of<ItemOperations>(new Part.Answer(this.AddNewItem));
				case "get_ActiveDocument":
					return this.activeDocument;
				case "ExecuteCommand":
					return null;
			}
			throw new NotImplementedException(member);
		}

		/// <summary>
		/// Commands.AddNamedCommand: the command's AddControl on the Tools bar adds a menu entry,
		/// whose click asks the add-in QueryStatus and then Exec
		/// </summary>
		private object AddNamedCommand(string member, object[] args)
		{
			string name = ((AddIn)args[0]).ProgID + "." + args[1];
			string buttonText = (string)args[2];
			return Part.Of<Command>(delegate(string commandMember, object[] commandArgs)
			{
				if(commandArgs[0] != this) throw new ArgumentException("no such command bar");
				MenuItem entry = this.Tools.MenuItems.Add(buttonText);
				entry.Click += delegate
				{
					IDTCommandTarget target = (IDTCommandTarget)this.addIn;
					vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
					object text = null, varIn = null, varOut = null;
					bool handled = false;
					target.QueryStatus(name, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
					if((status & vsCommandStatus.vsCommandStatusEnabled) != 0)
					{
						target.Exec(name, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
					}
				};
				return entry;
			});
		}

		/// <summary>
		/// SelectedItems.Item(1): the project, or the project item, named on the command line
		/// </summary>
		private object AnswerSelection(string member, object[] args)
		{
			Project selectedProject = null;
			if(this.project != null)
			{
				selectedProject = Part.Of<Project>(delegate { return Windows(this.project); });
			}
			if(member == "get_Project" && this.item == null)
			{
				return selectedProject;
			}
			if(member == "get_ProjectItem" && this.item != null)
			{
				return Part.Of<ProjectItem>(delegate(string itemMember, object[] itemArgs)
				{
					return itemMember == "get_ContainingProject" ? (object)selectedProject : Windows(this.item);
				});
			}
			return null;
		}

		/// <summary>
		/// ItemOperations.AddNewItem: creates the empty file in the selected folder and opens it;
		/// its Selection's Paste writes the clipboard's text into the file
		/// </summary>
		private object AddNewItem(string member, object[] args)
		{
			if(this.project == null)
			{
				throw new COMException("没有选中的工程", unchecked((int)0x80004005));
			}
			string file = Path.Combine(Path.GetDirectoryName(this.item == null ? this.project : this.item), (string)args[1]);
			if(File.Exists(file))
			{
				throw new COMException("文件已经存在", unchecked((int)0x80070050));
			}
			File.WriteAllText(file, "");
			TextSelection selection = Part.Of<TextSelection>(delegate(string selectionMember, object[] selectionArgs)
			{
				if(selectionMember == "Paste")
				{
					File.WriteAllText(file, Clipboard.GetText());
				}
				return null;
			});
			this.activeDocument = Part.Of<Document>(delegate { return selection; });
			return null;
		}
	}
}
