/*
 * Declares ViewLevel, a three-value enumeration in the StepGo namespace.
 */
namespace StepGo
{
    public enum ViewLevel { Developer, SE, User }
}
