/*
 * Declares NPC as an ItemInHome with no members of its own.
 */
using UnityEngine;

public class NPC : ItemInHome
{
}
