/*
 * Recycles MovieClip instances made by the MovieClipController on a prefab, picked by a clip name.
 * Every clip created stays in list, and an inactive clip counts as free. Pop reactivates a free
 * clip or makes a new one. Push, Fill and Clear park clips inactive under ContentHelper at (10000,
 * 10000, 0).
 */
using System.Collections.Generic;
using UnityEngine;

public class MovieClipPoolHelper
{
    private List<MovieClip> list;
    private MovieClipController mcc;
    private string name;

    public MovieClipPoolHelper(GameObject prefab, string name)
    {
        list = new List<MovieClip>();
        if (prefab != null) mcc = prefab.GetComponent<MovieClipController> ();
        this.name = name;
    }

    public MovieClip Pop()
    {
        MovieClip temp = null;

        // The first inactive clip found is reused; a new one is made only when every listed clip
        // is active.
        foreach (MovieClip item in list)
            if (!item.gameObject.activeSelf)
            {
                temp = item;
                break;
            }

        if (temp == null)
        {
            temp = mcc.GetMovieClip(name);
            temp.GotoAndStop(0);
            list.Add(temp);
        }

        temp.gameObject.SetActive(true);
        return temp;
    }

    public void Push(MovieClip item)
    {
        // The clip stays in list; becoming inactive is what lets Pop hand it out again.
        if (item == null) return;

        item.gameObject.SetActive(false);
        item.transform.parent = ContentHelper.instance.transform;
        item.transform.position = new Vector3(10000, 10000, 0);
    }

    public void Fill(int count)
    {
        MovieClip temp = null;

        for (int i = 0; i < count; i++)
        {
            temp = mcc.GetMovieClip(name);
            // Filling stops early as soon as the controller returns no clip.
            if (temp == null) return;

            temp.GotoAndStop(0);
            temp.gameObject.SetActive(false);
            temp.transform.parent = ContentHelper.instance.transform;
            temp.transform.position = new Vector3(10000, 10000, 0);
            list.Add(temp);
        }
    }

    public void Clear()
    {
        foreach (MovieClip item in list)
            Push(item);
    }
}
