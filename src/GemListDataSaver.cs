/*
 * Wraps each gem of a list in a GemDataSaver, keeping the list's order; the constructor leaves all
 * the count fields at zero.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GemListDataSaver
{
	public int runeCount;
	public int coinCount;
	public int clewCount;
	public int birdCount;
	public int timerBombCount;
	public int fishCount;

    public List<GemDataSaver> saveList {get; private set;}

    public GemListDataSaver(List<GemData> list)
    {
        saveList = new List<GemDataSaver>();
        foreach(GemData gem in list)
        {
            GemDataSaver gemSaver = new GemDataSaver(gem);
            saveList.Add(gemSaver);
        }
    }
}
