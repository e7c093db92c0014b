/*
 * Drives the chess stream through a ChessSession built on a temporary keyframes file. The tests
 * check its position, texts and controls after clicks, seeks, undo and capture. Load writes a
 * Keyframes root whose default sequence is main, and Sequence turns flat offset, FEN and move
 * triples into kf elements. At seeks a one-keyframe stream to offset 0, so a test can start from
 * any position. Each test builds its own session from its own file, so tests share no state.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Player;
using Xunit;

/// <summary>
/// The chess stream as the player joins it: found through its MEF factory, loaded with a keyframes
/// file, driven by clicks.
/// </summary>
public class ChessTests
{
    const string Start = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
    /// <summary>
    /// The position after 1. e4 has Black to move and e3 as the en passant square, which a pawn's
    /// double step gives in FEN.
    /// </summary>
    const string AfterE4 = "rnbqkbnr/pppppppp/8/8/4P3/8/PPPP1PPP/RNBQKBNR b KQkq e3 0 1";

    static ChessSession Load(bool author, params XElement[] sequences)
    {
        // A fresh temp file for each call keeps sessions from sharing keyframes.
        string file = Path.GetTempFileName();
        new XElement("Keyframes", new XAttribute("Default", "main"), sequences).Save(file);
        // LoadShowsStartAndMovesList expects the last-move editor to show only when author is
        // true.
        return new ChessSession(file, author);
    }

    static XElement Sequence(string name, params object[] offsetFenMove)
    {
        var sequence = new XElement("Sequence", new XAttribute("Name", name));
        // Takes the arguments three at a time, so a count that is not a multiple of three throws
        // IndexOutOfRangeException on the last partial triple. For example, (0, Start, "") gives
        // one kf at Offset 0.
        for (int i = 0; i < offsetFenMove.Length; i += 3)
            sequence.Add(new XElement("kf", new XAttribute("Offset", offsetFenMove[i]), new XAttribute("Fen", offsetFenMove[i + 1]), new XAttribute("MoveInfo", offsetFenMove[i + 2])));
        return sequence;
    }

    static ChessSession Narrative(bool author = false)
    {
        // main has keyframes at offsets 0, 2, 3 and 4, with 2 and 3 holding the same move. The
        // tests expect only 1. e4 and 1... e5 in the list, so the empty and repeated MoveInfo
        // values are not listed.
        return Load(author,
            Sequence("main", 0, Start, "", 2, AfterE4, "1. e4", 3, AfterE4, "1. e4",
                4, "rnbqkbnr/pppp1ppp/8/4p3/4P3/8/PPPP1PPP/RNBQKBNR w KQkq e6 0 2", "1... e5"),
            Sequence("other", 0, "8/8/8/8/8/8/8/K6k w - - 0 1", "kings"));
    }

    /// <summary>A stream shown at the given position.</summary>
    static ChessSession At(string fen)
    {
        ChessSession session = Load(false, Sequence("main", 0, fen, ""));
        // Seeking to 0 makes the session show fen before the first click.
        session.Seek(0, null);
        return session;
    }

    static void Click(ChessSession session, params string[] squares)
    {
        // Every click must be taken (ClickSquare true), even one that selects nothing or is
        // refused as a move.
        foreach (string square in squares)
            Assert.True(session.ClickSquare(square));
    }

    [Fact]
    public void LoadShowsStartAndMovesList()
    {
        ChessSession session = Narrative();

        Assert.Equal(Start, session.Fen);
        Assert.Equal("Next Move: White", session.NextMoveText);
        Assert.False(session.UndoEnabled);
        Assert.Equal(new[] { "1. e4", "1... e5" }, session.Moves);
        Assert.False(session.LastMoveEditorShown);
        Assert.True(Narrative(true).LastMoveEditorShown);
    }

    [Fact]
    public void TwoClicksMakeAMove()
    {
        ChessSession session = Narrative();
        Click(session, "e2", "e4");

        Assert.Equal(AfterE4, session.Fen);
        Assert.Equal("Next Move: Black", session.NextMoveText);
        Assert.Equal("e4", session.LastMoveText);
        Assert.True(session.UndoEnabled);
    }

    [Fact]
    public void IllegalTargetAndWrongSideChangeNothing()
    {
        ChessSession session = Narrative();
        // The test expects Start unchanged. e2 then e5 is no pawn step, and since the later e4
        // does not move the pawn, the refused target must drop the selection. e7 is Black's pawn
        // with White to move, and g1's knight cannot take its own pawn on g2.
        Click(session, "e2", "e5", "e4", "e7", "e5", "g1", "g2");

        Assert.Equal(Start, session.Fen);
        Assert.False(session.UndoEnabled);
    }

    /// <summary>
    /// Each row gives a position, the from and to squares, the expected notation and the FEN after.
    /// The rows cover castling both ways (the fullmove number rises only after Black moves) and en
    /// passant. They also cover a promotion expected to pick a queen unasked, a check marked with +
    /// and losing the queenside right once the a1 rook moves. The last row adds a file because
    /// knights on c3 and g3 both reach e4.
    /// </summary>
    [Theory]
    [InlineData("r3k2r/8/8/8/8/8/8/R3K2R w KQkq - 0 1", "e1", "g1", "O-O", "r3k2r/8/8/8/8/8/8/R4RK1 b kq - 1 1")]
    [InlineData("r3k2r/8/8/8/8/8/8/R3K2R b KQkq - 0 1", "e8", "c8", "O-O-O", "2kr3r/8/8/8/8/8/8/R3K2R w KQ - 1 2")]
    [InlineData("4k3/8/8/3pP3/8/8/8/4K3 w - d6 0 2", "e5", "d6", "exd6", "4k3/8/3P4/8/8/8/8/4K3 b - - 0 2")]
    [InlineData("8/P6k/8/8/8/8/8/4K3 w - - 0 1", "a7", "a8", "a8=Q", "Q7/7k/8/8/8/8/8/4K3 b - - 0 1")]
    [InlineData("4k3/8/8/8/8/8/8/R3K2R w KQ - 0 1", "a1", "a8", "Ra8+", "R3k3/8/8/8/8/8/8/4K2R b K - 1 1")]
    [InlineData("4k3/8/8/8/8/2N3N1/8/4K3 w - - 0 1", "c3", "e4", "Nce4", "4k3/8/8/8/4N3/6N1/8/4K3 b - - 1 1")]
    public void SpecialMovesByClicks(string fen, string from, string to, string notation, string after)
    {
        ChessSession session = At(fen);
        Click(session, from, to);

        Assert.Equal(notation, session.LastMoveText);
        Assert.Equal(after, session.Fen);
    }

    [Fact]
    public void CastlingThroughCheckIsRefused()
    {
        // The f2 rook attacks f1, the square the king crosses, though not e1 or g1, so only the
        // crossing rule refuses the move.
        const string fen = "4k3/8/8/8/8/8/5r2/4K2R w K - 0 1";
        ChessSession session = At(fen);
        Click(session, "e1", "g1");

        Assert.Equal(fen, session.Fen);
    }

    [Fact]
    public void ComputerRepliesOnlyWhileExploringWithTheBoxChecked()
    {
        // The Next Move text after each step shows whether the computer answered.
        ChessSession session = Narrative();
        Click(session, "e2", "e4");
        Assert.Equal("Next Move: Black", session.NextMoveText);

        session.ClickComputerPlayer();      // pauses for explore: the computer plays Black
        Assert.Equal("Next Move: White", session.NextMoveText);

        Click(session, "d2");               // a click pauses for explore
        session.Play();
        Click(session, "d4");               // the move is made while playing: no reply
        Assert.Equal("Next Move: Black", session.NextMoveText);

        session.ClickComputerPlayer();      // unchecked: no reply
        Assert.Equal("Next Move: Black", session.NextMoveText);
    }

    [Fact]
    public void UndoTakesBackTheLastMove()
    {
        ChessSession session = Narrative();
        Click(session, "g1", "f3");
        // Undo is expected to restore the start position and disable itself again, since no
        // earlier move remains.
        session.ClickUndo();

        Assert.Equal(Start, session.Fen);
        Assert.Equal("Next Move: White", session.NextMoveText);
        Assert.False(session.UndoEnabled);
    }

    [Fact]
    public void CaptureHoldsFenAndMoveText()
    {
        ChessSession session = Narrative(true);
        Click(session, "e2", "e4");
        // The capture's data is keyed by "default", and its element uses the Fen and MoveInfo
        // attributes of the keyframes file.
        XElement captured = session.Capture().Data["default"];

        Assert.Equal(AfterE4, (string)captured.Attribute("Fen"));
        Assert.Equal("e4", (string)captured.Attribute("MoveInfo"));
    }

    [Fact]
    public void SeekShowsTheLastKeyframeAtOrBeforeTheOffset()
    {
        ChessSession session = Narrative();
        // 3.5 falls between the keyframes at 3 and 4, so the one at 3 is expected. Seeking makes
        // no move, so undo stays off.
        session.Seek(3.5, null);
        Assert.Equal(AfterE4, session.Fen);
        Assert.False(session.UndoEnabled);

        session.Seek(0, "other");
        Assert.Equal("8/8/8/8/8/8/8/K6k w - - 0 1", session.Fen);
        Assert.Equal(new[] { "kings" }, session.Moves);

        // A sequence name not in the file is expected to show the start position with an empty
        // list.
        session.Seek(0, "missing");
        Assert.Equal(Start, session.Fen);
        Assert.Empty(session.Moves);

        // Only the newest moves list answers selections on the list box.
        object listBox = ((System.Windows.FrameworkElement)session.Stream).FindName("listBoxMoves");
        // An event cannot be read from outside its class, so this reads its private backing field
        // by reflection. After three seeks, exactly one handler must remain.
        var selectionChanged = (System.Delegate)typeof(System.Windows.Controls.Primitives.Selector)
            .GetField("SelectionChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(listBox);
        Assert.Single(selectionChanged.GetInvocationList());
    }

    [Fact]
    public void SelectingAMoveSeeksTheNarrative()
    {
        ChessSession session = Narrative();
        // Index 1 of Moves is 1... e5, whose keyframe at offset 4 holds the position after e5.
        session.SelectMove(1);

        Assert.Equal("rnbqkbnr/pppp1ppp/8/4p3/4P3/8/PPPP1PPP/RNBQKBNR w KQkq e6 0 2", session.Fen);
    }
}
