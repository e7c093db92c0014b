/*
 * Hosts an interactive chess board as a keyframed experience stream, where each keyframe holds a
 * FEN position and a move label, and showing a keyframe rebuilds the board from its FEN. A
 * Position and a Searcher drive play: a user move can be answered by a computer move while the
 * player is exploring and the computer box is checked. MovesList turns the loaded keyframes into a
 * list box of moves, and selecting one seeks the narrative to that keyframe's offset. In authoring
 * mode the current board and move text are captured back into a keyframe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenleRo.Rin.DataModel;
using FenleRo.Rin.RinPlayerContracts;
using System.Diagnostics;
using System.Xml.Linq;
using System.ComponentModel.Composition;
using SilverlightChess;
using GarboChess;

namespace ChessES
{
    public partial class ChessES : DiscreteKeyframeESBase, IAuthorableExperienceStream
    {
        /// <summary>
        /// Created in Load rather than the constructor, so the board methods need Load to have run
        /// first.
        /// </summary>
        Position position;
        Searcher searcher;
        MovesList movesList;

        public ChessES(ExperienceStreamData esData, IOrchestrator orchestrator)
            : base(esData, orchestrator)
        {
            InitializeComponent();
            bool isAuthoringMode = false;
            // The last-move panel, whose text feeds captured keyframes, is shown only when the
            // player runs in Author mode.
            if (base.orchestrator.PlayerConfiguration.PlayerMode == PlayerMode.Author)
            {
                isAuthoringMode = true;
            }
            stackLastMoveInfo.Visibility = (isAuthoringMode) ? Visibility.Visible : Visibility.Collapsed;
        }

        #region IAuthorableExperienceStream Members

        public KeyframeData GetCapturedKeyframe(KeyframeData keyframeData)
        {
            // DisplayKeyframe and MovesList.LoadMoves read the Fen and MoveInfo attributes back
            // from the same "default" slot. The move text is trimmed so stray whitespace cannot
            // make two labels differ.
            XElement xelem = new XElement("kf",
                            new XAttribute("Fen", position.GetFen()),
                            new XAttribute("MoveInfo", txtLastMoveString.Text.Trim())
                            );
            keyframeData.Data["default"] = xelem;
            return keyframeData;
        }
        #endregion

        #region IExperienceStream Members

        /// <summary>
        /// Method is called when the ES is loaded by the host/player
        /// </summary>
        /// <param name="offset">Offset for Narrative.Explore scenario</param>
        public override void Load(TimeSpan offset)
        {
            base.Load(offset);

            position = new Position();
            position.ResetBoard();
            cb.Position = position;
            searcher = new Searcher(position);
            // Fixed search budget used for every computer reply made through
            // MakeComputerMoveIfNeeded.
            searcher.AllottedTime = 200;

            cb.UserMove += cb_UserMove;
            // The same handler is attached to the board and to the whole control, so a left click
            // anywhere pauses the narrative for exploring.
            cb.MouseLeftButtonDown += cb_MouseLeftButtonDown;
            this.MouseLeftButtonDown += cb_MouseLeftButtonDown;
            UpdateUndoButtonEnabledState();
            // Built from the keyframes loaded at this point; Seek replaces it when another
            // keyframe sequence is loaded.
            movesList = new MovesList(this.listBoxMoves, this.keyframes, this.orchestrator, this);
            //Change state
            State = ExperienceStreamState.ExperienceLoaded;
        }

        /// <summary>
        /// Method is called from Narrative Seek command from other consumers
        /// of IOrchestrator services.
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="keyframeSequenceName"></param>
        public void Seek(TimeSpan offset, string keyframeSequenceName)
        {
            ResetUserInterface();
            InitKeyframes(keyframeSequenceName);
            // Rebuilds the list so it shows the moves of the sequence just loaded; the old one stops
            // answering selections.
            movesList.Detach();
            movesList = new MovesList(this.listBoxMoves, this.keyframes, this.orchestrator, this);
            Seek(offset);
        }

        void cb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            orchestrator.PauseNarrativeForExplore();
            orchestrator.OnESEvent(this, "InteractionActivatedEvent", null);
            // A click on the board would bubble up to this control and run the handler again.
            e.Handled = true;
        }

        void cb_UserMove(ushort move)
        {
            // The move is applied to the model first so the board refresh and undo state reflect
            // it. The label is then read from the board, and only after that may the computer
            // reply.
            position.MakeMove(move);
            UpdateBoardForNewPosition();
            txtLastMoveString.Text = cb.LastUserMoveNiceString;

            MakeComputerMoveIfNeeded();
        }

        private void UpdateBoardForNewPosition()
        {
            cb.UpdateForNewPosition();
            UpdateUndoButtonEnabledState();
        }

        void MakeComputerMoveIfNeeded()
        {
            // IsChecked is a nullable bool, so an indeterminate box counts as unchecked; outside
            // explore mode no reply is made.
            if (orchestrator.PlayerState == PlayerState.InExplore && checkBoxComputerPlayer.IsChecked == true)
            {
                position.MakeMove(searcher.Search());
                UpdateBoardForNewPosition();
            }
        }

        void UpdateUndoButtonEnabledState()
        {
            buttonUndoLastMove.IsEnabled = cb.CanUndoLastMove;
            // Only a ToMove value of 8 shows White as next; every other value shows Black.
            bool whitesTurn = position.ToMove == 8;
            tbNextMove.Text = whitesTurn ? "Next Move: White" : "Next Move: Black";
        }

        public override void Play(TimeSpan transitionTime)
        {
            base.Play(transitionTime);
            // Clear Status Text
            cb.SetStatusText("", false);
        }

        protected override void DisplayKeyframe(KeyframeData keyframeData)
        {
            // Every keyframe is expected to hold a "default" element with a Fen attribute, and the
            // board is rebuilt from that FEN rather than replayed move by move.
            XElement xElement = keyframeData.Data["default"];
            Debug.WriteLine("Keyframe at chess: " + xElement.ToString());
            string fen = xElement.Attribute("Fen").Value;
            position.InitializeFromFen(fen);
            UpdateBoardForNewPosition();
            movesList.LoadKeyframe(keyframeData);
        }

        protected override void ResetUserInterface()
        {
            // Returns to the start position; Seek calls this before loading a new keyframe
            // sequence.
            position.ResetBoard();
            UpdateBoardForNewPosition();
        }

        #endregion

        #region handlers

        private void checkBoxComputerPlayer_Click(object sender, RoutedEventArgs e)
        {
            orchestrator.PauseNarrativeForExplore();
            // If the box is now checked and the player is exploring, the searcher moves for the
            // side to move right away instead of waiting for a user move.
            MakeComputerMoveIfNeeded();
        }

        private void buttonUndoLastMove_Click(object sender, RoutedEventArgs e)
        {
            orchestrator.PauseNarrativeForExplore();
            // The board control performs the undo, and the button state and next-move text are
            // refreshed afterwards.
            cb.UndoLastMove();
            UpdateUndoButtonEnabledState();
        }
        #endregion
    }

    /// <summary>
    /// Keeps the moves list box in step with the stream's keyframes and turns a user selection into
    /// a narrative seek.
    /// </summary>
    internal class MovesList
    {
        ListBox movesListBox;
        List<KeyframeData> keyframes;
        IOrchestrator orchestrator;
        ChessES chessES;

        public MovesList(ListBox movesListBox, List<KeyframeData> keyframes, IOrchestrator orchestrator, ChessES chessES)
        {
            this.movesListBox = movesListBox;
            this.keyframes = keyframes;
            this.orchestrator = orchestrator;
            this.chessES = chessES;
            // Subscribes on construction, so an instance must be detached before another takes
            // over the same list box, or one selection would seek twice.
            this.movesListBox.SelectionChanged += new SelectionChangedEventHandler(movesListBox_SelectionChanged);
            LoadMoves();
        }

        /// <summary>
        /// Detaches this list from the list box, once a new MovesList takes it over.
        /// </summary>
        public void Detach()
        {
            // A fresh delegate removes the earlier one because delegates compare equal when they
            // share target and method.
            this.movesListBox.SelectionChanged -= new SelectionChangedEventHandler(movesListBox_SelectionChanged);
        }

        public void LoadKeyframe(KeyframeData keyframe)
        {
            object item = this.movesListBox.Items.FirstOrDefault<object>(moveItem => ((MoveInfo)moveItem).SeekPointSeconds == keyframe.Header.Offset);
        }

        bool isSelectionChangedByCode = false;
        void movesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections made while this flag is set are ignored and cause no seek.
            if (this.isSelectionChangedByCode) return;
            MoveInfo selectedMoveInfo = this.movesListBox.SelectedItem as MoveInfo;
            if (selectedMoveInfo != null)
            {
                // SeekPointSeconds holds the header offset of the keyframe that added this item,
                // so the narrative seeks back to that keyframe.
                this.orchestrator.SeekNarrative(TimeSpan.FromSeconds(selectedMoveInfo.SeekPointSeconds), chessES, "");
            }
        }

        class MoveInfo
        {
            public string MoveInfoName;
            public double SeekPointSeconds;

            public override string ToString()
            {
                return MoveInfoName;
            }
        }

        void LoadMoves()
        {
            this.movesListBox.Items.Clear();
            string lastMoveInfo = string.Empty;
            foreach (KeyframeData keyframe in this.keyframes)
            {
                string newMoveInfo = keyframe.Data["default"].GetAttributeValue("MoveInfo", "");
                // Empty labels are skipped, and a label equal to the last one added is dropped,
                // which keeps the earliest offset. For example, labels "e4", "e4", "", "e5" give
                // items e4 at the first keyframe's offset and e5. An empty label leaves
                // lastMoveInfo unchanged, so "e4", "", "e4" gives only one item.
                if (!string.IsNullOrEmpty(newMoveInfo) && newMoveInfo != lastMoveInfo)
                {
                    this.movesListBox.Items.Add(new MoveInfo { MoveInfoName = newMoveInfo, SeekPointSeconds = keyframe.Header.Offset });
                    lastMoveInfo = newMoveInfo;
                }
            }
        }


    }

    /// <summary>
    /// Export makes this factory discoverable through MEF as an IExperienceStreamFactory, and each
    /// CreateInstance call builds a new stream.
    /// </summary>
    [Export(typeof(IExperienceStreamFactory))]
    public class ExperienceStreamFactory : BaseV1ExperienceStreamFactory
    {
        public override IExperienceStream CreateInstance(ExperienceStreamData esData, IOrchestrator orchestrator)
        {
            return new ChessES(esData, orchestrator);
        }

        public override string ProviderTypeId
        {
            get { return "MicrosoftResearch.Rin.ChessExperienceStream"; }
        }
    }
}
