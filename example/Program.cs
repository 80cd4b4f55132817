using System;
using System.IO;
using System.Linq;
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

// CHARACTER: 0 the gunner, 1 the mage, 2 the soldier; then one line a step from standard input.
if (!int.TryParse(args.FirstOrDefault() ?? "0", out var character) || character is < 0 or > 2)
{
    Console.WriteLine("usage: CHARACTER (0 gunner, 1 mage, 2 soldier), or zip FOLDER OUT_FOLDER PASSWORD");
    return;
}
Match.Load(character);
Console.WriteLine(Match.Status());
for (var line = Console.ReadLine(); line != null; line = Console.ReadLine())
{
    Console.WriteLine(Match.Line(line));
}
