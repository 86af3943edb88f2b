/*
 * A Rewired input manager subclass whose platform detection sets Windows, not the editor and no
 * web player. Its recompile check returns at once, and it supplies Rewired's external tools.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Rewired
{
    // Internal
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public sealed class InputManager : InputManager_Base
    {
        protected override void DetectPlatform() {
            
            editorPlatform = Rewired.Platforms.EditorPlatform.None;
            
            // Get runtime platform
            platform = Rewired.Platforms.Platform.Unknown;
            webplayerPlatform = global::Rewired.Platforms.WebplayerPlatform.None;
            isEditor = false;
            // The device name and model are read with empty strings in place of null.
            String deviceName = SystemInfo.deviceName ?? String.Empty;
            String deviceModel = SystemInfo.deviceModel ?? String.Empty;
            platform = Rewired.Platforms.Platform.Windows;
        }

        protected override void CheckRecompile() {
            return;
        } 

        protected override Rewired.Utils.Interfaces.IExternalTools GetExternalTools() {
            return new Rewired.Utils.ExternalTools();
        }

        /// <summary>
        /// Matches the pattern case-insensitively against the device name or the model; a match in
        /// either is enough.
        /// </summary>
        private bool CheckDeviceName(string searchPattern, string deviceName, string deviceModel) {
            const System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            return System.Text.RegularExpressions.Regex.IsMatch(deviceName, searchPattern, options) || System.Text.RegularExpressions.Regex.IsMatch(deviceModel, searchPattern, options);
        }
    }
}
