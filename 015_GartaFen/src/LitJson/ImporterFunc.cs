/*
 * Delegate shapes that map one input to an output value: untyped and internal, or generic and
 * public from TJson to TValue.
 */
namespace LitJson {
    delegate object ImporterFunc (object input);
    public delegate TValue ImporterFunc<TJson,TValue> (TJson input);
}
