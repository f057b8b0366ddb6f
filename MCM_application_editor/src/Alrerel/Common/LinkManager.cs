/*
 * Records edits to prompts and business variables in a per-application delta XML file, merges the
 * whole delta into the MCM file and runs the linker on the result. UpdateDialog and
 * UpdateBusinessVariable follow one path: OpenXmlDocument loads or creates the delta, a
 * Create*Node method replaces or appends the entry, and LinkMCM saves the delta and merges it
 * through ApplyDeltaXml. LinkMCM then calls LinkMCMApp and restores both files from backups if the
 * linker reports errors. Only when the caller's errorList stays empty are uploaded temp wav files
 * moved into the application's audio folder and the temp folder emptied. The delta keeps every
 * earlier edit, so each link applies all of them again.
 */
namespace Alrerel.Common
{
	using System;
	using System.Xml;
	using System.Configuration;
	using System.Collections;
	using System.IO;
	
	/// <summary>
	/// Summary description for LinkManager.
	/// </summary>
	public class LinkManager
	{
		public LinkManager()
		{
		}

		/// <summary>
		/// Adds linker errors to errorList. When any are added, the MCM and delta files are
		/// restored and every temp wav file stays where it is.
		/// </summary>
		public void UpdateDialog(MCMDialog dialog, MCMFile mcmFile, string deltaFileFolder, ArrayList errorList)
		{
			CheckDirectory(deltaFileFolder);

			XmlDocument deltaFile = OpenXmlDocument(mcmFile, deltaFileFolder);

			ArrayList tempWavFiles = new ArrayList();

			foreach (MCMPrompt prompt in dialog.Prompts)
			{
				// A prompt with no say parts gets no delta entry.
				if (prompt.SayTextParts.Count == 0) continue;
				// The name is inserted into the XPath unescaped, so a name with an apostrophe
				// breaks the query. The last entry of a name is replaced, being the one applied last.
				XmlNode existingNode = deltaFile.SelectSingleNode(string.Format("//metaphor_project/speech_application_list/application/prompt_list/prompt[name='{0}'][last()]", prompt.Name));
				if (existingNode != null)
				{
					// Replacing in place keeps the entry's position. Calling UpdateDialog again
					// for the same prompt overwrites its entry instead of adding a second one.
					XmlNode promptNode = CreatePromptNode(deltaFile, prompt, mcmFile, tempWavFiles);
					existingNode.ParentNode.ReplaceChild(promptNode, existingNode);

				}
				else
				{
					XmlNode promptNode = CreatePromptNode(deltaFile, prompt, mcmFile, tempWavFiles);
					// CreateDeltaXmlFile builds this node, so a delta created by this class always
					// has it.
					XmlNode promptListNode = deltaFile.SelectSingleNode("//metaphor_project/speech_application_list/application/prompt_list");
					promptListNode.AppendChild(promptNode);
				}
								
			}

			LinkMCM(mcmFile, deltaFile, deltaFileFolder, errorList, tempWavFiles);

			// The delta already points at audioFolder plus the temp name (see
			// CreateSayAudioListNode), so the move below is what makes those paths exist.
			if (errorList.Count == 0)
			{
				// Example: a Home of "C:\MCM\" and a configured folder of "Temp" give
				// "C:\MCM\Temp\".
				string tempWavFileFolder = this.GetApplicationHome() + ConfigurationSettings.AppSettings[Constants.EDITOR_TEMP_WAV_FOLDER] + @"\";
				CheckDirectory(tempWavFileFolder);
				
				string audioFolder = GetApplicationAudioFolder(mcmFile);
				this.CheckDirectory(audioFolder);

				foreach (MCMPrompt prompt in dialog.Prompts)
				{
					foreach (TextPart textPart in prompt.SayTextParts)
						if (textPart.TempWavFile.Length > 0)
						{
							string sourceFile = string.Format("{0}{1}", tempWavFileFolder, textPart.TempWavFile);
							// WavFile is set to the final path and TempWavFile is cleared, so the
							// next update writes the WavFile path and does not move the file
							// again.
							textPart.WavFile = string.Format("{0}{1}", audioFolder, textPart.TempWavFile);
							// File.Move throws if a file of that name already exists in the audio
							// folder.
							System.IO.File.Move(sourceFile, textPart.WavFile);
							textPart.TempWavFile = string.Empty;
						}
				}

				// Deletes every file in the temp folder, including files that belong to no prompt
				// of this dialog.
				this.ClearTempAudioFileCache(mcmFile);
			}
		}

		/// <summary>
		/// Reads the "Home" value under a HKLM key whose path ends with the MCMVersion app setting,
		/// and adds a trailing backslash so folder names can be appended directly. The key is
		/// opened again on every call.
		/// </summary>
		public string GetApplicationHome()
		{
			string registryKeyPath = @"Software\Metaphor Solutions\MCM" + ConfigurationSettings.AppSettings["MCMVersion"];

			using (Microsoft.Win32.RegistryKey hklmKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryKeyPath))
				return hklmKey.GetValue("Home").ToString() + @"\";
		}

		/// <summary>
		/// Follows UpdateDialog, but for a single entry in variable_list. The wav move happens only
		/// for String variables with a pending temp wav.
		/// </summary>
		public void UpdateBusinessVariable(MCMBusinessVariable variable, MCMFile mcmFile, string deltaFileFolder, ArrayList errorList)
		{
			CheckDirectory(deltaFileFolder);

			ArrayList tempWavFiles = new ArrayList();

			XmlDocument deltaFile = this.OpenXmlDocument(mcmFile, deltaFileFolder);

			XmlNode existingNode = deltaFile.SelectSingleNode(string.Format("//metaphor_project/speech_application_list/application/variable_list/variable[name='{0}'][last()]", variable.Name));
			if (existingNode != null)
			{
				XmlNode varNode = CreateBusinessVariableNode(deltaFile, variable, mcmFile, tempWavFiles);
				existingNode.ParentNode.ReplaceChild(varNode, existingNode);

			}
			else
			{
				XmlNode varNode = CreateBusinessVariableNode(deltaFile, variable, mcmFile, tempWavFiles);
				XmlNode varListNode = deltaFile.SelectSingleNode("//metaphor_project/speech_application_list/application/variable_list");
				varListNode.AppendChild(varNode);
			}

			LinkMCM(mcmFile, deltaFile, deltaFileFolder, errorList, tempWavFiles);

			if (errorList.Count == 0)
			{
				if (variable.VariableType == VariableType.String && variable.TempWavFile.Length > 0)
				{
					string tempWavFileFolder = this.GetApplicationHome() + ConfigurationSettings.AppSettings[Constants.EDITOR_TEMP_WAV_FOLDER] + @"\";
					CheckDirectory(tempWavFileFolder);
				
					string audioFolder = GetApplicationAudioFolder(mcmFile);
					this.CheckDirectory(audioFolder);

					
					if (variable.TempWavFile.Length > 0)
					{
						variable.WavFile = string.Format("{0}{1}", audioFolder, variable.TempWavFile);
						System.IO.File.Move(string.Format("{0}{1}", tempWavFileFolder, variable.TempWavFile), variable.WavFile);
						variable.TempWavFile = string.Empty;
					}

					// The temp folder is emptied only in this branch, so an update without a
					// pending string wav leaves it as it is.
					this.ClearTempAudioFileCache(mcmFile);
				}
			}
		}

		/// <summary>
		/// Makes sure the MCM file's AudioFolder exists and returns it with a trailing backslash,
		/// ready to have a file name appended.
		/// </summary>
		private string GetApplicationAudioFolder(MCMFile mcmFile)
		{
			this.CheckDirectory(mcmFile.AudioFolder);
			return mcmFile.AudioFolder + @"\";
		}

		/// <summary>
		/// Directory.CreateDirectory also creates any missing parent folders. Any failure
		/// propagates to the caller.
		/// </summary>
		private void CheckDirectory(string path)
		{
			if (!Directory.Exists(path))
			{
				try
				{
					Directory.CreateDirectory(path);
				}
				catch (Exception e)
				{
					throw e;
				}
			}
		}

		/// <summary>
		/// Builds prompt, name, say and say_audio_list elements owned by deltaFile so they can be
		/// inserted into it. tempAudioFiles receives each part's pending temp wav name.
		/// </summary>
		private XmlNode CreatePromptNode(XmlDocument deltaFile, MCMPrompt prompt, MCMFile mcmFile, ArrayList tempAudioFiles)
		{
			XmlNode promptNode = deltaFile.CreateElement("prompt");

			XmlNode nameNode = deltaFile.CreateElement("name");
			nameNode.InnerText = prompt.Name;
			promptNode.AppendChild(nameNode);

			promptNode.AppendChild(CreateSayNode(deltaFile, prompt.SayTextParts, "say"));
			
			promptNode.AppendChild(CreateSayAudioListNode(deltaFile, prompt.SayTextParts, "say_audio_list", "say_audio_file", tempAudioFiles, mcmFile));

			return promptNode;
		}

		/// <summary>
		/// The first pass records temp names and the index of the last part with audio. The second
		/// pass emits one child per non-variable part up to that index, with empty text for parts
		/// without audio, so positions follow the parts. Example: Text(a.wav), Variable, Text(no
		/// audio), Text(b.wav) gives lastIndex 3 and children [a path, empty, b path]. Parts after
		/// the last audio emit nothing, and with no audio at all the list is empty.
		/// </summary>
		private XmlNode CreateSayAudioListNode(XmlDocument deltaFile, ArrayList textParts, string nodeName, string childNodeName, ArrayList tempFiles, MCMFile mcmFile)
		{
			XmlNode newNode = deltaFile.CreateElement(nodeName);

			string audioFolder = GetApplicationAudioFolder(mcmFile);

			int lastIndex = -1;

			for (int index = 0; index < textParts.Count; index++)
			{
				TextPart textPart = (TextPart)textParts[index];

				if (textPart.TempWavFile.Length > 0)
					tempFiles.Add(textPart.TempWavFile);

				if (textPart.TempWavFile.Length > 0 || textPart.WavFile.Length > 0)
					lastIndex = index;
			}
		
			for (int index = 0; index <= lastIndex; index++)
			{

				TextPart textPart = (TextPart)textParts[index];
				
				if (textPart.Type != TextPartType.Variable)
				{

					XmlNode childNode = deltaFile.CreateElement(childNodeName);

					// A pending temp file is written as its future path in the audio folder and
					// takes precedence over WavFile.
					if (textPart.TempWavFile.Length > 0)
						childNode.InnerText = string.Format("{0}{1}", audioFolder, textPart.TempWavFile);
					else if (textPart.WavFile.Length > 0)
						childNode.InnerText = textPart.WavFile;
	
					newNode.AppendChild(childNode);
				}
			}
				
			return newNode;
		}

		/// <summary>
		/// Joins parts into one say string. A Text or Punctuation part not followed by a variable is
		/// separated by "| ", e.g. Text "Hello", Punctuation "," gives "Hello | ,"; a variable
		/// followed by punctuation gets no space.
		/// </summary>
		private XmlNode CreateSayNode(XmlDocument deltaFile, ArrayList textParts, string nodeName)
		{
			XmlNode newNode = deltaFile.CreateElement(nodeName);

			string sayText = string.Empty;

			for (int i = 0; i < textParts.Count; i++)
			{
				TextPart textPart = (TextPart)textParts[i];

				if (textPart.Type == TextPartType.Text)
				{
					sayText = sayText + textPart.Text + " ";
					if (i < textParts.Count - 1)
						if (((TextPart)textParts[i + 1]).Type != TextPartType.Variable)
							sayText += "| ";

					continue;
				}
				else if (textPart.Type == TextPartType.Punctionation)
				{
					sayText = sayText + textPart.Text + " ";
					if (i < textParts.Count - 1 && ((TextPart)textParts[i + 1]).Type != TextPartType.Variable)
						sayText += "| ";
					continue;
				}
				else if (textPart.Type == TextPartType.Variable)
				{
					//add some whitespace after the punctuation to make an mcm underestand the text is seperated
					if (i < textParts.Count - 1)
						if (((TextPart)textParts[i + 1]).Type != TextPartType.Punctionation)
							sayText = sayText + textPart.Name + " ";
						else
							sayText += textPart.Name;
					else
						sayText += textPart.Name;
				}
			}

			// Trim removes the space that the final part always adds. The final part never gets "|
			// ".
			newNode.InnerText = sayText.Trim();

			return newNode;
		}

		/// <summary>
		/// The delta is copied to ".temp" before it is overwritten, and the MCM file is copied to
		/// FilePath + ".temp" before the merge. Linker errors and exceptions both copy those
		/// backups back, and finally always deletes them. OpenXmlDocument has already created the
		/// delta file, which the first File.Copy requires.
		/// </summary>
		private void LinkMCM(MCMFile mcmFile, XmlDocument deltaFile, string deltaFileFolder, ArrayList errorList, ArrayList tempWavFiles)
		{
			string deltaFilePath = GetDeltaFilePath(mcmFile, deltaFileFolder);
			string deltaFilePathBackup = deltaFilePath + ".temp";

			string mcmFilePath = mcmFile.FilePath + ".temp";

			try
			{
				File.Copy(deltaFilePath, deltaFilePathBackup, true);

				LinkMCM30.LinkMCM tempLinkMCM = new LinkMCM30.LinkMCM();
				tempLinkMCM.SaveMCMFile(deltaFile, deltaFilePath);

				File.Copy(mcmFile.FilePath, mcmFilePath, true);

				// Reads the MCM file currently on disk. The delta's entries replace text and
				// lists, so applying earlier entries again gives the same content.
				XmlDocument decryptedMCMFile = this.GetDecryptedFile(mcmFile.FilePath);

				this.ApplyDeltaXml(decryptedMCMFile, deltaFile);

				this.LinkMCMApp(decryptedMCMFile, mcmFile.FilePath, errorList);

				// Linker errors arrive as list entries, not exceptions, so they are rolled back
				// here.
				if (errorList.Count > 0)
				{
					File.Copy(mcmFilePath, mcmFile.FilePath, true);
					File.Copy(deltaFilePathBackup, deltaFilePath, true);
				}
			}
			catch (Exception e)
			{
				// Only backups already taken are restored, so the first exception is the one thrown.
				if (File.Exists(deltaFilePathBackup))
					System.IO.File.Copy(deltaFilePathBackup, deltaFilePath, true);
				if (File.Exists(mcmFilePath))
					File.Copy(mcmFilePath, mcmFile.FilePath, true);
				throw e;
			}
			finally
			{
				if (File.Exists(deltaFilePathBackup))
					System.IO.File.Delete(deltaFilePathBackup);

				if (File.Exists(mcmFilePath))
					System.IO.File.Delete(mcmFilePath);
			}
		}

		/// <summary>
		/// Deletes only the files directly inside the temp wav folder. Subfolders are left alone.
		/// </summary>
		private void ClearTempAudioFileCache(MCMFile mcmFile)
		{
			string tempWavFileFolder = this.GetApplicationHome() + ConfigurationSettings.AppSettings[Constants.EDITOR_TEMP_WAV_FOLDER] + @"\";
			CheckDirectory(tempWavFileFolder);

			string[] files = Directory.GetFiles(tempWavFileFolder);
			foreach (string file in files)
				System.IO.File.Delete(file);
		}

		/// <summary>
		/// Deletes the MCM file, rewrites it from the merged XML through SaveMCMFile, then links
		/// it. A result of "errors" fills errorList, and any other result text counts as success.
		/// If no file exists at the path, nothing is linked.
		/// </summary>
		private bool LinkMCMApp(XmlDocument mcmFile, string mcmFilePath, ArrayList errorList)
		{
			LinkMCM30.LinkMCM linkMcm = new LinkMCM30.LinkMCM();

			if (File.Exists(mcmFilePath))
			{
				File.Delete(mcmFilePath);
				linkMcm.SaveMCMFile(mcmFile, mcmFilePath);

				try
				{
					XmlDocument xmlResult = linkMcm.Link(mcmFilePath);

					XmlNode resultNode = xmlResult.SelectSingleNode("/metaphor_project_linker/result");
					if (resultNode.InnerText.Equals("errors"))
						PopulateErrorList(errorList, xmlResult);
							
				}
				catch (Exception e)
				{
					throw e;
				}
				finally
				{
					// Reads the linked file back with XmlDocument.Load and saves it again through
					// SaveMCMFile. This runs even when linking threw, and Load requires the file
					// to be readable XML at that point.
					XmlDocument doc = new XmlDocument();
					doc.Load(mcmFilePath);
					linkMcm.SaveMCMFile(doc, mcmFilePath);
				}

			}

			return (errorList.Count == 0);
		}

		/// <summary>
		/// Each compilerError becomes an error with only a message. Each error supplies message,
		/// line_number and script_name children, and missing ones become empty strings.
		/// </summary>
		private void PopulateErrorList(ArrayList errorList, XmlDocument xmlResult)
		{
			XmlNodeList compilerErrorList = xmlResult.SelectNodes("/metaphor_project_linker/compilerError");

			foreach (XmlNode node in compilerErrorList)
				errorList.Add(new LinkerError(node.InnerText, "", ""));

			compilerErrorList = xmlResult.SelectNodes("/metaphor_project_linker/error");

			foreach (XmlNode node in compilerErrorList)
				errorList.Add(new LinkerError(GetXmlNodeInnerText(node, "message"), GetXmlNodeInnerText(node, "line_number"), GetXmlNodeInnerText(node, "script_name")));

		}

		/// <summary>
		/// xPath is evaluated relative to parentNode. A missing node yields an empty string rather
		/// than null.
		/// </summary>
		private string GetXmlNodeInnerText(XmlNode parentNode, string xPath)
		{
			XmlNode innerNode = parentNode.SelectSingleNode(xPath);
			
			if (innerNode != null)
				return innerNode.InnerText;
			else
				return string.Empty;
		}

		/// <summary>
		/// Each delta prompt must exist in the MCM file, otherwise the thrown exception makes
		/// LinkMCM restore both files. Delta variables without a match are skipped silently.
		/// </summary>
		private void ApplyDeltaXml(XmlDocument mcmFile, XmlDocument deltaFile)
		{
			XmlNodeList promptNodeList = deltaFile.SelectNodes("/metaphor_project/speech_application_list/application/prompt_list/prompt");
			
			foreach(XmlNode promptNode in promptNodeList)
			{
				XmlNode promptNameNode = promptNode.SelectSingleNode("name");
				string promptName = promptNameNode.InnerText;

				XmlNode existingPromptNode = mcmFile.SelectSingleNode(string.Format("/metaphor_project/speech_application_list/application/prompt_list/prompt[name='{0}']", promptName));

				if (existingPromptNode != null)
					this.ReplaceSayNodes(existingPromptNode, promptNode, "say", "say_audio_list", "say_audio_file", mcmFile);
				else
					throw new Exception("Prompt " + promptName + " can not be found");
			}

			XmlNodeList varNodeList = deltaFile.SelectNodes("/metaphor_project/speech_application_list/application/variable_list/variable");
			
			foreach(XmlNode varNode in varNodeList)
			{
				XmlNode varNameNode = varNode.SelectSingleNode("name");
				string varName = varNameNode.InnerText;

				XmlNode existingVarNode = mcmFile.SelectSingleNode(string.Format("/metaphor_project/speech_application_list/application/variable_list/variable[name='{0}']", varName));

				if (existingVarNode != null)
				{
					XmlNode newValueNode = varNode.SelectSingleNode("value");
					XmlNode existingValueNode = existingVarNode.SelectSingleNode("value");
					existingValueNode.InnerText = newValueNode.InnerText;

					XmlNode valueTypeNode = existingVarNode.SelectSingleNode("value_type");
					// The audio path is copied only when the MCM file marks the variable as a
					// string. Non-string delta entries have no string_value_audio.
					if (valueTypeNode.InnerText.Equals("string"))
					{
						XmlNode existingAudioNode = existingVarNode.SelectSingleNode("string_value_audio");
						XmlNode newAudioNode = varNode.SelectSingleNode("string_value_audio");
						existingAudioNode.InnerText = newAudioNode.InnerText;
					}
				}
			}
		}

		/// <summary>
		/// Nodes from the delta document cannot be inserted into mcmFile directly, so the audio
		/// list is rebuilt from new elements owned by mcmFile. The old list is replaced whole, so
		/// its count follows the delta.
		/// </summary>
		private void ReplaceSayNodes(XmlNode mcmPromptNode, XmlNode deltaPromptNode, string sayNodeName, string sayAudioListNodeName, string sayAudioFileName, XmlDocument mcmFile)
		{
			XmlNode oldSayNode = mcmPromptNode.SelectSingleNode(sayNodeName);
			XmlNode newSayNode = deltaPromptNode.SelectSingleNode(sayNodeName);

			oldSayNode.InnerText = newSayNode.InnerText;

			XmlNode oldSayAudioListNode = mcmPromptNode.SelectSingleNode(sayAudioListNodeName);
			XmlNode newSayAudioListNode = deltaPromptNode.SelectSingleNode(sayAudioListNodeName);

			XmlElement sayAudioListElement = mcmFile.CreateElement(sayAudioListNodeName);

			foreach (XmlNode sayAudioFileNode in newSayAudioListNode)
			{
				XmlElement sayAudioFileElement = mcmFile.CreateElement(sayAudioFileName);
				sayAudioFileElement.InnerText = sayAudioFileNode.InnerText;
				sayAudioListElement.AppendChild(sayAudioFileElement);
			}

			mcmPromptNode.ReplaceChild(sayAudioListElement, oldSayAudioListNode);
		}

		private XmlDocument GetDecryptedFile(string filePath)
		{
			LinkMCM30.LinkMCM linkMcm = new LinkMCM30.LinkMCM();
			return linkMcm.DecryptMCMFile(filePath);
		}
		
		/// <summary>
		/// Builds variable, name and value elements, plus string_value_audio for String variables.
		/// A pending temp wav takes precedence and is written as its future path in the audio
		/// folder. With neither a temp wav nor WavFile, the audio element is empty.
		/// </summary>
		private XmlNode CreateBusinessVariableNode(XmlDocument deltaFile, MCMBusinessVariable variable, MCMFile mcmFile, ArrayList tempWavFiles)
		{
			XmlNode varNode = deltaFile.CreateElement("variable");
			XmlNode nameNode = deltaFile.CreateElement("name");
			XmlNode valueNode = deltaFile.CreateElement("value");

			nameNode.InnerText = variable.Name;
			valueNode.InnerText = variable.Value;

			varNode.AppendChild(nameNode);
			varNode.AppendChild(valueNode);

			if (variable.VariableType == VariableType.String) 
			{
				XmlNode tempWavFileNode = deltaFile.CreateElement("string_value_audio");

				if (variable.TempWavFile.Length > 0)
				{
					tempWavFileNode.InnerText = string.Format("{0}{1}", GetApplicationAudioFolder(mcmFile), variable.TempWavFile);
					tempWavFiles.Add(variable.TempWavFile);
				}
				else if (variable.WavFile.Length > 0)
					tempWavFileNode.InnerText = variable.WavFile;

				varNode.AppendChild(tempWavFileNode);
			}	

			return varNode;
		}

		/// <summary>
		/// Example: folder "D:\deltas" and FileTitle "app" give "D:\deltas\app.delta". A folder
		/// ending in a backslash would double it.
		/// </summary>
		private string GetDeltaFilePath(MCMFile mcmFile, string deltaFileFolder)
		{
			return string.Format(@"{0}\{1}.{2}", deltaFileFolder, mcmFile.FileTitle, Constants.DELTA_FILE_EXTENSION);
		}

		/// <summary>
		/// When no delta exists, a skeleton is created and saved. Either way a delta file is on
		/// disk when this returns.
		/// </summary>
		private XmlDocument OpenXmlDocument(MCMFile mcmFile, string deltaFileFolder)
		{
			string deltaFilePath = GetDeltaFilePath(mcmFile, deltaFileFolder);

            XmlDocument xdoc = null;
            LinkMCM30.LinkMCM linkMcm;
			if (File.Exists(deltaFilePath))
			{
				linkMcm = new LinkMCM30.LinkMCM();

				xdoc = linkMcm.DecryptMCMFile(deltaFilePath);

				linkMcm = null;

				return xdoc;
			}
			else
				return CreateDeltaXmlFile(deltaFilePath, mcmFile);
		}

		/// <summary>
		/// Creates the metaphor_project/speech_application_list/application path with empty
		/// prompt_list and variable_list, matching the XPaths that the update methods query.
		/// </summary>
		private XmlDocument CreateDeltaXmlFile(string filePath, MCMFile mcmFile)
		{
			XmlDocument xdoc = new XmlDocument();

			XmlElement metaphorProject = xdoc.CreateElement("metaphor_project");
			XmlElement speechApplicationList = xdoc.CreateElement("speech_application_list");
			XmlElement applicationNode = xdoc.CreateElement("application");
			XmlElement promptList = xdoc.CreateElement("prompt_list");
			XmlElement variableList = xdoc.CreateElement("variable_list");

            applicationNode.AppendChild(promptList);
            applicationNode.AppendChild(variableList);
            speechApplicationList.AppendChild(applicationNode);
            metaphorProject.AppendChild(speechApplicationList);
            xdoc.AppendChild(metaphorProject);

            LinkMCM30.LinkMCM linkMcm = new LinkMCM30.LinkMCM();
        
			//Encrypt the new xml file into the predefined delta standards
			linkMcm.SaveMCMFile(xdoc, filePath);
	
			return xdoc;
		}
	}
}
