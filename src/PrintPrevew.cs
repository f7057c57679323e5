/*
 * Internal class with only an empty constructor and no other members.
 */
namespace StepGo
{
    internal class PrintPrevew
    {
        public PrintPrevew()
        {
        }
    }
}
