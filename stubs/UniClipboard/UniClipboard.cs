// Stand-in for the UniClipboard plugin (global namespace): the device clipboard is not rebuilt; the
// text is kept in memory for the running program.
public static class UniClipboard
{
    private static string _text = string.Empty;

    public static void SetText(string str)
    {
        _text = str ?? string.Empty;
    }

    public static string GetText()
    {
        return _text;
    }
}
