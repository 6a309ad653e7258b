/*
 * Copies a directory tree into a destination, one file at a time, then recurses into
 * subdirectories, and stops at the first failure. copyDir walks the tree and copyFile copies one
 * file. copyFile calls Guodao.IO.File.CreateFileDirectory on the target, then overwrites it, and
 * turns any exception into false.
 */
using System;
using System.IO;

using Guodao.IO;

namespace web_starter_updater
{
    public class FileCopier
    {

        /// <summary>
        /// Files copied before a failure stay in dest, so a false result can leave it partly
        /// updated. Target paths join with a backslash, e.g. dest "d:\p" and file "a.txt" give
        /// "d:\p\a.txt".
        /// </summary>
        public static Boolean copyDir(String source, String dest)
        {
            var filePaths = System.IO.Directory.GetFiles(source);
            foreach (var filePath in filePaths)
            {
                // Only the name part is compared, lowercased, so any casing of updater.exe is
                // skipped at every level of the tree.
                var fileName = new System.IO.FileInfo(filePath).Name;

                // 略过更新程序自身，这会导致无法更新！略过该 updater.exe 更新程序自身
                if (fileName.ToLower() == "updater.exe")
                {
                    continue;
                }

                var result = copyFile(filePath, dest + @"\" + fileName);
                if (result == false)
                {
                    return false;
                }
            }

            var subDirPaths = System.IO.Directory.GetDirectories(source);
            foreach (var subDirPath in subDirPaths)
            {
                // Keeps the text after the last separator, e.g. "x\y\sub" gives "sub".
                var subDir = subDirPath.Substring(subDirPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
                var result = copyDir(subDirPath, dest + @"\" + subDir);
                if (result == false)
                {
                    return false;
                }
            }

            return true;
        }

        private static Boolean copyFile(String source, String dest)
        {
            try
            {
                Guodao.IO.File.CreateFileDirectory(dest);
                Console.WriteLine(String.Format("source={0}, dest={1}", source, dest));
                // Overwrites dest in one step, so a failed copy leaves the existing file in place.
                System.IO.File.Copy(source, dest, true);
                Console.WriteLine("sucess");
                // Waits for a key after every file when input comes from a console; without one it goes on.
                if (!Console.IsInputRedirected)
                {
                    Console.ReadKey();
                }
                return true;
            } catch (Exception e)
            {
                // Failures from the directory call or the copy both end here.
                Console.WriteLine(String.Format("copy file error: {0}", e.Message));
                if (!Console.IsInputRedirected)
                {
                    Console.ReadKey();
                }

                return false;
            }
        }

       
    }
}
