/*
 * Declares a generic list-change event delegate and the kinds of change.
 */
namespace SplineMesh
{
    public delegate void ListChangeHandler<T2>(object sender, ListChangedEventArgs<T2> args);

    public enum ListChangeType
    {
        Add,
        Insert,
        Remove,
        clear
    };
}
