using System.Windows.Controls;
using System.Windows.Media;

namespace SilverlightChess
{
    /// <summary>
    /// Class <c>SquareLabel</c> represents a file or rank label along the edge of the chess board.
    /// </summary>
    public class SquareLabel
    {
        private ChessBoard parent;      // The chess board to which this label belongs
        private TextBlock squareBlock;  // The graphical representation of this label
        private int row;                // The row of the board to which this label belongs
        private int column;             // The column of the board to which this label belongs
        /// <summary>
        /// Nine characters, so column 8 of the label row maps to a space and the corner stays
        /// blank.
        /// </summary>
        private string letters = "abcdefgh ";

        /// <summary>
        /// Constructs a new label onto the specified board with the specified row and column placement
        /// </summary>
        /// <param name="parent">Board that the label should be drawn</param>
        /// <param name="row">Board row in which to place the label</param>
        /// <param name="column">Board column in which to place the label</param>
        public SquareLabel(ChessBoard parent, int row, int column)
        {
            // Only cells in row 8 or column 8 get a label. Any other cell returns with no
            // TextBlock created or added.
            if (row != 8 && column != 8)
                return;

            squareBlock = new TextBlock();
            squareBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            squareBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            squareBlock.Foreground = new SolidColorBrush(Colors.Black);
            squareBlock.FontSize = 15;
            Grid.SetRow(squareBlock, row);
            Grid.SetColumn(squareBlock, column);
            this.parent = parent;
            this.parent.LayoutRoot.Children.Add(squareBlock);
            this.row = row;
            this.column = column;
            FillLabel();
        }

        private void FillLabel()
        {
            if (row == 8)
            {
                // File letter by column: column 3 shows "d". Column must be 0 to 8.
                squareBlock.Text = letters[column].ToString();
            }
            // The row < 8 check keeps the corner's blank file letter from being overwritten.
            if (column == 8 && row < 8)
            {
                // Row 0 shows rank "8" and row 7 shows rank "1".
                squareBlock.Text = (8 - row).ToString();
            }
        }
    }
}
