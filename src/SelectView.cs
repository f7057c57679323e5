/*
 * Declares the SelectRebbon and SelectSession enumerations and ISelectView, whose implementers
 * take a session with an object, reset and update.
 */
namespace StepGo
{
    public enum SelectRebbon
    {
        NoChange,
        Home,
        Individual,
    }

    public enum SelectSession
    {
        Nothing,
        Main,
        Parameter,
        Monitor,
        GraphEditer
    }

    public interface ISelectView
    {
        void SelectView(SelectSession sv, object obj);
        void ViewReset();
        void Update();
    }
}
