using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GarboChess;

namespace SilverlightChess
{
    /// <summary>
    /// Class <c>ChessBoard</c> draws a Position on a 9 x 9 grid (squares in rows and columns 0-7,
    /// row 0 being rank 8 and column 0 file a; labels in row 8 and column 8) and turns two square
    /// clicks into a move of the side to move.
    /// </summary>
    public class ChessBoard : UserControl
    {
        private const string PieceLetters = "  NBRQK";
        private static readonly string[] PieceTypeNames = { "", "Pawn", "Knight", "Bishop", "Rook", "Queen", "King" };

        public Grid LayoutRoot;
        private Square[] squares = new Square[64];
        private List<Piece> pieces = new List<Piece>();
        private TextBlock statusText;
        private Position position;
        private int selectedSquare = -1;

        /// <summary>
        /// Raised with a legal move that the user has made; the board does not play it itself.
        /// </summary>
        public event Action<ushort> UserMove;

        public ChessBoard()
        {
            LayoutRoot = new Grid();
            for (int i = 0; i < 9; i++)
            {
                LayoutRoot.RowDefinitions.Add(new RowDefinition());
                LayoutRoot.ColumnDefinitions.Add(new ColumnDefinition());
            }

            for (int row = 0; row < 9; row++)
            {
                for (int column = 0; column < 9; column++)
                {
                    if (row < 8 && column < 8)
                        squares[row * 8 + column] = new Square(this, row, column);
                    else
                        new SquareLabel(this, row, column);
                }
            }

            statusText = new TextBlock();
            StackPanel panel = new StackPanel();
            panel.Children.Add(LayoutRoot);
            panel.Children.Add(statusText);
            this.Content = panel;
        }

        /// <summary>
        /// Gets or sets the position shown; setting it draws it.
        /// </summary>
        public Position Position
        {
            get { return position; }
            set
            {
                position = value;
                UpdateForNewPosition();
            }
        }

        /// <summary>
        /// Gets the last move raised through UserMove in algebraic notation ("e4", "Nf3", "exd5",
        /// "O-O", "e8=Q", "+" for check).
        /// </summary>
        public string LastUserMoveNiceString { get; private set; }

        public bool CanUndoLastMove
        {
            get { return position.CanUnmakeMove; }
        }

        public void UndoLastMove()
        {
            position.UnmakeMove();
            UpdateForNewPosition();
        }

        public void SetStatusText(string text, bool visible)
        {
            statusText.Text = text;
            statusText.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Clears the selection and draws a Piece on each occupied square.
        /// </summary>
        public void UpdateForNewPosition()
        {
            Select(-1);
            foreach (Piece piece in pieces)
                LayoutRoot.Children.Remove(piece);
            pieces.Clear();
            for (int square = 0; square < 64; square++)
            {
                int value = position.GetPiece(square);
                if (value == 0)
                    continue;
                Piece piece = new Piece("SilverlightChess.Pieces." + ((value & 8) != 0 ? "White" : "Black") + PieceTypeNames[value & 7] + ".xaml");
                Grid.SetRow(piece, square / 8);
                Grid.SetColumn(piece, square % 8);
                LayoutRoot.Children.Add(piece);
                pieces.Add(piece);
            }
        }

        /// <summary>
        /// A first click on a piece of the side to move selects it; a click on one of its legal
        /// targets raises UserMove (a pawn promotes to a queen); any other click clears the selection.
        /// </summary>
        public void OnSquareClicked(int row, int column)
        {
            int square = row * 8 + column;
            if (selectedSquare < 0)
            {
                int piece = position.GetPiece(square);
                if (piece != 0 && (piece & 8) == position.ToMove)
                    Select(square);
                return;
            }

            int from = selectedSquare;
            Select(-1);
            List<ushort> moves = position.GenerateValidMoves();
            foreach (ushort move in moves)
            {
                int promotion = Position.MovePromotion(move);
                if (Position.MoveFrom(move) == from && Position.MoveTo(move) == square && (promotion == 0 || promotion == 5))
                {
                    LastUserMoveNiceString = GetMoveString(move, moves);
                    if (UserMove != null)
                        UserMove(move);
                    return;
                }
            }
        }

        private void Select(int square)
        {
            if (selectedSquare >= 0)
                squares[selectedSquare].Highlight = false;
            selectedSquare = square;
            if (square >= 0)
                squares[square].Highlight = true;
        }

        private static string SquareName(int square)
        {
            return "abcdefgh"[square % 8].ToString() + (8 - square / 8);
        }

        /// <summary>
        /// The move in algebraic notation, from the position before it is played.
        /// </summary>
        private string GetMoveString(ushort move, List<ushort> moves)
        {
            int from = Position.MoveFrom(move), to = Position.MoveTo(move);
            int type = position.GetPiece(from) & 7;
            string text;
            if (type == 6 && Math.Abs(to - from) == 2)
            {
                text = to > from ? "O-O" : "O-O-O";
            }
            else if (type == 1)
            {
                // A pawn that changes file captures, en passant included.
                text = (from % 8 != to % 8 ? SquareName(from).Substring(0, 1) + "x" : "") + SquareName(to);
                if (Position.MovePromotion(move) != 0)
                    text += "=Q";
            }
            else
            {
                text = PieceLetters[type].ToString();
                // Another piece of the same kind that can reach the target names the file, else the rank.
                List<int> others = moves.Where(m => Position.MoveTo(m) == to && Position.MoveFrom(m) != from && (position.GetPiece(Position.MoveFrom(m)) & 7) == type)
                    .Select(m => (int)Position.MoveFrom(m)).ToList();
                if (others.Count > 0)
                {
                    if (others.All(o => o % 8 != from % 8))
                        text += SquareName(from).Substring(0, 1);
                    else if (others.All(o => o / 8 != from / 8))
                        text += SquareName(from).Substring(1);
                    else
                        text += SquareName(from);
                }

                text += (position.GetPiece(to) != 0 ? "x" : "") + SquareName(to);
            }

            position.MakeMove(move);
            if (position.IsInCheck())
                text += "+";
            position.UnmakeMove();
            return text;
        }
    }
}
