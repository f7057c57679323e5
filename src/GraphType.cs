/*
 * Declares GraphType, a four-value enumeration in the StepGo namespace.
 */
namespace StepGo
{
    public enum GraphType { ConnectedStraight, Threshold, LogHiBand, LogLoBand };
}
