// Stand-in for the GarboChess engine that ChessES uses: the Searcher, written from its callers.
// A plain alpha-beta search over material with iterative deepening, for the side to move in the
// shared Position; it stops within AllottedTime milliseconds on the calling thread and leaves the
// Position as it found it. Not a strong engine.
using System.Collections.Generic;
using System.Diagnostics;

namespace GarboChess
{
    public class Searcher
    {
        static readonly int[] Values = { 0, 100, 300, 300, 500, 900, 0 };
        const int Mate = 100000;
        readonly Position position;
        Stopwatch clock;
        bool timeUp;

        public Searcher(Position position)
        {
            this.position = position;
        }

        public int AllottedTime { get; set; }

        // The best move found by the last depth searched in full; 0 when the side to move has no move.
        public ushort Search()
        {
            clock = Stopwatch.StartNew();
            timeUp = false;
            List<ushort> moves = Ordered(position.GenerateValidMoves());
            ushort best = moves.Count > 0 ? moves[0] : (ushort)0;
            for (int depth = 1; moves.Count > 1 && !timeUp; depth++)
            {
                int alpha = -Mate - 1;
                ushort bestAtDepth = best;
                foreach (ushort move in moves)
                {
                    position.MakeMove(move);
                    int score = -AlphaBeta(depth - 1, -Mate - 1, -alpha, 1);
                    position.UnmakeMove();
                    if (timeUp) break;
                    if (score > alpha) { alpha = score; bestAtDepth = move; }
                }
                if (timeUp) break;
                best = bestAtDepth;
                // The next depth looks at this depth's best move first; a found mate needs no deeper look.
                moves.Remove(best);
                moves.Insert(0, best);
                if (alpha >= Mate - depth) break;
            }
            return best;
        }

        int AlphaBeta(int depth, int alpha, int beta, int ply)
        {
            if (clock.ElapsedMilliseconds >= AllottedTime) timeUp = true;
            if (timeUp) return 0;
            List<ushort> moves = position.GenerateValidMoves();
            if (moves.Count == 0) return position.IsInCheck() ? -Mate + ply : 0;
            if (depth <= 0) return Evaluate();
            foreach (ushort move in Ordered(moves))
            {
                position.MakeMove(move);
                int score = -AlphaBeta(depth - 1, -beta, -alpha, ply + 1);
                position.UnmakeMove();
                if (timeUp) return 0;
                if (score >= beta) return score;
                if (score > alpha) alpha = score;
            }
            return alpha;
        }

        // Captures of the dearest pieces first, so alpha-beta cuts early.
        List<ushort> Ordered(List<ushort> moves)
        {
            moves.Sort((a, b) => Values[position.GetPiece(Position.MoveTo(b)) & 7] - Values[position.GetPiece(Position.MoveTo(a)) & 7]);
            return moves;
        }

        // Material for the side to move, with a few points for pieces nearer the centre to break ties.
        int Evaluate()
        {
            int score = 0;
            for (int square = 0; square < 64; square++)
            {
                int piece = position.GetPiece(square);
                if (piece == 0) continue;
                int row = square / 8, column = square % 8;
                int centre = 6 - System.Math.Max(System.Math.Abs(2 * row - 7), System.Math.Abs(2 * column - 7)) / 2 * 2;
                int value = Values[piece & 7] + ((piece & 7) == 6 ? 0 : centre);
                score += (piece & 8) == position.ToMove ? value : -value;
            }
            return score;
        }
    }
}
