/*
 * Builds one MovieClipPoolHelper for each special effect, all from the same gems prefab loaded
 * from Resources, and empties them together in Clear. Each pool is named after the clip it serves,
 * and the properties are set only in the constructor, so the set of pools stays fixed for the
 * object's life.
 */
using UnityEngine;

/// <summary>
/// The pools of the special effects' clips: the line blasts (one and three lines) and their
/// overlays, the bomb blasts, the colour bomb's blast, the coin's flight, the whip's hit and the
/// timer bomb's explosion.
/// </summary>
public class SpecialEffectsContent
{
    public SpecialEffectsContent()
    {
        // Resources.Load gives null when no asset lies at Gems/gems, and every pool below would
        // then get that null prefab.
        GameObject prefab = Resources.Load<GameObject>("Gems/gems");
        this.lineBoom1 = new MovieClipPoolHelper(prefab, "line_boom_1");
        this.lineBoom3 = new MovieClipPoolHelper(prefab, "line_boom_3");
        this.lineOver1 = new MovieClipPoolHelper(prefab, "line_over_1");
        this.lineOver3 = new MovieClipPoolHelper(prefab, "line_over_3");
        this.bombBoom = new MovieClipPoolHelper(prefab, "bomb_boom");
        this.bombBigBoom = new MovieClipPoolHelper(prefab, "bomb_big_boom");
        this.colorBombBlast = new MovieClipPoolHelper(prefab, "color_bomb_blast");
        this.boostCoinBlast = new MovieClipPoolHelper(prefab, "boost_coin_blast");
        this.boostWhipHit = new MovieClipPoolHelper(prefab, "boost_whip_hit");
        this.timerBombBoom = new MovieClipPoolHelper(prefab, "timer_bomb_boom");
    }

    /// <summary>
    /// Private setters: callers read these pools but cannot swap them, so Clear always reaches the
    /// ones the constructor made.
    /// </summary>
    public MovieClipPoolHelper lineBoom1 { get; private set; }
    public MovieClipPoolHelper lineBoom3 { get; private set; }
    public MovieClipPoolHelper lineOver1 { get; private set; }
    public MovieClipPoolHelper lineOver3 { get; private set; }
    public MovieClipPoolHelper bombBoom { get; private set; }
    public MovieClipPoolHelper bombBigBoom { get; private set; }
    public MovieClipPoolHelper colorBombBlast { get; private set; }
    public MovieClipPoolHelper boostCoinBlast { get; private set; }
    public MovieClipPoolHelper boostWhipHit { get; private set; }
    public MovieClipPoolHelper timerBombBoom { get; private set; }

    /// <summary>
    /// Empties each of the ten pools; a pool added to the constructor must be added here too to be
    /// emptied with the rest.
    /// </summary>
    public void Clear()
    {
        this.lineBoom1.Clear();
        this.lineBoom3.Clear();
        this.lineOver1.Clear();
        this.lineOver3.Clear();
        this.bombBoom.Clear();
        this.bombBigBoom.Clear();
        this.colorBombBlast.Clear();
        this.boostCoinBlast.Clear();
        this.boostWhipHit.Clear();
        this.timerBombBoom.Clear();
    }
}
