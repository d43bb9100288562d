namespace IxsaBex
{
    // The language a VisibleBaseonLang object is meant for; Chinese is the "zh" language key.
    public enum ELanguage
    {
        English,
        Chinese
    }
}
