/*
 * Serializable data carriers used in replies to a web service agent. Recognition holds grammar
 * settings that can only be read after construction. WebServiceResponse carries a session id plus
 * one slot for each kind of reply: normal exit, exceptional exit with its message, interrupt
 * acknowledgement, prompt, dialog and record. Nothing here requires that only one slot is filled,
 * so a reader has to check which ones are not null.
 */
using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
// object used with Web Service to agent
	[Serializable]
	public class Recognition
	{
		protected String concept;
		protected String conceptAudio;
		protected String language;
		protected String grammarMethod;
		protected String grammarSyntax;
		protected String grammarType;
		protected String grammarVariable;
		protected String grammar;
		protected String grammarCacheDuration;
		
		/// <summary>
		/// Leaves every field null; only the nine-argument constructor can fill them, because the
		/// properties have no setters.
		/// </summary>
		public		Recognition ()
		{
		}
		
		/// <summary>
		/// Parameters are assigned by position in the same order as the fields, so swapping two
		/// arguments of the same type silently swaps the settings.
		/// </summary>
		public Recognition( String pConcept , String pConceptAudio , String pLanguage , String pGrammarMethod , String pGrammarSyntax , String pGrammarType , String pGrammarVariable , String pGrammar , String pGrammarCacheDuration  )
		{
			concept=pConcept;
			conceptAudio=pConceptAudio;
			language=pLanguage;
			grammarMethod=pGrammarMethod;
			grammarSyntax=pGrammarSyntax;
			grammarType=pGrammarType;
			grammarVariable=pGrammarVariable;
			grammar=pGrammar;
			grammarCacheDuration=pGrammarCacheDuration;
		}
		
		public String Concept
		{
			get
			{
				return concept;
			}
		}
		
		public String ConceptAudio
		{
			get
			{
				return conceptAudio;
			}
		}

		public String Language
		{
			get
			{
				return language;
			}
		}
		
		public String GrammarMethod
		{
			get
			{
				return grammarMethod;
			}
		}
		
		public String GrammarSyntax
		{
			get
			{
				return grammarSyntax;
			}
		}

		public String GrammarType
		{
			get
			{
				return grammarType;
			}
		}
		
		public String GrammarVariable
		{
			get
			{
				return grammarVariable;
			}
		}


		public String Grammar
		{
			get
			{
				return grammar;
			}
		}
		
		public String GrammarCacheDuration
		{
			get
			{
				return grammarCacheDuration;
			}
		}

	}
	
	[Serializable]
	public class NormalExit
	{
		
		public NormalExit ()
		{
		}
	}
	
	/// <summary>
	/// The message is kept as a plain string rather than an exception object.
	/// </summary>
	[Serializable]
	public class ExceptionalExit
	{
               private String exception;
		public ExceptionalExit()
		{
		}

		public String Exception
		{
			get
			{
				return exception;
			}
			set
			{
				exception = value;
			}
		}
	}
	
	[Serializable]
	public class RecordResponse
	{
		
		public RecordResponse ()
		{
		}
	}
	
	[Serializable]
	public class InterruptAcknowledged
	{
		
		public InterruptAcknowledged ()
		{
		}
	}
	
	/// <summary>
	/// Names the dialog, its prompt text and a value count, all set by the caller; nothing here
	/// checks them against each other.
	/// </summary>
	[Serializable]
	public class DialogResponse
	{
		String dialogName;
		String textPrompt;
		int valueCount;
		
		public DialogResponse ()
		{
		}
		
		public String DialogName
		{
			get
			{
				return dialogName;
			}
			set
			{
				dialogName = value;
			}
		}


		public String TextPrompt
		{
			get
			{
				return textPrompt;
			}
			set
			{
				textPrompt = value;
			}
		}


		public int ValueCount
		{
			get
			{
				return valueCount;
			}
			set
			{
				valueCount = value;
			}
		}
		
	}
	
	[Serializable]
	public class PromptResponse
	{
		String promptName;
		String textPrompt;
		
		public PromptResponse ()
		{
		}
		
		public String PromptName
		{
			get
			{
				return promptName;
			}
			set
			{
				promptName = value;
			}
		}
		
		public String TextPrompt
		{
			get
			{
				return textPrompt;
			}
			set
			{
				textPrompt = value;
			}
		}
	}
	
	/// <summary>
	/// Every slot starts null and is filled through its setter.
	/// </summary>
	[Serializable]
	public class WebServiceResponse
	{
		String sessionId;
		NormalExit normalExit;
		ExceptionalExit exceptionalExit;
		InterruptAcknowledged interruptAcknowledged;
		PromptResponse promptResponse;
		DialogResponse dialogResponse;
		RecordResponse recordResponse;
		
		public WebServiceResponse ()
		{
		}
		
		public String SessionId
		{
			get
			{
				return sessionId;
			}
			set
			{
				sessionId = value;
			}
		}

		public NormalExit NormalExit
		{
			get
			{
				return normalExit;
			}
			set
			{
				normalExit = value;
			}
		}
		
		public ExceptionalExit ExceptionalExit
		{
			get
			{
				return exceptionalExit;
			}
			set
			{
				exceptionalExit = value;
			}
		}
		
		public InterruptAcknowledged InterruptAcknowledged
		{
			get
			{
				return interruptAcknowledged;
			}
			set
			{
				interruptAcknowledged = value;
			}
		}
		
		public PromptResponse PromptResponse
		{
				get
				{
					return promptResponse;
				}
				set
				{
					promptResponse = value;
				}
		}


		public DialogResponse DialogResponse
		{
				get
				{
					return dialogResponse;
				}
				set
				{
					dialogResponse = value;
				}
		}

		public RecordResponse RecordResponse
		{
			get
			{
				return recordResponse;
			}
			set
			{
				recordResponse = value;
			}
		}
	}
}
