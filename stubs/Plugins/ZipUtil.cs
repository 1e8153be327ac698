// Stand-in for the native ZipUtil plug-in: extracts a zip into a folder with its paths kept, overwriting.
using System.IO.Compression;

public static class ZipUtil
{
    public static void Unzip(string zipFilePath, string location) => ZipFile.ExtractToDirectory(zipFilePath, location, true);
}
