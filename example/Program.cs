using System;
using Lanlatia;

namespace Example
{
    /// <summary>
    /// Does the host program's part: loads a sites file with the loader plug-in and hands each
    /// site, unchecked, to the HTML saver plug-in.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length!=2)
            {
                Console.Error.WriteLine("usage: Example SITES_FILE REPORT_FILE");
                return(2);
            }

            ILoadPlugin Loader=new UltraFXP_Plugin.MainClass();
            ISavePlugin Saver=new HTML_Plugin.MainClass();
            Console.WriteLine(Loader.ToString());
            Console.WriteLine(Saver.ToString());

            if (!Loader.IsThisType(args[0]))
            {
                Console.Error.WriteLine($"{args[0]} is not a {Loader.FileDescription}");
                return(1);
            }
            if (!Saver.CreateFile(args[1]))
            {
                Console.Error.WriteLine($"Cannot create {args[1]}");
                return(1);
            }

            int Count=0;
            Loader.OpenFile(args[0]);
            while (Loader.GetSite(out string Path, out string Name, out string URL))
            {
                Saver.PutSite(Path, Name, URL, StateType.Not_Checked, ErrorType.No_Error, "");
                Count++;
            }
            Loader.CloseOpenedFile();
            Saver.CloseCreatedFile();

            Console.WriteLine($"{Count} sites written to {args[1]}");
            return(0);
        }
    }
}
