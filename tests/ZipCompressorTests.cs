/*
 * Round-trips a temporary folder through ZipCompressor's password-protected zip and extract calls.
 * The checks cover the filter, subfolders, byte content, a wrong password, and an entry whose
 * "../" path would write outside the target folder.
 */
using System.IO;
using System.Linq;
using CalviTor.Patch.Core.Compressing;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

public class ZipCompressorTests
{
    [Fact]
    public void ZipsAFolderWithItsSubfoldersAndExtractsItBackOnlyWithThePassword()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        var folder = Path.Combine(root, "in");
        Directory.CreateDirectory(Path.Combine(folder, "sub"));
        // The bytes include 0 and 255, so an exact match proves the binary content survived
        // unchanged.
        File.WriteAllBytes(Path.Combine(folder, "sub", "nested.bin"), new byte[] { 0, 1, 2, 255 });
        File.WriteAllText(Path.Combine(folder, "skip.log"), "refused by the filter");
        var archive = Path.Combine(root, "packed.zip");

        // Compression level 9 is used, and the filter gets each file path; returning false for
        // ".log" keeps skip.log out of the archive.
        ZipCompressor.ZipFolder(archive, "secret", folder, 9, file => !file.EndsWith(".log"));
        ZipCompressor.ExtractZipFile(archive, "secret", Path.Combine(root, "out"));

        var written = Directory.GetFiles(Path.Combine(root, "out"), "*", SearchOption.AllDirectories);
        // Exactly one file comes back, inside its "sub" folder, so both the filter and the folder
        // layout held.
        Assert.Equal(new[] { Path.Combine(root, "out", "sub", "nested.bin") }, written);
        Assert.Equal(new byte[] { 0, 1, 2, 255 }, File.ReadAllBytes(written.Single()));
        Assert.Throws<ZipException>(() => ZipCompressor.ExtractZipFile(archive, "wrong", Path.Combine(root, "bad")));

        var climbing = Path.Combine(root, "climbing.zip");
        using (var zipStream = new ZipOutputStream(File.Create(climbing)))
        {
            // The entry name climbs one level above any extraction folder.
            zipStream.PutNextEntry(new ZipEntry("../outside.txt"));
        }
        // Extraction must throw IOException, even with no password, and the check after it
        // confirms nothing was written in the parent folder.
        Assert.Throws<IOException>(() => ZipCompressor.ExtractZipFile(climbing, null, Path.Combine(root, "in")));
        Assert.False(File.Exists(Path.Combine(root, "outside.txt")));
    }
}
