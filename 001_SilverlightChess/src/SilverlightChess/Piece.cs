/*
 * Builds a control whose content is a XAML canvas read from a resource embedded in this assembly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.IO;

namespace SilverlightChess
{
    public class Piece: UserControl
    {
        private Canvas graphic;

        public Piece(string resourceName)
        {
            Stream s = this.GetType().Assembly.GetManifestResourceStream(resourceName);
            StreamReader sr = new StreamReader(s);

            graphic = (Canvas)XamlReader.Load(sr.ReadToEnd());
            sr.Dispose();
            this.Content = graphic;
            // Clicks pass through the piece to whatever lies beneath it.
            this.IsHitTestVisible = false;
        }
    }
}
