// Stand-in for the player's experience-stream contracts (FenleRo.Rin.RinPlayerContracts): what an
// experience stream derives from and calls, and what the player calls on it, nothing more.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using FenleRo.Rin.DataModel;

namespace FenleRo.Rin.RinPlayerContracts
{
    public enum PlayerMode { Player, Author }

    public enum PlayerState { Paused, Playing, InExplore }

    public enum ExperienceStreamState { NotLoaded, ExperienceLoaded, Playing }

    public class PlayerConfiguration
    {
        public PlayerMode PlayerMode { get; set; }
    }

    /// <summary>The player's services as an experience stream sees them.</summary>
    public interface IOrchestrator
    {
        PlayerConfiguration PlayerConfiguration { get; }
        PlayerState PlayerState { get; }
        void PauseNarrativeForExplore();
        void OnESEvent(object sender, string eventName, object eventData);
        void SeekNarrative(TimeSpan offset, IExperienceStream sender, string keyframeSequenceName);
    }

    public interface IExperienceStream
    {
        ExperienceStreamState State { get; }
        void Load(TimeSpan offset);
        void Play(TimeSpan transitionTime);
        void Seek(TimeSpan offset, string keyframeSequenceName);
    }

    public interface IAuthorableExperienceStream : IExperienceStream
    {
        KeyframeData GetCapturedKeyframe(KeyframeData keyframeData);
    }

    /// <summary>What a stream plug-in exports; the player picks a factory by its ProviderTypeId.</summary>
    public interface IExperienceStreamFactory
    {
        string ProviderTypeId { get; }
        IExperienceStream CreateInstance(ExperienceStreamData esData, IOrchestrator orchestrator);
    }

    public abstract class BaseV1ExperienceStreamFactory : IExperienceStreamFactory
    {
        public abstract string ProviderTypeId { get; }
        public abstract IExperienceStream CreateInstance(ExperienceStreamData esData, IOrchestrator orchestrator);
    }

    /// <summary>
    /// A stream whose state changes only at keyframes: seeking shows the last keyframe at or before
    /// the offset.
    /// </summary>
    public abstract class DiscreteKeyframeESBase : UserControl
    {
        private readonly ExperienceStreamData esData;
        protected IOrchestrator orchestrator;
        protected List<KeyframeData> keyframes;

        protected DiscreteKeyframeESBase(ExperienceStreamData esData, IOrchestrator orchestrator)
        {
            this.esData = esData;
            this.orchestrator = orchestrator;
        }

        public ExperienceStreamState State { get; set; }

        public virtual void Load(TimeSpan offset)
        {
            InitKeyframes(null);
        }

        public virtual void Play(TimeSpan transitionTime)
        {
            State = ExperienceStreamState.Playing;
        }

        /// <summary>Takes the named sequence's keyframes (the default one for no name), in offset order.</summary>
        protected void InitKeyframes(string keyframeSequenceName)
        {
            List<KeyframeData> sequence;
            esData.KeyframeSequences.TryGetValue(string.IsNullOrEmpty(keyframeSequenceName) ? esData.DefaultKeyframeSequenceName : keyframeSequenceName, out sequence);
            keyframes = (sequence ?? new List<KeyframeData>()).OrderBy(k => k.Header.Offset).ToList();
        }

        public void Seek(TimeSpan offset)
        {
            KeyframeData keyframe = keyframes.LastOrDefault(k => k.Header.Offset <= offset.TotalSeconds);
            if (keyframe != null)
            {
                DisplayKeyframe(keyframe);
            }
        }

        protected abstract void DisplayKeyframe(KeyframeData keyframeData);

        protected abstract void ResetUserInterface();
    }
}
