/*
 * Declares SignedType, a two-value enumeration in the StepGo namespace.
 */
namespace StepGo
{
    public enum SignedType { Signed, Unsigned }
}
