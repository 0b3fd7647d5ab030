/*
 * Holds the active menu state and shows or hides each menu element by comparing bit flags; Awake
 * wires every element's button back to OnMenuStateChange.
 */
using UnityEngine;
using System;

public class UIMenuController : UIWidget {

	/// <summary>
	/// Each value is a distinct power of two, so one element's menuState can combine several
	/// states.
	/// </summary>
	[Flags]
	public enum MenuState
	{
		unknown 			=     1,
		exit				=     2,
		missions			=     4,
		player				=     8,
		outfitting			=    16,
		shipyard			=    32,
		messages			=    64,
		store				=   128,
		settings			=   256,
		randomBattles		=   512,
		storyMissions		=  1024,
		dailyMissions		=  2048,
		events				=  4096,
		battlesLog			=  8192,
		transactionsLog		= 16384,
		pilotLicense		= 32768,
		moduleInfo			= 65536,
		shipModulesList		= 131072,
		shipsList			= 262144,
		shipsMenu			= 524288,
		shipViewer			= 1048576,
		weaponViewer		= 2097152,
        devMissions         = 4194304,
        polygonMissions     = 8388608,
        loadingMenu         = 16777216,
        hangar              = 33554432,
        notification        = 67108864
	}

	public MenuState currentMenuState;
	public UIMenuElement[] menuUIElements;

	public override void Awake() {
		base.Awake();
		
		foreach (UIMenuElement menuElement in menuUIElements) {
			if (menuElement != null) {
				menuElement.Init(OnMenuStateChange);
			}
		}
	}
	
	/// <summary>
	/// Accepts a state name or its number as text. A state equal to the current one changes
	/// nothing. Otherwise an element is shown when its flags share a bit with the new state: an
	/// element set to outfitting|shipyard (48) shows for shipyard, since 32 &amp; 48 is 32.
	/// </summary>
	public virtual void OnMenuStateChange(string menuState)
	{
		MenuState state = (MenuState)Enum.Parse(typeof(MenuState), menuState);
		
		if (state == currentMenuState) {
			return;
		}

		currentMenuState = state;
		
		foreach (UIMenuElement menuElement in menuUIElements) {
			if (menuElement == null) {
				continue;
			}
			if ((currentMenuState & menuElement.menuState) == 0) {
				menuElement.Hide();
			} else {
				menuElement.Show();
			}
		}
	}
}
