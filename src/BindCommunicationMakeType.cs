/*
 * Declares the three-value BindCommunicationMakeType enumeration in the StepGo namespace.
 */
namespace StepGo
{
    public enum BindCommunicationMakeType
    {
        Read,
        Write,
        Monitor
    }
}
