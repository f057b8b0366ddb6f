/*
 * Defines the numeric codes for dialog kinds, editor element kinds, text part kinds and variable
 * types; every enum starts at 1, so zero matches no member.
 */
using System;
namespace Alrerel.Common
{
	public enum DialogType{ AskFor = 1, Tell = 2, Record = 3 };

	public enum ElementType{Prompt = 1, Dialog = 2, Function = 3, LinkedFunctionCall = 4, BusinessVariable = 5, Script = 6, FunctionCall = 7, InternalFunction = 8};

	public enum TextPartType{Text = 1, Variable = 2, Punctionation = 3, Dynamic = 4};

	public enum VariableType{String = 1, Integer = 2, Float = 3, Boolean = 4};	
}
