// Stand-in for uniSWF's display list (pumpkin.display): DisplayObject and DisplayObjectContainer, in Flash units (y down).
using System;
using System.Collections.Generic;
using System.Linq;
using pumpkin.events;

namespace pumpkin.display
{
    public class DisplayObject : EventDispatcher
    {
        public string name = "";
        public float x, y, rotation;
        public float scaleX = 1f, scaleY = 1f, alpha = 1f;
        public bool visible = true;
        public DisplayObjectContainer parent { get; internal set; }
        float widthValue, heightValue;
        public virtual float width { get => widthValue; set => widthValue = value; }
        public virtual float height { get => heightValue; set => heightValue = value; }
        public override string ToString() => $"{GetType().Name} '{name}' ({x}, {y})";
    }

    public class DisplayObjectContainer : DisplayObject
    {
        readonly List<DisplayObject> children = new List<DisplayObject>();
        bool sized;

        public int numChildren => children.Count;
        public DisplayObject getChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public DisplayObject getChildByName(string name) => children.FirstOrDefault(c => c.name == name);
        public int getChildIndex(DisplayObject child) => children.IndexOf(child);
        public bool contains(DisplayObject child) => child != null && (child == this || children.Any(c => c == child || (c as DisplayObjectContainer)?.contains(child) == true));

        public DisplayObject addChild(DisplayObject child) => addChildAt(child, children.Count);
        public DisplayObject addChildAt(DisplayObject child, int index)
        {
            child.parent?.removeChild(child);
            children.Insert(Math.Min(Math.Max(index, 0), children.Count), child);
            child.parent = this;
            return child;
        }
        public DisplayObject removeChild(DisplayObject child)
        {
            if (children.Remove(child)) child.parent = null;
            return child;
        }
        public DisplayObject removeChildAt(int index) => removeChild(getChildAt(index));

        /// <summary>A size set on the container, else the extent of its children.</summary>
        public override float width { get => sized ? base.width : Extent(c => c.x, c => c.width * c.scaleX); set { sized = true; base.width = value; } }
        public override float height { get => sized ? base.height : Extent(c => c.y, c => c.height * c.scaleY); set { sized = true; base.height = value; } }
        float Extent(Func<DisplayObject, float> at, Func<DisplayObject, float> size) =>
            children.Count == 0 ? 0f : children.Max(c => at(c) + size(c)) - Math.Min(0f, children.Min(at));

        internal IEnumerable<DisplayObject> Children => children;
    }
}
