using System;
using System.IO;
using CalviTor.Patch.Core.Compressing;

if (args.Length == 4 && args[0] == "zip")
{
    // zip FOLDER OUT_FOLDER PASSWORD: packs the folder with the password and extracts it into the other.
    var archive = Path.GetTempFileName();
    ZipCompressor.ZipFolder(archive, args[3], args[1], 6);
    ZipCompressor.ExtractZipFile(archive, args[3], args[2]);
    foreach (var file in Directory.GetFiles(args[2], "*", SearchOption.AllDirectories))
    {
        Console.WriteLine(file);
    }
    return;
}
