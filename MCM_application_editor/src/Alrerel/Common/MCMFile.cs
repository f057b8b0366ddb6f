/*
 * Models one application file for the editor's tree view. It loads the file lazily through LinkMCM
 * and MCMFileParser into lists of scripts, functions, dialogs, prompts, business variables and
 * linked application names, and then builds ComponentArt TreeViewNode hierarchies from those
 * lists. Both node-building methods call LoadFile on first use, so the lists stay null until then.
 * GenerateTreeNodes returns this file's node followed by the nodes of its linked production and
 * development applications, which it looks up through MCMFileManager. It also works out the
 * install home and audio folder from the registry and configuration, and it orders files by name.
 */
using System;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections;
using Microsoft.Win32;
using LinkMCM30;
using ComponentArt.Web.UI;
using MCM_application_editor;

namespace Alrerel.Common
{
	/// <summary>
	/// Instances sort by Name through CompareTo. Comparing with any object that is not an MCMFile
	/// returns 0, so such an object counts as equal.
	/// </summary>
	public class MCMFile : IComparable
	{
		private const string CSS_TREE_CLASS = "body";
		private int id;
		private bool isLoaded;
		private bool isLinkedApp;
		private string name;
		private string displayName;
		private String filePath;
		private string guid;
		private string defaultLanguage;
		/// <summary>
		/// These lists are created fresh by each LoadFile call and are null before the first call.
		/// The linked lists hold application names, and the other lists hold parsed element
		/// objects.
		/// </summary>
		ArrayList linkedProductionApps;
		ArrayList linkedDevelopmentApps;
		ArrayList scripts;
		ArrayList functions;
		ArrayList dialogs;
		ArrayList prompts;
		ArrayList businessVariables;

		public MCMFile(int id, string name, string displayName, String filePath, bool isLinkedFile)
		{
			this.id = id;
			this.name = name;
			this.filePath = filePath;
			this.displayName = displayName;
			// The file is not parsed here; parsing waits until a tree node is first requested.
			this.isLoaded = false;
			this.guid = System.Guid.NewGuid().ToString();
			this.isLinkedApp = isLinkedFile;
      
		}

		public int Id
		{
			get{ return id;}
		}

		public string Name
		{
			get{return name;}
		}

		public String FilePath
		{
			get{ return filePath;}
		}

		public string DisplayName
		{
			get{ return displayName; }
		}

		public string FileTitle
		{
			// Everything after the last backslash or slash; a path with neither is returned whole.
			get{ return filePath.Substring(filePath.LastIndexOfAny(new[] {'\\', '/'}) + 1);}
		}

		public string DefaultLanguage
		{
			get{ return defaultLanguage; }
			set{ defaultLanguage = value; }
		}

		public string AudioFolder
		{
			get
			{
				// A null or empty language drops that folder level. For example, a home of
				// C:\MCM\, an audio root setting of Audio, language en and name App give
				// C:\MCM\Audio\en\App; without a language the result is C:\MCM\Audio\App.
				if (defaultLanguage != null && defaultLanguage.Length > 0)
					return String.Format("{0}\\{1}\\{2}", GetApplicationHome() + ConfigurationSettings.AppSettings[Constants.MCM_AUDIO_ROOT], defaultLanguage, name);
				else
					return String.Format("{0}\\{1}", GetApplicationHome() + ConfigurationSettings.AppSettings[Constants.MCM_AUDIO_ROOT], name);
			}
		}

		public bool IsLinkedApp
		{
			get {return isLinkedApp;}
		}

		public string GetApplicationHome()
		{
			// The registry key path under HKEY_LOCAL_MACHINE changes with the MCMVersion
			// application setting.
			string path = "Software\\Metaphor Solutions\\MCM" + ConfigurationSettings.AppSettings["MCMVersion"];
			// Throws if the registry key or its Home value is absent; the trailing backslash is
			// the separator before the folder settings joined to it.
			using (RegistryKey softwareKey = Registry.LocalMachine.OpenSubKey(path))
				return softwareKey.GetValue("Home").ToString() + @"\";

		}

		public TreeViewNode[] GenerateTreeNodes(bool showInternalFunctions, string username)
		{
			

			if (!isLoaded)	//load the file if the file has not yet been loaded
				LoadFile();

			// The array has one slot per linked application plus slot 0 for this file. For
			// example, 2 production and 1 development link give 4 slots: production nodes at 1 and
			// 2, and the development node at 3.
			TreeViewNode[] fileNodes = new TreeViewNode[linkedProductionApps.Count + linkedDevelopmentApps.Count + 1];

			//generate node for this file
			//add the app file root
			fileNodes[0] = GenerateTreeViewNode(showInternalFunctions);

			int k = 1;

			//add all the production nodes
			foreach (string s in linkedProductionApps)
			{
				// The linked file's own GenerateTreeViewNode loads that file on demand. A name the
				// manager cannot resolve stops the whole build with an exception.
				MCMFile linkedFile = MCMFileManager.GetLinkedFileByName(s, LinkedFileLocation.Production);
				if (linkedFile == null)
					throw new ApplicationException("Unable to locate the linked production application named " + s);
				fileNodes[k] = linkedFile.GenerateTreeViewNode(showInternalFunctions);
				k++;
			}

			//add all the development nodes
			foreach (string s in linkedDevelopmentApps)
			{
				MCMFile linkedFile = MCMFileManager.GetLinkedFileByName(s, LinkedFileLocation.Development);
				if (linkedFile == null)
					throw new ApplicationException("Unable to locate the linked development application named " + s);
				fileNodes[k] = linkedFile.GenerateTreeViewNode(showInternalFunctions);
				k++;
			}

			return fileNodes;
		}

		public TreeViewNode GenerateTreeViewNode(bool showInternalFunctions)
		{
			if (!isLoaded)	//load the file if the file has not yet been loaded
				LoadFile();

			TreeViewNode node = new TreeViewNode();
			node.Text = this.displayName;
			// The root node uses the file id. The folder nodes below take their ids from
			// TreeNodeIdManager.NextId.
			node.ID = id.ToString();
			node.CssClass = "treeNodeStyle";
			node.ImageUrl = "../Images/mcm_application.gif";

			TreeViewNode scriptsNode;
			// The Scripts folder is attached before it is filled, and the business variables
			// folder is attached after it is filled. The order of the two ifs keeps Scripts ahead
			// of Business variables among the root's children.
			if (scripts.Count > 0)	//only create this node if there are scripts
			{
				scriptsNode = new TreeViewNode();
				scriptsNode.Text = "Scripts";
				scriptsNode.ID = TreeNodeIdManager.NextId.ToString();
				scriptsNode.CssClass = "treeNodeStyle";
				scriptsNode.ImageUrl = "../Images/mcm_scripts.gif";
				node.Nodes.Add(scriptsNode);

				foreach (MCMScript script in scripts)
				{
					scriptsNode.Nodes.Add(CreateScriptNode(script, showInternalFunctions));
				}
			}

				
			TreeViewNode businessVariablesNode;
			if (businessVariables.Count > 0)	//only create this node if there are business variables
			{
				businessVariablesNode = new TreeViewNode();
				businessVariablesNode.Text = "Business variables";
				businessVariablesNode.ID = TreeNodeIdManager.NextId.ToString();
				businessVariablesNode.CssClass = "treeNodeStyle";
				businessVariablesNode.ImageUrl = "../Images/mcm_business_variables.gif";


				foreach (MCMBusinessVariable variable in businessVariables)
				{
					
					businessVariablesNode.Nodes.Add(CreateBusinessVariableNode(variable));
				}
				node.Nodes.Add(businessVariablesNode);
			}


			return node;
		}

		private TreeViewNode CreateBusinessVariableNode(MCMBusinessVariable variable)
		{
			TreeViewNode node = new TreeViewNode();
			node.Text = variable.DisplayName;
			node.ID = variable.Id.ToString();
			node.ImageUrl = "../Images/mcm_business_variable.gif";
			// Only variables and dialogs open a detail page, and both load it into the frame named
			// fDetail.
			node.NavigateUrl = "../Pages/mcm_variable_detail.aspx?Id=" + variable.Id.ToString();
			node.Target="fDetail";
			
			return node;
		}

		private TreeViewNode CreateFunctionNode(MCMFunction function, bool showInternalFunctions)
		{
			//create the function node, and link to the function detail
			TreeViewNode node = new TreeViewNode();
			node.Text = function.DisplayName;
			node.ID = function.Id.ToString();
			node.ImageUrl = "../Images/mcm_function_definition.gif";
			// Any failure while listing a function's elements is only written to debug output. The
			// function node is still returned and keeps whatever children were added before the
			// error.
			try
			{
				PopulateLanguageElementsForNode(node, function.LanguageElements, showInternalFunctions);
			}
			catch(Exception ex)
			{
				System.Diagnostics.Debug.WriteLine("function " + function.Name + "\r\n" + ex.Message + ": " + ex.StackTrace);
			}
			return node;
		}

		private TreeViewNode CreateScriptNode(MCMScript script, bool showInternalFunctions)
		{
			TreeViewNode node = new TreeViewNode();
			node.Text = script.DisplayName;
			node.ID = script.Id.ToString();
			node.CssClass = "treeNodeStyle";
			node.ImageUrl = "../Images/mcm_script.gif";
			node.ImageHeight = 16;
			node.ImageWidth = 16;

			// Every entry in a script's LanguageElements is cast to MCMFunction, so an entry of
			// any other type throws InvalidCastException here.
			foreach (MCMFunction function in script.LanguageElements)
				node.Nodes.Add(CreateFunctionNode(function, showInternalFunctions));

			return node;
		}

		private void PopulateLanguageElementsForNode(TreeViewNode parentNode, ArrayList languageElements, bool showInternalFunctions)
		{
			foreach (MCMLanguageElement element in languageElements)
			{
				// Internal functions are left out entirely unless the caller asks for them.
				if (!showInternalFunctions && element.Type == ElementType.InternalFunction)
					continue;

				TreeViewNode node = new TreeViewNode();
				node.Text = element.DisplayName;
				node.CssClass = "treeNodeStyle";

				node.ID = element.Id.ToString();

				//set the image for the node based on its type, and link the element node to the detail page if the link is available
				switch (element.Type)
				{
					case ElementType.Dialog:
						node.ImageUrl = "../Images/mcm_dialog.gif";
						node.NavigateUrl = "../Pages/mcm_dialog_detail.aspx?id=" + element.Id.ToString();
						node.Target="fDetail";
						break;
					case ElementType.Function:
						node.ImageUrl = "../Images/mcm_function.gif";
						break;
					case ElementType.FunctionCall:
						node.ImageUrl = "../Images/mcm_function.gif";
						node.NavigateUrl = string.Format("javascript:expandFunctionNode({0})", element.Id);
						break;
					case ElementType.LinkedFunctionCall:
						node.ImageUrl = "../Images/mcm_linked_app_function.gif";
						node.NavigateUrl = string.Format("javascript:expandLinkedFunctionNode({0})", element.Id);
						break;
					case ElementType.InternalFunction:
						node.ImageUrl = "../Images/mcm_internal_function.gif";
						break;
				}
			
				node.ImageHeight = 16;
				node.ImageWidth = 16;

				parentNode.Nodes.Add(node);
			}
		}

		private void LoadFile()
		{
			// LinkMCM turns the file at FilePath into the XmlDocument that the parser reads.
			LinkMCM decryptMCM = new LinkMCM();
			XmlDocument mcmApplicationXml = decryptMCM.DecryptMCMFile(this.FilePath);

			linkedProductionApps = new ArrayList();
			linkedDevelopmentApps = new ArrayList();
			businessVariables = new ArrayList();
			dialogs = new ArrayList();
			prompts = new ArrayList();
			functions = new ArrayList();
			scripts = new ArrayList();
			
			MCMFileParser fileParser = new MCMFileParser();
			// The parser fills the lists passed to it and also receives this file.
			fileParser.ParseMCMApplication(mcmApplicationXml, linkedProductionApps, linkedDevelopmentApps, scripts, functions, dialogs, prompts, businessVariables, this);


			// Only functions and dialogs are sorted, using their own comparison. Scripts, prompts
			// and business variables keep the order the parser added them in.
			functions.Sort();
			dialogs.Sort();

			// isLoaded is set last, so if parsing throws, the next tree request tries to load the
			// file again.
			this.isLoaded = true;
		}

		/// <summary>
		/// use the name of the file as the to string property
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.name;
		}

		public int CompareTo(object obj)
		{
			if (obj is MCMFile)
				return name.CompareTo(((MCMFile)obj).Name);
			else
				return 0;
		}
	}
}
