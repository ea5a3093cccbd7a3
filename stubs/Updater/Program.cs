// Stand-in for the updater that the program starts to install a downloaded update, which is not
// part of this code. Started from the program's folder as
//   Updater <md5> <package.zip> <filter_files> <temp folder> <exe to start> <pid>
// it waits for that process to exit, checks the package's md5 (a mismatch changes nothing), extracts
// the package into the working folder except the filtered paths (comma-separated), then starts the exe.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 6)
        {
            Console.WriteLine("usage: Updater <md5> <package.zip> <filter_files> <temp folder> <exe to start> <pid>");
            return 2;
        }
        try
        {
            Process.GetProcessById(int.Parse(args[5])).WaitForExit();
        }
        catch (ArgumentException)
        {
            // That process has already exited.
        }

        string md5 = BitConverter.ToString(MD5.Create().ComputeHash(File.ReadAllBytes(args[1]))).Replace("-", "");
        if (!md5.Equals(args[0], StringComparison.OrdinalIgnoreCase))
        {
            Console.WriteLine("md5 mismatch: package " + md5 + ", expected " + args[0]);
            return 1;
        }

        string root = Path.GetFullPath(Environment.CurrentDirectory);
        string[] keep = args[2].Split(',').Select(Normalize).ToArray();
        using (ZipArchive zip = ZipFile.OpenRead(args[1]))
        {
            foreach (ZipArchiveEntry entry in zip.Entries)
            {
                string name = Normalize(entry.FullName);
                string target = Path.GetFullPath(Path.Combine(root, name));
                if (keep.Contains(name))
                {
                    Console.WriteLine("kept " + name);
                    continue;
                }
                if (entry.FullName.EndsWith("/"))
                {
                    Directory.CreateDirectory(target);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                entry.ExtractToFile(target, true);
                Console.WriteLine("updated " + name);
            }
        }
        Process.Start(new ProcessStartInfo(args[4]) { WorkingDirectory = root });
        return 0;
    }

    private static string Normalize(string path)
    {
        path = path.Replace('\\', '/').Trim();
        return path.StartsWith("./") ? path.Substring(2) : path;
    }
}
