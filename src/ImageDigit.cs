/*
 * Builds a row of digit sprites for an integer, with one instantiated copy of digitPrefab per
 * character, each parented to this object.
 */
using UnityEngine;

public class ImageDigit : MonoBehaviour
{
    [SerializeField] private tk2dSprite digitPrefab;

    string valueStr;
    int length;
    int width;
    string spritePrefix;

    void Start () 
    {
    }
  
    void Update () 
    {
    }

    public void Load(int value, bool isColor = true)
    {
        valueStr = value.ToString();
        length = valueStr.Length;
        width = length * 18;

        spritePrefix = "dgt_" + (isColor ? "color_" : "bw_");

        for(int i = 0; i < length; i++)
        {
            tk2dSprite item = Instantiate(digitPrefab) as tk2dSprite;

            item.transform.parent = transform;
            // Digits are placed 18 units apart and centered on the parent. For 305 the width is 54
            // and x runs -18, 0, 18. Each sprite name is the prefix plus the character, for
            // example "dgt_color_3".
            item.transform.localPosition = new Vector3(i * 18 - (width-18) * 0.5f, 0, 0);
            item.SetSprite(spritePrefix + valueStr[i]);
            item.MakePixelPerfect();
        }
    }
}
