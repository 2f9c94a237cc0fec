/*
 * Declares an EnemyCharacter subtype that adds nothing of its own.
 */
using UnityEngine;
using DragonBones;



public class DrillerCarCharacter : EnemyCharacter


{
}
