/*
 * Declares a delegate type for parameterless methods that return nothing.
 */
namespace WpdApi
{
    public delegate void someDelegate();
}
