// Stand-in for uniSWF's MovieClip (pumpkin.display.MovieClip): a display container whose frames step while it plays.
using System;
using System.Globalization;
using System.Linq;
using pumpkin.events;
using UnityEngine;

namespace pumpkin.display
{
    /// <summary>A clip made from a symbol "file.swf:linkage". Its children and size come from an optional layout in the
    /// resources folder, &lt;file without .swf&gt;/&lt;linkage&gt;.clip.txt (e.g. map_1/map.clip.txt): lines "size W H",
    /// "frames N", and one child a line "NAME X Y [W H]" ("-" for an unnamed child); without one it starts empty.</summary>
    public class MovieClip : DisplayObjectContainer
    {
        public string symbolName { get; private set; } = "";
        public int currentFrame { get; private set; } = 1;
        public int totalFrames { get; private set; } = 1;
        public bool isPlaying { get; private set; } = true;

        public MovieClip() { }
        public MovieClip(string symbolName)
        {
            this.symbolName = symbolName ?? "";
            if (this.symbolName.Length > 0) Load(Layout(this.symbolName));
        }

        static string Layout(string symbol)
        {
            string[] parts = symbol.Split(new[] { ':' }, 2);
            string file = parts[0].EndsWith(".swf") ? parts[0].Substring(0, parts[0].Length - 4) : parts[0];
            return (parts.Length == 2 ? file + "/" + parts[1] : file) + ".clip";
        }

        void Load(string path)
        {
            TextAsset text = Resources.Load<TextAsset>(path);
            if (text == null) return;
            foreach (string raw in text.text.Split('\n'))
            {
                string[] w = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0 || w[0].StartsWith("#")) continue;
                float[] n = w.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f).ToArray();
                if (w[0] == "size" && n.Length >= 2) { width = n[0]; height = n[1]; }
                else if (w[0] == "frames" && n.Length >= 1) totalFrames = Math.Max(1, (int)n[0]);
                else if (n.Length >= 2)
                    addChild(new DisplayObject { name = w[0] == "-" ? "" : w[0], x = n[0], y = n[1], width = n.Length >= 4 ? n[2] : 0f, height = n.Length >= 4 ? n[3] : 0f });
            }
        }

        public void gotoAndStop(int frame) { currentFrame = Math.Min(Math.Max(frame, 1), totalFrames); isPlaying = false; }
        public void gotoAndPlay(int frame) { currentFrame = Math.Min(Math.Max(frame, 1), totalFrames); isPlaying = true; }
        public void play() => isPlaying = true;
        public void stop() => isPlaying = false;
        public void nextFrame() => gotoAndStop(currentFrame + 1);
        public void prevFrame() => gotoAndStop(currentFrame - 1);

        /// <summary>One frame of the stage: a playing clip moves on (after its last frame it starts again and
        /// dispatches complete), then enterFrame goes to it and to its nested clips.</summary>
        internal void Step()
        {
            if (isPlaying && totalFrames > 1)
            {
                if (currentFrame < totalFrames) currentFrame++;
                else { currentFrame = 1; dispatchEvent(new CEvent(CEvent.COMPLETE)); }
            }
            dispatchEvent(new CEvent(CEvent.ENTER_FRAME));
            foreach (MovieClip child in Children.OfType<MovieClip>().ToList()) child.Step();
        }
    }
}
