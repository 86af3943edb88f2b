// Stand-in for Rewired's UserData (Guavaman Enterprises): the data that the input manager holds in the scene, here
// the default keyboard and mouse maps of player 0, which the input manager gives the player when it starts.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired.Data
{
    public sealed class UserData
    {
        readonly List<(ControllerType type, string action, string element, KeyCode key, Pole pole)> _defaults =
            new List<(ControllerType, string, string, KeyCode, Pole)>();

        /// <summary>A binding of player 0's default map of this controller type, as the input manager's editor sets it.</summary>
        public void AddDefaultElementMap(ControllerType type, string actionName, string elementIdentifierName, KeyCode keyCode,
            Pole axisContribution = Pole.Positive) => _defaults.Add((type, actionName, elementIdentifierName, keyCode, axisContribution));

        internal void LoadDefaultMaps()
        {
            var maps = ReInput.players.GetPlayer(0).controllers.maps;
            foreach (var type in _defaults.Select(d => d.type).Distinct()) maps.GetMap(type).ClearElementMaps();
            foreach (var d in _defaults) maps.GetMap(d.type).CreateElementMap(d.action, d.element, d.key, d.pole);
        }
    }
}
