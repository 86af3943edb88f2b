/*
 * Forwards a Player-tagged collider entering this trigger to the parent MonsterAI's Attack,
 * passing the player's position.
 */
using System;
using UnityEngine;

namespace Characters.Monster
{
    public class MonsterAttackArea : MonoBehaviour
    {
        private MonsterAI _monsterAi;

        private void Start()
        {
            _monsterAi = GetComponentInParent<MonsterAI>();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag.Equals("Player"))
            {
                _monsterAi.Attack(other.transform.position);
            }
        }
    }
}
