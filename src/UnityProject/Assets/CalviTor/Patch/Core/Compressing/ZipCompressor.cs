/*
 * Packs a folder tree into a password-protected zip archive, and unpacks such an archive back to
 * disk, using SharpZipLib streams. ZipFolder opens the output file and zip stream. CompressFolder
 * then walks the tree recursively and writes each kept file as an entry named by its path relative
 * to the root. ExtractZipFile copies out each file entry and refuses any entry whose resolved path
 * leaves the output folder. Both public methods first set SharpZipLib's static default code page,
 * which is process-wide state.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace CalviTor.Patch.Core.Compressing
{
    internal sealed class ZipCompressor
    {
        public static void ZipFolder(string outPathname, string password, string folderName, int compressionLevel, Func<string, bool> filesFilter = null)
        {
            ZipConstants.DefaultCodePage = 0;
            using (var fileStream = File.Create(outPathname))
            {
                using (var zipStream = new ZipOutputStream(fileStream))
                {
                    zipStream.SetLevel(compressionLevel);
                    zipStream.Password = password;

                    // Strip the root folder (and its trailing separator) from the entry names.
                    var separator = Path.DirectorySeparatorChar;
                    // Example: folderName C:\data (7 characters, no trailing separator) gives an
                    // offset of 8, so C:\data\sub\a.txt becomes the entry sub\a.txt. With C:\data\
                    // the length already covers the separator.
                    var folderOffset = folderName.Length + (folderName.EndsWith(separator.ToString()) ? 0 : 1);

                    CompressFolder(folderName, zipStream, folderOffset, filesFilter);

                    // Owning the stream makes Close also close the file stream, so the archive is
                    // finished before the outer using disposes it.
                    zipStream.IsStreamOwner = true;
                    zipStream.Close();
                }
            }
        }

        /// <summary>
        /// A folder's files are written before its subfolders are visited. filesFilter receives
        /// each file's full path and keeps the file only when it returns true; it never applies to
        /// subfolders, so every subfolder is still entered.
        /// </summary>
        private static void CompressFolder(string path, ZipOutputStream zipStream, int folderOffset, Func<string, bool> filesFilter)
        {
            var files = Directory.GetFiles(path);
            if (filesFilter != null)
            {
                files = files.Where(filesFilter).ToArray();
            }

            foreach (var fileName in files)
            {
                var fileInfo = new FileInfo(fileName);

                var entry = new ZipEntry(ZipEntry.CleanName(fileName.Substring(folderOffset)));
                entry.DateTime = fileInfo.LastWriteTime;
                entry.Size = fileInfo.Length;

                zipStream.PutNextEntry(entry);

                var buffer = new byte[4096];
                using (var fileStream = File.OpenRead(fileName))
                {
                    StreamUtils.Copy(fileStream, zipStream, buffer);
                }

                zipStream.CloseEntry();
            }

            foreach (var folder in Directory.GetDirectories(path))
            {
                CompressFolder(folder, zipStream, folderOffset, filesFilter);
            }
        }

        public static void ExtractZipFile(string archiveFilenameIn, string password, string outFolder)
        {
            ZipConstants.DefaultCodePage = 0;
            ZipFile zipFile = null;
            try
            {
                zipFile = new ZipFile(File.OpenRead(archiveFilenameIn));
                if (!string.IsNullOrEmpty(password))
                {
                    zipFile.Password = password;
                }

                // Appending the separator keeps a sibling folder such as C:\out2 from passing the
                // prefix test for C:\out.
                var outRoot = Path.GetFullPath(outFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (ZipEntry entry in zipFile)
                {
                    if (!entry.IsFile)
                    {
                        continue;
                    }

                    var entryFileName = entry.Name;
                    var buffer = new byte[4096];
                    var zipStream = zipFile.GetInputStream(entry);

                    var fullZipToPath = Path.Combine(outFolder, entryFileName);
                    // GetFullPath resolves .. segments, so an entry like ../x.txt lands above
                    // outRoot and aborts the whole extraction with an IOException. Files already
                    // written stay on disk.
                    if (!Path.GetFullPath(fullZipToPath).StartsWith(outRoot, StringComparison.Ordinal))
                    {
                        throw new IOException("The entry " + entryFileName + " lies outside " + outFolder);
                    }
                    var directoryName = Path.GetDirectoryName(fullZipToPath);
                    if (!string.IsNullOrEmpty(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }

                    using (var streamWriter = File.Create(fullZipToPath))
                    {
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }
                }
            }
            finally
            {
                if (zipFile != null)
                {
                    zipFile.IsStreamOwner = true;
                    zipFile.Close();
                }
            }
        }
    }
}
