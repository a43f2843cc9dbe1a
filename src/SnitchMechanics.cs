using UnityEngine;

/// <summary>
/// A snitch generator on a cell: at the end of a turn, while the level allows more snitches on
/// the board (LevelLibItem.aliveSnitches, totalSnitches), it turns the simple gem on its cell into
/// a snitch with the level's probability.
/// </summary>
public class SnitchMechanics : MonoBehaviour
{
    public CellData cell { get; private set; }

    public static SnitchMechanics Create(CellData cell)
    {
        SnitchMechanics mechanics = PlayPanel.instance.gameObject.AddComponent<SnitchMechanics>();
        mechanics.cell = cell;
        return mechanics;
    }

    public void OnTurnEnd(LevelData level)
    {
        GemData gem = cell.gem;
        if (gem == null || !GemLibrary.instance.IsSimpleItem(gem.libItem) || !level.snitchManager.CanCreateSnitch())
        {
            return;
        }
        if (Random.value >= level.levelLib.probabilitySnitches)
        {
            return;
        }
        level.snitchManager.OnSnitchCreated();
        level.gems.TransformGem(gem, GemLibrary.instance.snitchItem);
        if (GemsLayer.gemViews.ContainsKey(gem))
        {
            GemsLayer.gemViews[gem].Load(gem);
            GemsLayer.gemViews[gem].ShowTransformation();
        }
    }
}
