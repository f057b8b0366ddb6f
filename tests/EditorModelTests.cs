using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Alrerel.Common;
using ComponentArt.Web.UI;
using Xunit;

// The editor's model (Alrerel.Common) on its own: the parser on one application's XML, the registry of
// elements by id, and the change file that repeated updates of the sample (set up as in EditorTests) write.
public class EditorModelTests
{
	/// <summary>
	/// Wraps one application's XML in the project and list elements the parser looks for, and
	/// returns the seven lists it fills, in argument order. Every parsed element gets the given
	/// MCMFile as its file.
	/// </summary>
	static ArrayList[] Parse(string application)
	{
		var doc = new XmlDocument();
		doc.LoadXml("<metaphor_project><speech_application_list><application>" + application + "</application></speech_application_list></metaphor_project>");
		var lists = Enumerable.Range(0, 7).Select(i => new ArrayList()).ToArray();
		new MCMFileParser().ParseMCMApplication(doc, lists[0], lists[1], lists[2], lists[3], lists[4], lists[5], lists[6], new MCMFile(0, "t", "T", "t.mcm", false));
		return lists;
	}

	[Fact]
	public void ParserFindsMixedCaseDialogsDropsMenuOrderAndEndsAtAnOpenSignature()
	{
		ArrayList[] lists = Parse("<dialog_list><dialog><name>askfor(ZipCode)</name></dialog></dialog_list><prompt_list><prompt><name>Hello</name><say>Hi | (name)</say></prompt></prompt_list>"
			+ "<script_list><script><name>start</name><plan>public void [2]do_it()\n{\n\t[dialog]AskFor(ZipCode);\n\t[prompt]Tell(Hello);\n}</plan></script></script_list>");
		var function = (MCMFunction)((MCMScript)lists[2][0]).LanguageElements[0];
		Assert.Equal("Do it", function.DisplayName);
		// The null-tolerant e?.Name keeps an unresolved step visible as a null entry in the
		// failure message instead of throwing.
		Assert.Equal(new[] { "askfor(ZipCode)", "tell(Hello)" }, function.LanguageElements.Cast<MCMLanguageElement>().Select(e => e?.Name));
		// A prompt looked up by its id comes back whole.
		var prompt = TreeNodeIdManager.GetRegisteredElement(((MCMPrompt)lists[5][0]).Id) as MCMPrompt;
		Assert.Equal(ElementType.Prompt, prompt?.Type);
		// "Hi | (name)" gives two parts: a text part and a variable part.
		Assert.Equal(2, prompt.SayTextParts.Count);
		// An unclosed parameter list runs on a task, so a parser that never returns fails the test
		// after ten seconds instead of hanging the run.
		Task parse = Task.Run(() => Parse("<script_list><script><name>s</name><plan>public void f(int x\n</plan></script></script_list>"));
		Assert.True(parse.Wait(10000));
	}

	/// <summary>
	/// Depth-first, with each node before its children, starting with the root itself.
	/// </summary>
	static IEnumerable<TreeViewNode> All(TreeViewNode node) => new[] { node }.Concat(node.Nodes.Cast<TreeViewNode>().SelectMany(All));

	[Fact]
	public void RepeatedUpdatesReplaceTheirEntriesInTheChangeFile()
	{
		using (var editor = new EditorTests())
		{
			string mcm = editor.mcm;
			// Both rounds write into the same change folder beside the copy.
			string delta = Path.Combine(Path.GetDirectoryName(mcm), "delta");
			for (int i = 0; i < 2; i++)
			{
				// Each round builds a new tree from the file, so the second round edits what the
				// first one saved.
				TreeViewNode[] tree = All(new MCMFile(TreeNodeIdManager.NextId, "editor_sample", "Editor sample", mcm, false).GenerateTreeViewNode(false)).ToArray();
				var dialog = (MCMDialog)TreeNodeIdManager.GetRegisteredElement(Convert.ToInt32(tree.First(n => n.Text == "Askfor city").ID));
				var variable = (MCMBusinessVariable)TreeNodeIdManager.GetRegisteredElement(Convert.ToInt32(tree.First(n => n.Text == "city").ID));
				((TextPart)dialog.Prompts[0].SayTextParts[0]).Text = "Which city " + i;
				variable.Value = "Boston" + i;
				var errors = new ArrayList();
				new LinkManager().UpdateDialog(dialog, dialog.MCMFile, delta, errors);
				new LinkManager().UpdateBusinessVariable(variable, variable.MCMFile, delta, errors);
				Assert.Empty(errors);
			}
			// Single: four updates still leave only one change file.
			XmlDocument doc = new LinkMCM30.LinkMCM().DecryptMCMFile(Directory.GetFiles(delta).Single());
			// Each prompt of the dialog appears once, not once per update.
			Assert.Equal(new[] { "askfor_city_1", "askfor_city_2" }, doc.SelectNodes("//prompt/name").Cast<XmlNode>().Select(n => n.InnerText));
			// The last round's text (i = 1) replaces the first one.
			Assert.Equal("Which city 1", doc.SelectSingleNode("//prompt/say").InnerText);
			Assert.Equal(new[] { "Boston1" }, doc.SelectNodes("//variable/value").Cast<XmlNode>().Select(n => n.InnerText));
		}
	}
}
