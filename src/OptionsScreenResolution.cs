/*
 * Fills a Dropdown with the screen's supported resolutions in reverse order, preselects the one
 * matching the current screen size, and applies the chosen entry through the options manager.
 * RefreshDropdown and OnValueChanged both reverse Screen.resolutions, so a dropdown index maps to
 * the same resolution in each.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class OptionsScreenResolution : MonoBehaviour
{
	private Dropdown _dropdown;

    public void OnEnable()
    {
        _dropdown = GetComponent<Dropdown>();

		RefreshDropdown();
    }

	public void RefreshDropdown()
	{
		if (_dropdown == null)
			return;

		_dropdown.ClearOptions();

	    // Stays -1 when no listed resolution matches the current width and height. When several
	    // match at different refresh rates, the last one in reversed order wins.
	    var windowedResolution = -1;
	    var resolutions = new List<string>();
		var res = Screen.resolutions.Reverse().ToArray();
		for (var i = 0; i < res.Length; i++)
		{
			var r = res[i];
			if (r.height == Screen.height && r.width == Screen.width)
			{
				windowedResolution = i;
			}

			resolutions.Add($"{r.width}x{r.height} ({r.refreshRate} hz)");
		}

		_dropdown.AddOptions(resolutions);
		_dropdown.value = windowedResolution;
        if (resolutions.Count < 2)
	    {
	        _dropdown.interactable = false;
	    }
	}

	public void OnValueChanged()
    {
		if (_dropdown.value < Screen.resolutions.Length)
		{
			var reversedRes = Screen.resolutions.Reverse().ToArray();
			Game.Options.OptionsManager.SetScreenResolution(reversedRes[_dropdown.value], Screen.fullScreen);
		}
    }
}
