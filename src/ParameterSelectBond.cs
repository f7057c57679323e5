/*
 * Declares ParameterSelectBond, a two-value enumeration in the StepGo namespace.
 */
namespace StepGo
{
    public enum ParameterSelectBond { SingleSelect, MultiSelect };
}
