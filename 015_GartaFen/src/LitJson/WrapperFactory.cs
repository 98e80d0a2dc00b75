/*
 * Parameterless delegate shape that returns an IJsonWrapper.
 */
namespace LitJson {
    public delegate IJsonWrapper WrapperFactory ();
}
