/*
 * Keeps a scene-wide list of monsters and passes noises on to them. Start registers the instance
 * and gathers each MonsterAI present at that moment. MakeSoundToMonsters then starts a chase on
 * every listed monster within hearing, and does nothing before Start or while MakeSound is off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Characters.Monster;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AIManager
{
    public class AIManager : MonoBehaviour
    {
        public static AIManager Instance;
        public List<MonsterAI> Monsters { get; private set; }

        public bool MakeSound = true;
        public bool CanKillPlayer;

		// Use this for initialization
		private void Start ()
		{
		    Instance = this;
            Monsters = new List<MonsterAI>(5);
		    Monsters = FindObjectsOfType<MonsterAI>().ToList();
		}

	    public static void MakeSoundToMonsters(Vector3 position, float radius)
	    {

		    if (Instance != null && Instance.MakeSound)
		    {
                foreach (var m in Instance.Monsters)
                {
                    var distance = Vector3.Distance(position, m.transform.position);
                    // A monster hears when its distance is under the noise radius plus its own
                    // hearing range, e.g. radius 3 and range 5 reach a monster 7 units away.
                    if (distance < radius + m.HearingRange)
                    {
                        m.StartChase(position);
                    }
                }
            }
        }
    }
}
