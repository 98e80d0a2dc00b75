/*
 * Delegate shapes that take an object and a JsonWriter and return nothing: one untyped and
 * internal, one generic and public.
 */
namespace LitJson {
    delegate void ExporterFunc (object obj, JsonWriter writer);
    public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
}
