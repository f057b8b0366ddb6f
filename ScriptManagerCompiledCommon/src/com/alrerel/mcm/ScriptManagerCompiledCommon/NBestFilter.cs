using System;
using System.Collections;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
		// This class filters nbest results of recognition to choose novel inputs
		// until all possibilities have been exhausted.  It contains a
		// "Confirm" method which uses a BooleanVar supplied by
		// the caller to check with the user for confirmation of an utterance
		// and if negative eliminates it from further consideration.
		// All utterances are checked against a useful recognition confidence level
		// that is also supplied by the caller.
	public class NBestFilter : MetaphorBase
	{
		double confidence_threshold;
		ArrayList previously_rejected_input;

		public NBestFilter(double confidence_threshold) : base()
		{
			previously_rejected_input = new ArrayList();
			Init(confidence_threshold);
		}

		/// <summary>
		/// Also clears the rejected list, so one filter can be reused for a new question.
		/// </summary>
		public void Init (double confidence_threshold)
		{
			this.confidence_threshold = confidence_threshold;
			previously_rejected_input.Clear();
		}

		// This method returns true if after trying to confirm the high confidence
		// inputs, one that is confirmed is found.  Returns false if it looked, but
		// was unable to find one that passed muster.  An NBestVar *inputs is both
		// an input and output parameter since the inputs parameter is suitably modified
		// to contain at its head the input now assumed to be correct.
	public bool Confirm(ref NBestVar inputs, string dialog_name,
			ref BooleanVar ok, Prompt tell_im_sorry)
	{
		// Low-confidence results get two confirmation rounds. Each "no" adds the current top guess
		// to the rejected list and moves to the next novel guess. For example, with a threshold of
		// 0.6 a top confidence of 0.4 triggers confirmation, while 0.7 is accepted at once.
		Dialog d = (Dialog)dialogMap[dialog_name];
		GetNovelValue(ref inputs);
		// pick up top confidence as measured by engine and treat it as
		// plausible if it is above the threshold
		if (inputs.Values.Length == 0 || inputs.RecognitionConfidences[0] < confidence_threshold)
		{
			for (int err_count=0; err_count < 2 && inputs.Values.Length > 0; err_count++)
			{
				AskFor(d, ok, 0);
				if (ok)
					return true;
				previously_rejected_input.Add(inputs.Values[0]);
				Tell(tell_im_sorry);
				GetNovelValue(ref inputs);
			}
			return false;
		}
		else
			return true; // note that this says nothing about whether an error occurred or not
	}

	/// <summary>
	/// Drops rejected entries from the head of the list until the first entry not yet rejected,
	/// then writes back the shortened list with its confidences (empty when every entry was
	/// rejected). Entries after that first novel one are kept even if rejected.
	/// </summary>
	public void GetNovelValue(ref NBestVar inputs)
	{
			// filter out previously rejected inputs
		ArrayList new_nbest = new ArrayList();
		foreach (String v in inputs.Values)
			new_nbest.Add(v);
		bool found_match = false;
		foreach (String previous_input in inputs.Values)
		{
				if (previously_rejected_input.Count > 0)
				{
				found_match = false;
				foreach (String tmp in previously_rejected_input)
						if (tmp == previous_input)
						{
						found_match = true;
						new_nbest.RemoveAt(0);
						break;
						}
				}
				if ( ! found_match || new_nbest.Count == 0)
				{
					if (inputs.RecognitionConfidences != null)
					{
						// the confidences are dropped in step with the values
						double[] filtered_confidences = new double[inputs.RecognitionConfidences.Length - (inputs.Values.Length - new_nbest.Count)];
						Array.Copy(inputs.RecognitionConfidences, inputs.Values.Length - new_nbest.Count, filtered_confidences, 0, filtered_confidences.Length);
						inputs.RecognitionConfidences = filtered_confidences;
					}
					String[] filtered_array = new String[new_nbest.Count];
					int i = 0;
					foreach (String v in new_nbest)
						filtered_array[i++] = v;
					inputs.Values = filtered_array;
					break;
				}
		}
	}

	public override void start()
	{
	}

	protected override void initializeDescriptors()
	{
	}
			public override int[] getScriptLineNumbers() {
					return null;
			}
			
			public override String[] getScriptNames() {
					return null;
			}
	}
}
// end NBestFilter.cs
