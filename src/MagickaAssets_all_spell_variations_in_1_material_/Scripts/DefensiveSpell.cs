/*
 * On Start, hands its timeBetweenCasts (2 seconds by default) to the caster's defensiveWait.
 */
using UnityEngine;

public class DefensiveSpell : MonoBehaviour
{
    public SpellCasting caster;

    public float timeBetweenCasts = 2f;

    void Start()
    {
        caster.defensiveWait = timeBetweenCasts;
    }
}
