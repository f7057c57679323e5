/*
 * Declares ParameterViewType, a two-value enumeration in the StepGo namespace.
 */
namespace StepGo
{
    public enum ParameterViewType { TextEdit, Selecter }
}
