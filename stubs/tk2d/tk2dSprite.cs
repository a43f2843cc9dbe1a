// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite): a sprite name from a collection, a colour and a scale.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] tk2dSpriteCollectionData collection;
    [SerializeField] string spriteName = "";
    [SerializeField] Color colorValue = Color.white;
    [SerializeField] Vector3 scaleValue = Vector3.one;

    public tk2dSpriteCollectionData Collection { get => collection; set => collection = value; }
    public Color color { get => colorValue; set => colorValue = value; }
    public Vector3 scale { get => scaleValue; set => scaleValue = value; }
    public string CurrentSpriteName => spriteName;

    public int spriteId
    {
        get => collection != null ? collection.GetSpriteIdByName(spriteName) : -1;
        set { if (collection != null) spriteName = collection.GetSpriteName(value); }
    }

    public void SetSprite(string name) { spriteName = name ?? ""; if (collection != null) collection.GetSpriteIdByName(spriteName); }
    public void SetSprite(int id) => spriteId = id;

    /// <summary>One world unit a pixel: the scale's size goes back to 1, its signs stay.</summary>
    public void MakePixelPerfect() =>
        scaleValue = new Vector3(scaleValue.x < 0 ? -1 : 1, scaleValue.y < 0 ? -1 : 1, scaleValue.z < 0 ? -1 : 1);

    internal override string Shown() => spriteName.Length > 0 ? "sprite " + spriteName : null;
}

public class tk2dSprite : tk2dBaseSprite { }
