// Stand-in for the GarboChess engine that ChessES uses: the Position, written from its callers.
// The rules of chess (legal moves only, castling, en passant, promotion), FEN in and out, and a move
// history that can be undone. Squares are row * 8 + column with row 0 = rank 8 (a8 = 0, h1 = 63);
// a piece is colour | type (White = 8, Black = 0; pawn 1 .. king 6); a move is
// from | to << 6 | promotionType << 12.
using System;
using System.Collections.Generic;
using System.Text;

namespace GarboChess
{
    public class Position
    {
        const int White = 8, Pawn = 1, Knight = 2, Bishop = 3, Rook = 4, Queen = 5, King = 6;
        const string PieceLetters = "pnbrqk", CastlingLetters = "KQkq";
        static readonly int[,] KnightSteps = { { -2, -1 }, { -2, 1 }, { -1, -2 }, { -1, 2 }, { 1, -2 }, { 1, 2 }, { 2, -1 }, { 2, 1 } };
        // The first four are the rook's lines, the last four the bishop's; all eight are the king's steps.
        static readonly int[,] Lines = { { -1, 0 }, { 1, 0 }, { 0, -1 }, { 0, 1 }, { -1, -1 }, { -1, 1 }, { 1, -1 }, { 1, 1 } };

        struct Undo { public ushort Move; public int Captured, CaptureSquare, Castling, EnPassant, HalfMoves; }

        readonly int[] board = new int[64];
        readonly Stack<Undo> history = new Stack<Undo>();
        int castling;           // 1 = K, 2 = Q, 4 = k, 8 = q
        int enPassant = -1;     // the square a pawn passed over on its last double step, or -1
        int halfMoves, fullMoves = 1;

        public int ToMove { get; private set; }
        public bool CanUnmakeMove { get { return history.Count > 0; } }
        public int GetPiece(int square) { return board[square]; }
        public static int MoveFrom(ushort move) { return move & 63; }
        public static int MoveTo(ushort move) { return (move >> 6) & 63; }
        public static int MovePromotion(ushort move) { return move >> 12; }

        public void ResetBoard()
        {
            InitializeFromFen("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1");
        }

        public void InitializeFromFen(string fen)
        {
            string[] fields = fen.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Array.Clear(board, 0, 64);
            int square = 0;
            foreach (char c in fields[0])
            {
                if (c == '/') continue;
                if (char.IsDigit(c)) { square += c - '0'; continue; }
                int type = PieceLetters.IndexOf(char.ToLowerInvariant(c)) + 1;
                if (type == 0) throw new ArgumentException("Not a FEN piece: " + c);
                board[square++] = type | (char.IsUpper(c) ? White : 0);
            }
            ToMove = fields.Length > 1 && fields[1] == "b" ? 0 : White;
            castling = 0;
            for (int i = 0; i < 4 && fields.Length > 2; i++)
                if (fields[2].IndexOf(CastlingLetters[i]) >= 0) castling |= 1 << i;
            enPassant = fields.Length > 3 && fields[3] != "-" ? ('8' - fields[3][1]) * 8 + fields[3][0] - 'a' : -1;
            halfMoves = fields.Length > 4 ? int.Parse(fields[4]) : 0;
            fullMoves = fields.Length > 5 ? int.Parse(fields[5]) : 1;
            history.Clear();
        }

        public string GetFen()
        {
            var fen = new StringBuilder();
            for (int row = 0; row < 8; row++)
            {
                int empty = 0;
                for (int column = 0; column < 8; column++)
                {
                    int piece = board[row * 8 + column];
                    if (piece == 0) { empty++; continue; }
                    if (empty > 0) fen.Append(empty);
                    empty = 0;
                    char letter = PieceLetters[(piece & 7) - 1];
                    fen.Append((piece & White) != 0 ? char.ToUpperInvariant(letter) : letter);
                }
                if (empty > 0) fen.Append(empty);
                if (row < 7) fen.Append('/');
            }
            fen.Append(ToMove == White ? " w " : " b ");
            for (int i = 0; i < 4; i++)
                if ((castling & (1 << i)) != 0) fen.Append(CastlingLetters[i]);
            if (castling == 0) fen.Append('-');
            fen.Append(' ').Append(enPassant < 0 ? "-" : "" + (char)('a' + enPassant % 8) + (char)('8' - enPassant / 8));
            return fen.Append(' ').Append(halfMoves).Append(' ').Append(fullMoves).ToString();
        }

        public void MakeMove(ushort move)
        {
            // 0 is what Search returns when the side to move has no move: nothing is played.
            if (move == 0) return;
            int from = MoveFrom(move), to = MoveTo(move), piece = board[from], type = piece & 7;
            // En passant takes the pawn beside the mover, one row behind the square it lands on.
            int captureSquare = type == Pawn && to == enPassant ? to + (ToMove == White ? 8 : -8) : to;
            history.Push(new Undo { Move = move, Captured = board[captureSquare], CaptureSquare = captureSquare,
                Castling = castling, EnPassant = enPassant, HalfMoves = halfMoves });
            halfMoves = type == Pawn || board[captureSquare] != 0 ? 0 : halfMoves + 1;
            board[captureSquare] = 0;
            board[to] = MovePromotion(move) != 0 ? MovePromotion(move) | ToMove : piece;
            board[from] = 0;
            if (type == King && Math.Abs(to - from) == 2) MoveCastlingRook(from, to, false);
            castling &= RightsKept(from) & RightsKept(to);
            enPassant = type == Pawn && Math.Abs(to - from) == 16 ? (from + to) / 2 : -1;
            if (ToMove == 0) fullMoves++;
            ToMove ^= White;
        }

        public void UnmakeMove()
        {
            Undo undo = history.Pop();
            ToMove ^= White;
            if (ToMove == 0) fullMoves--;
            int from = MoveFrom(undo.Move), to = MoveTo(undo.Move);
            board[from] = MovePromotion(undo.Move) != 0 ? Pawn | ToMove : board[to];
            board[to] = 0;
            board[undo.CaptureSquare] = undo.Captured;
            if ((board[from] & 7) == King && Math.Abs(to - from) == 2) MoveCastlingRook(from, to, true);
            castling = undo.Castling;
            enPassant = undo.EnPassant;
            halfMoves = undo.HalfMoves;
        }

        void MoveCastlingRook(int kingFrom, int kingTo, bool back)
        {
            int corner = kingTo > kingFrom ? kingFrom + 3 : kingFrom - 4, beside = (kingFrom + kingTo) / 2;
            int source = back ? beside : corner, target = back ? corner : beside;
            board[target] = board[source];
            board[source] = 0;
        }

        // A king or rook leaving (or a rook being taken on) its home square ends the rights it carries.
        static int RightsKept(int square)
        {
            switch (square)
            {
                case 60: return ~3;
                case 63: return ~1;
                case 56: return ~2;
                case 4: return ~12;
                case 7: return ~4;
                case 0: return ~8;
                default: return ~0;
            }
        }

        public List<ushort> GenerateValidMoves()
        {
            var legal = new List<ushort>();
            foreach (ushort move in GenerateMoves())
            {
                MakeMove(move);
                if (!IsAttacked(Array.IndexOf(board, King | (ToMove ^ White)), ToMove)) legal.Add(move);
                UnmakeMove();
            }
            return legal;
        }

        public bool IsInCheck()
        {
            return IsAttacked(Array.IndexOf(board, King | ToMove), ToMove ^ White);
        }

        // The moves of the side to move by how its pieces go, before asking whether its king is left in check.
        List<ushort> GenerateMoves()
        {
            var moves = new List<ushort>();
            for (int from = 0; from < 64; from++)
            {
                int piece = board[from], type = piece & 7;
                if (piece == 0 || (piece & White) != ToMove) continue;
                if (type == Pawn) AddPawnMoves(moves, from);
                else if (type == Knight)
                    for (int i = 0; i < 8; i++) AddLine(moves, from, KnightSteps[i, 0], KnightSteps[i, 1], false);
                else
                    for (int i = type == Bishop ? 4 : 0; i < (type == Rook ? 4 : 8); i++)
                        AddLine(moves, from, Lines[i, 0], Lines[i, 1], type != King);
                if (type == King) AddCastling(moves, from);
            }
            return moves;
        }

        void AddLine(List<ushort> moves, int from, int rows, int columns, bool slides)
        {
            for (int to = Offset(from, rows, columns); to >= 0; to = slides ? Offset(to, rows, columns) : -1)
            {
                if (board[to] != 0 && (board[to] & White) == ToMove) break;
                moves.Add((ushort)(from | to << 6));
                if (board[to] != 0) break;
            }
        }

        void AddPawnMoves(List<ushort> moves, int from)
        {
            int forward = ToMove == White ? -1 : 1, one = Offset(from, forward, 0);
            if (one >= 0 && board[one] == 0)
            {
                AddPawnMove(moves, from, one);
                int two = Offset(one, forward, 0);
                if (from / 8 == (ToMove == White ? 6 : 1) && board[two] == 0) moves.Add((ushort)(from | two << 6));
            }
            for (int side = -1; side <= 1; side += 2)
            {
                int to = Offset(from, forward, side);
                if (to >= 0 && (to == enPassant || board[to] != 0 && (board[to] & White) != ToMove)) AddPawnMove(moves, from, to);
            }
        }

        static void AddPawnMove(List<ushort> moves, int from, int to)
        {
            if (to / 8 != 0 && to / 8 != 7) moves.Add((ushort)(from | to << 6));
            else for (int type = Queen; type >= Knight; type--) moves.Add((ushort)(from | to << 6 | type << 12));
        }

        // The king may not castle out of or through check; landing in check is refused like any other move.
        void AddCastling(List<ushort> moves, int from)
        {
            int enemy = ToMove ^ White, kingSide = ToMove == White ? 1 : 4, rook = Rook | ToMove;
            if (from != (ToMove == White ? 60 : 4) || IsAttacked(from, enemy)) return;
            if ((castling & kingSide) != 0 && board[from + 1] == 0 && board[from + 2] == 0 && board[from + 3] == rook
                && !IsAttacked(from + 1, enemy)) moves.Add((ushort)(from | (from + 2) << 6));
            if ((castling & kingSide * 2) != 0 && board[from - 1] == 0 && board[from - 2] == 0 && board[from - 3] == 0
                && board[from - 4] == rook && !IsAttacked(from - 1, enemy)) moves.Add((ushort)(from | (from - 2) << 6));
        }

        bool IsAttacked(int square, int by)
        {
            if (square < 0) return false;
            for (int i = 0; i < 8; i++)
            {
                if (PieceAt(Offset(square, KnightSteps[i, 0], KnightSteps[i, 1])) == (Knight | by)) return true;
                if (PieceAt(Offset(square, Lines[i, 0], Lines[i, 1])) == (King | by)) return true;
                int to = Offset(square, Lines[i, 0], Lines[i, 1]);
                while (to >= 0 && board[to] == 0) to = Offset(to, Lines[i, 0], Lines[i, 1]);
                if (to >= 0 && (board[to] == (Queen | by) || board[to] == ((i < 4 ? Rook : Bishop) | by))) return true;
            }
            // White pawns take towards row 0, so they attack from the row below the square.
            int pawnRow = by == White ? 1 : -1;
            return PieceAt(Offset(square, pawnRow, -1)) == (Pawn | by) || PieceAt(Offset(square, pawnRow, 1)) == (Pawn | by);
        }

        int PieceAt(int square) { return square < 0 ? 0 : board[square]; }

        static int Offset(int square, int rows, int columns)
        {
            int row = square / 8 + rows, column = square % 8 + columns;
            return row >= 0 && row < 8 && column >= 0 && column < 8 ? row * 8 + column : -1;
        }
    }
}
