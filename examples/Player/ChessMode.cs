/*
 * Drives the chess experience stream from a console the way a player would. ChessMode reads one
 * command per line from standard input, hands it to a ChessSession, and prints the stream's
 * visible state after each. ChessSession loads the stream's factory from SilverlightChess.dll
 * through MEF and gives it the keyframes read from an XML file, with itself as the orchestrator.
 * It then presses the stream's named controls through UserInput. Seeks go through SeekNarrative,
 * which remembers the last sequence name, and every state print captures a keyframe to read its
 * FEN.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml.Linq;
using FenleRo.Rin.DataModel;
using FenleRo.Rin.RinPlayerContracts;
using SilverlightChess;

namespace Player
{
    /// <summary>
    /// `chess KEYFRAMES [--author]`: finds the chess stream through MEF, loads it with the keyframes
    /// file, then takes a user's input from standard input, a command a line, and prints what the
    /// stream shows after each.
    /// </summary>
    public static class ChessMode
    {
        /// <summary>
        /// args[0] is the mode word the caller has already matched, so the keyframes file is
        /// args[1]. --author may appear anywhere among the arguments.
        /// </summary>
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Player chess KEYFRAMES [--author]");
                return 2;
            }

            var session = new ChessSession(args[1], args.Contains("--author"));
            session.Print();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Blank or space-only lines are skipped without any output. Every other line is
                // echoed with a "> " prefix and followed by a state print.
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                switch (words[0])
                {
                    case "computer": session.ClickComputerPlayer(); break;
                    case "undo": session.ClickUndo(); break;
                    // select and seek take their number from the second word, parsed in the
                    // current culture.
                    case "select": session.SelectMove(int.Parse(words[1])); break;
                    case "play": session.Play(); break;
                    case "seek": session.Seek(double.Parse(words[1]), words.Length > 2 ? words[2] : null); break;
                    case "capture":
                        KeyframeData captured = session.Capture();
                        Console.WriteLine("captured: " + captured.Data["default"]);
                        break;
                    default:
                        // A word that is neither a command nor a square name from a1 to h8 prints
                        // the command list.
                        if (!session.ClickSquare(words[0]))
                            Console.WriteLine("commands: SQUARE (e.g. e2), computer, undo, select N, play, seek SECONDS [SEQUENCE], capture");
                        break;
                }

                session.Print();
            }

            return 0;
        }
    }

    /// <summary>
    /// The chess stream as the player holds it: created through its MEF factory, handed its data
    /// and this orchestrator, and given input as a user would give it.
    /// </summary>
    public class ChessSession : IOrchestrator
    {
        public const string ChessAssembly = "SilverlightChess.dll";
        public const string ChessProviderTypeId = "MicrosoftResearch.Rin.ChessExperienceStream";

        private string sequenceName;

        /// <summary>
        /// The catalog and container are disposed as soon as the stream is created; the stream
        /// itself is kept and then loaded at offset zero. First throws when the assembly exports no
        /// factory with the chess provider id.
        /// </summary>
        public ChessSession(string keyframesFile, bool author)
        {
            PlayerConfiguration = new PlayerConfiguration { PlayerMode = author ? PlayerMode.Author : PlayerMode.Player };
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ChessAssembly);
            using (var catalog = new AssemblyCatalog(path))
            using (var container = new CompositionContainer(catalog))
            {
                IExperienceStreamFactory factory = container.GetExportedValues<IExperienceStreamFactory>().First(f => f.ProviderTypeId == ChessProviderTypeId);
                Stream = factory.CreateInstance(ReadKeyframes(keyframesFile), this);
            }

            Stream.Load(TimeSpan.Zero);
        }

        public IExperienceStream Stream { get; private set; }

        /// <summary>
        /// Reads `Keyframes Default="NAME"` holding `Sequence Name="NAME"` elements, each holding
        /// `kf Offset="SECONDS" Fen="..." MoveInfo="..."` keyframes.
        /// </summary>
        public static ExperienceStreamData ReadKeyframes(string file)
        {
            // Sequences are keyed by their Name attribute, so a repeated name keeps only the last
            // sequence. Each keyframe's Offset attribute is converted to a double, so a kf without
            // Offset throws. The whole kf element is stored as the keyframe's default data.
            XElement root = XElement.Load(file);
            var data = new ExperienceStreamData { DefaultKeyframeSequenceName = root.GetAttributeValue("Default", "") };
            foreach (XElement sequence in root.Elements("Sequence"))
            {
                data.KeyframeSequences[sequence.GetAttributeValue("Name", "")] = sequence.Elements("kf").Select(kf =>
                {
                    var keyframe = new KeyframeData();
                    keyframe.Header.Offset = (double)kf.Attribute("Offset");
                    keyframe.Data["default"] = kf;
                    return keyframe;
                }).ToList();
            }

            return data;
        }

        #region IOrchestrator

        public PlayerConfiguration PlayerConfiguration { get; private set; }

        public PlayerState PlayerState { get; private set; }

        public void PauseNarrativeForExplore()
        {
            PlayerState = PlayerState.InExplore;
        }

        public void OnESEvent(object sender, string eventName, object eventData)
        {
        }

        /// <summary>
        /// Seeks the stream; no sequence name keeps the sequence last sought.
        /// </summary>
        public void SeekNarrative(TimeSpan offset, IExperienceStream sender, string keyframeSequenceName)
        {
            // sequenceName starts out null, so a seek without a name made before any named seek
            // passes null to the stream.
            if (!string.IsNullOrEmpty(keyframeSequenceName))
                sequenceName = keyframeSequenceName;
            Stream.Seek(offset, sequenceName);
        }

        #endregion

        #region input

        private T Find<T>(string name)
        {
            // The stream must be a FrameworkElement for its named controls to be looked up; a name
            // that is not found yields null.
            return (T)((FrameworkElement)Stream).FindName(name);
        }

        /// <summary>
        /// Clicks the named square (e.g. "e2"); false for a name that is no square.
        /// </summary>
        public bool ClickSquare(string name)
        {
            if (name.Length != 2 || name[0] < 'a' || name[0] > 'h' || name[1] < '1' || name[1] > '8')
                return false;
            // Grid row 0 is rank 8, so "e2" gives row '8' - '2' = 6 and column 'e' - 'a' = 4. The
            // first Rectangle in the board's grid at that cell receives the press.
            UIElement square = Find<ChessBoard>("cb").LayoutRoot.Children.OfType<Rectangle>().First(r => Grid.GetRow(r) == '8' - name[1] && Grid.GetColumn(r) == name[0] - 'a');
            UserInput.MouseLeftButtonDown(square);
            return true;
        }

        public void ClickComputerPlayer()
        {
            UserInput.Click(Find<CheckBox>("checkBoxComputerPlayer"));
        }

        public void ClickUndo()
        {
            UserInput.Click(Find<Button>("buttonUndoLastMove"));
        }

        public void SelectMove(int index)
        {
            UserInput.Select(Find<ListBox>("listBoxMoves"), index);
        }

        public void Play()
        {
            // PlayerState changes only here and in PauseNarrativeForExplore.
            PlayerState = PlayerState.Playing;
            Stream.Play(TimeSpan.Zero);
        }

        public void Seek(double seconds, string keyframeSequenceName)
        {
            SeekNarrative(TimeSpan.FromSeconds(seconds), Stream, keyframeSequenceName);
        }

        public KeyframeData Capture()
        {
            // The stream must be authorable for this cast to succeed; it is asked to fill a fresh,
            // empty KeyframeData.
            return ((IAuthorableExperienceStream)Stream).GetCapturedKeyframe(new KeyframeData());
        }

        #endregion

        #region what the stream shows

        public string NextMoveText { get { return Find<TextBlock>("tbNextMove").Text; } }

        public string LastMoveText { get { return Find<TextBox>("txtLastMoveString").Text; } }

        public bool UndoEnabled { get { return Find<Button>("buttonUndoLastMove").IsEnabled; } }

        public bool LastMoveEditorShown { get { return Find<StackPanel>("stackLastMoveInfo").Visibility == Visibility.Visible; } }

        public List<string> Moves { get { return Find<ListBox>("listBoxMoves").Items.Select(i => i.ToString()).ToList(); } }

        /// <summary>
        /// Each read captures a new keyframe and takes the Fen attribute of its default data, so
        /// every Print performs a capture.
        /// </summary>
        public string Fen { get { return Capture().Data["default"].GetAttributeValue("Fen", ""); } }

        public void Print()
        {
            Console.WriteLine(NextMoveText + " | last move: " + LastMoveText + " | undo " + (UndoEnabled ? "enabled" : "disabled"));
            // Moves are numbered from 0 in list order, which is the index that "select N" passes
            // to SelectMove.
            Console.WriteLine("moves: " + string.Join(", ", Moves.Select((m, i) => i + " " + m)));
            Console.WriteLine("fen: " + Fen);
        }

        #endregion
    }
}
