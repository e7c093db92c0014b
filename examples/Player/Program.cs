using System;

namespace Player
{
    /// <summary>Picks the mode by the first argument; each mode sits in its own file.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : string.Empty;
            if (mode == "wxml")
                return WxmlMode.Run(args);
            if (mode == "chess")
                return ChessMode.Run(args);

            Console.Error.WriteLine("usage: Player wxml MEDIA LAYOUT [TITLE [YEAR [AUTHOR]]] | Player chess KEYFRAMES [--author]");
            return 2;
        }
    }
}
