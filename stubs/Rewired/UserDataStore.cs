// Stand-in for Rewired's UserDataStore (Guavaman Enterprises): Save writes every player's controller maps to
// PlayerPrefs (key "Rewired.UserData", one binding a line) and Load puts them back.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Rewired
{
    public sealed class UserDataStore
    {
        const string Key = "Rewired.UserData";

        public void Save()
        {
            var text = new StringBuilder();
            foreach (var player in ReInput.players.AllPlayers)
                foreach (var map in player.controllers.maps.All)
                {
                    text.Append($"{player.id}\t{map.controllerType}\t{map.enabled}\n");
                    foreach (var e in map.AllMaps) text.Append($"{player.id}\t{map.controllerType}\t{map.enabled}\t{e.actionName}\t{e.elementIdentifierName}\t{e.keyCode}\t{e.axisContribution}\n");
                }
            PlayerPrefs.SetString(Key, text.ToString());
            PlayerPrefs.Save();
        }

        public void Load()
        {
            if (!PlayerPrefs.HasKey(Key)) return;
            var lines = PlayerPrefs.GetString(Key).Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('\t')).ToList();
            foreach (var f in lines.Where(f => f.Length == 3))
            {
                var map = ReInput.players.GetPlayer(int.Parse(f[0])).controllers.maps.GetMap(Enum.Parse<ControllerType>(f[1]));
                map.ClearElementMaps();
                map.enabled = bool.Parse(f[2]);
            }
            foreach (var f in lines.Where(f => f.Length == 7))
                ReInput.players.GetPlayer(int.Parse(f[0])).controllers.maps.GetMap(Enum.Parse<ControllerType>(f[1]))
                    .CreateElementMap(f[3], f[4], Enum.Parse<KeyCode>(f[5]), Enum.Parse<Pole>(f[6]));
        }
    }
}
