/*
 * Declares CommandProcedureOption, a two-value enumeration in the StepGo namespace.
 */
namespace StepGo
{
    public enum CommandProcedureOption { Read, Write };
}
