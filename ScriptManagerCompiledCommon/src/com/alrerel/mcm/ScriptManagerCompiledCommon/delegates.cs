/*
 * Parameterless delegate types for scripts registered by goal name or variable name.
 */
namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	public delegate void RecognizedGoalScript();
	public delegate void SetDependentVariableScript();
}
