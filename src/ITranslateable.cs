/*
 * Implemented by plain data classes that hold translatable text. TranslateObjectTreeOnLoad finds
 * them in the fields of a component and passes the XML id built for the field, which the class
 * uses as the prefix of its own ids.
 */
public interface ITranslateable
{
    void Translate(string xml);
}
