using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Input;

namespace SilverlightChess
{
    /// <summary>
    /// Class <c>Square</c> represents a chess board square.
    /// </summary>
    public class Square
    {
        private ChessBoard parent;      // The chess board to which this square belongs
        private Rectangle squareRect;   // The graphical representation of this square
        private int row;                // The row of the board to which this square belongs
        private int column;             // The column of the board to which this square belongs
        private bool highlight;         // Controls whether or not to highlight this square

        /// <summary>
        /// Constructs a new square onto the specified board with the specified row and column placement
        /// </summary>
        /// <param name="parent">Board that the square should be drawn</param>
        /// <param name="row">Board row in which to place the square</param>
        /// <param name="column">Board column in which to place the square</param>
        public Square(ChessBoard parent, int row, int column)
        {
            squareRect = new Rectangle();
            // Alternates shading by the parity of row plus column: (0,0) is white and (0,1) is
            // dark gray, so neighbouring squares always differ.
            squareRect.Fill = (row + column) % 2 == 1 ? new SolidColorBrush(Colors.DarkGray) : new SolidColorBrush(Colors.White);
            // Gives the initial thin black border, since highlight starts false. It must follow
            // the Rectangle's creation.
            UpdateHighlight();
            Grid.SetRow(squareRect, row);
            Grid.SetColumn(squareRect, column);
            squareRect.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
            this.parent = parent;
            // The square is shown only once it is added to the board's LayoutRoot grid; the grid
            // row and column set above place it there.
            this.parent.LayoutRoot.Children.Add(squareRect);
            this.row = row;
            this.column = column;
        }

        /// <summary>
        /// Gets or sets the Highlight property which, when set to true, draws a strong 
        /// blue border around the square.  This indicates selection. 
        /// </summary>
        public bool Highlight
        {
            get
            {
                return highlight;
            }
            set
            {
                highlight = value;
                // Redraws the border as soon as the value changes.
                UpdateHighlight();
            }
        }

        /// <summary>
        /// Updates the highlight border for this square
        /// </summary>
        private void UpdateHighlight()
        {
            if (highlight)
            {
                squareRect.StrokeThickness = 10;
                squareRect.Stroke = new SolidColorBrush(Colors.Blue);
            }
            else
            {
                squareRect.StrokeThickness = 0.5;
                squareRect.Stroke = new SolidColorBrush(Colors.Black);
            }
        }

        /// <summary>
        /// Event handler for LMB click on the square
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reports the square's own grid coordinates, not the click position.
            parent.OnSquareClicked(row, column);
        }
    }
}
