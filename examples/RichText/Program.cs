/*
 * Converts HTML markup to XAML, or XAML to HTML, with DataParser. It reads the named file or,
 * without one, all of standard input, and prints the result.
 */
using System;
using System.IO;
using Microsoft.Research.Rin.Authoring.Utility;

namespace RichText
{
    /// <summary>
    /// RichText html2xaml|xaml2html [FILE]: prints the file (or standard input) converted.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || (args[0] != "html2xaml" && args[0] != "xaml2html"))
            {
                Console.Error.WriteLine("usage: RichText html2xaml|xaml2html [FILE]");
                return 2;
            }

            string text = args.Length > 1 ? File.ReadAllText(args[1]) : Console.In.ReadToEnd();
            INode node = args[0] == "html2xaml" ? DataParser.LoadChildFromHtmlNode(text) : DataParser.LoadChildFromXamlNode(text);
            // A null node means the input was empty or not well-formed, and the run ends with exit
            // code 1; a wrong mode word ends it with 2.
            if (node == null)
            {
                Console.Error.WriteLine("The input is empty or not well-formed markup.");
                return 1;
            }

            Console.WriteLine(args[0] == "html2xaml" ? node.ToXamlString() : node.ToHtmlString());
            return 0;
        }
    }
}
