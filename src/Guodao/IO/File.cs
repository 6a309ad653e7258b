using System;

namespace Guodao.IO
{
    public class File
    {
        /// <summary>
        /// Creates the folder that the given file path lies in, when it is missing.
        /// </summary>
        public static void CreateFileDirectory(String filePath)
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
        }
    }
}
