// Stand-in for the native-share plug-in (NativeShare): opens no share sheet; records the text, URL and image
// path it was given in Stubs.Plugins.Shares and logs them.
public class NativeShare
{
    string text, url, file;

    public NativeShare AddFile(string filePath) { file = filePath; return this; }
    public NativeShare SetText(string value) { text = value; return this; }
    public NativeShare SetUrl(string value) { url = value; return this; }

    public void Share()
    {
        Stubs.Plugins.Shares.Add((text, url, file));
        UnityEngine.Debug.Log("Share stand-in: " + text + " " + url + " " + file);
    }
}
