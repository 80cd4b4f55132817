using UnityEngine;

public class DefensiveSpell : MonoBehaviour
{
    public SpellCasting caster;
}
