using System;
using System.Linq;
using ZipInterop;

namespace ZipExample
{
    /// <summary>
    /// Does the COM host's part: creates ZipComClient, holds it as IZipClient, registers an empty
    /// callback table, then makes the one call that the command line names.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            IZipClient client = new ZipComClient();
            client.Register(new long[0]);

            string[] paths = args.Skip(1).ToArray();
            bool result;
            switch (args.FirstOrDefault())
            {
                case "compress":
                    result = client.OnCompress(paths);
                    break;
                case "uncompress":
                    result = client.OnUncompress(paths);
                    break;
                case "uncompressex":
                    result = client.OnUncompressEx(paths);
                    break;
                default:
                    Console.Error.WriteLine("usage: ZipExample compress ARCHIVE FILE... | uncompress PARENT ARCHIVE | uncompressex PARENT ARCHIVE...");
                    return 2;
            }
            Console.WriteLine(result);
            return result ? 0 : 1;
        }
    }
}
