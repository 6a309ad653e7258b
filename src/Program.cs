using System;

namespace web_starter_updater
{
    class Program
    {
        static void Main(string[] args)
        {
            var from = AppDomain.CurrentDomain.BaseDirectory;
            // The process is killed first so its files are no longer in use when they are
            // overwritten.
            killWebStarter();
            // 覆盖原有的文件目录
            copyFiles(from, parentPath());
            // 使用新的web-starter程序
            startupWebStarter();
        }

        /// <summary>
        /// 启动web-starter
        /// </summary>
        private static void startupWebStarter()
        {
            var webStarterFolder = parentPath();
            // Uses the same parent folder the files were copied into, so the freshly copied exe is
            // the one started.
            System.Diagnostics.Process.Start(webStarterFolder + @"\web-starter.exe");
        }

        /// <summary>
        /// 把现在运行这个updater文件copy到指定的目录中去
        /// </summary>
        /// <param name="from">需要copy的目录</param>
        /// <param name="dest">copy的目的地</param>
        private static void copyFiles(string from, String dest)
        {
            Console.WriteLine(String.Format("from:{0}, to:{1}", from, dest));
            // Waits for a key before copying starts when input comes from a console.
            if (!Console.IsInputRedirected)
            {
                Console.ReadKey();
            }
            // A failed copy leaves the install partly updated, so web-starter is not started on it.
            if (FileCopier.copyDir(from, dest) == false)
            {
                Environment.Exit(1);
            }
        }

        private static void killWebStarter()
        {
            // 强制杀掉web-starter process
            var pros = System.Diagnostics.Process.GetProcessesByName("web-starter");
            if (pros.Length > 0)
            {
                for (var i=0; i < pros.Length; i++)
                {
                    var pro = pros[i];
                    pro.Kill();
                    // Kill returns before the process has ended and let go of its files.
                    pro.WaitForExit();
                }
            }
        }

        /// <summary>
        /// 比如web-starter在d:\project\web-starter\, 这个updater 在 d:\project\web-starter\updater
        /// 那么我将获取到前一个目录也就是 d:\project\
        /// </summary>
        /// <returns></returns>
        private static string parentPath()
        {
            var currentDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar);
            currentDirectory = currentDirectory.Substring(0, currentDirectory.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
            currentDirectory = currentDirectory.Substring(0, currentDirectory.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
            return currentDirectory;
        }
    }
}
