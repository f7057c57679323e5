/*
 * Declares MonitorViewType, a six-value enumeration in the StepGo namespace.
 */
namespace StepGo
{
    public enum MonitorViewType
    {
        Real,
        Logarithmic,
        RealFloat,
        LogarithmicFloat,
        Bit,
        BitPatern
    }
}
