// Stand-in for uniSWF's MovieClipBehaviour: the component that holds a clip (its stage) and steps it each frame.
using System;
using UnityEngine;

namespace pumpkin.display
{
    public class MovieClipBehaviour : MonoBehaviour, IDrawnArt
    {
        /// <summary>The symbol the clip is made from, "file.swf:linkage"; a copy of the object makes its own clip from it.</summary>
        public string symbolName = "";
        [NonSerialized] MovieClip clip;

        public MovieClip movieClip => clip ?? (clip = new MovieClip(symbolName));

        public MovieClip loadMovieClip(string url)
        {
            symbolName = url ?? "";
            return clip = new MovieClip(symbolName);
        }

        void Update() => clip?.Step();

        /// <summary>The clip's size, which the object's renderer draws.</summary>
        Vector3 IDrawnArt.size => new Vector3(movieClip.width, movieClip.height, 0f);

        internal override string Shown() =>
            symbolName.Length == 0 ? null : $"clip {symbolName} frame {movieClip.currentFrame}/{movieClip.totalFrames}";
    }
}
